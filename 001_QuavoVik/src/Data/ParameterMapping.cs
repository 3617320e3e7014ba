namespace QuavoVik.Data
{
    /// <summary>
    /// Maps a parameter ID to a display name
    /// </summary>
    internal class ParameterMapping
    {
        /// <summary>
        /// Key used by ParameterNames to override a parameter's display name.
        /// </summary>
        public uint Id { get; private set; }
        public string Name { get; private set; }

        public ParameterMapping(uint id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
