namespace QuavoVik.Update.Business
{
    /// <summary>
    /// Enumeration that describes the update state of a file to be updated.
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// None is the default value, used for items that have not been processed.
        /// </summary>
        None = 0, 
        Running = 1,
        Success = 2,
        Failure = 3
    }
}
