namespace QuavoVik.Update.Presentation.ToolBarButton
{
    /// <summary>
    /// Enumeration that describes the image for a tool button.
    /// </summary>
    public enum ToolbarButtonImage
    {
        /// <summary>
        /// The order of the values is their implicit numbering starting at 0.
        /// </summary>
        Load,
        Report,
        Help
    }
}
