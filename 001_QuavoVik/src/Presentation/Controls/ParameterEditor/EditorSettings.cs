using QuavoVik.Communication.Interface;

namespace QuavoVik.Presentation.Controls.ParameterEditor
{
    /// <summary>
    /// Parameter settings the editors are built with; they are read again for each new editor.
    /// </summary>
    internal class EditorSettings
    {
        public EditorSettings(IDevice device, bool highlightNonVolatile, bool autosave)
        {
            HighlightNonVolatile = highlightNonVolatile;
            Autosave = autosave;
        }

        public bool HighlightNonVolatile { get; private set; }

        public bool Autosave { get; private set; }
    }
}
