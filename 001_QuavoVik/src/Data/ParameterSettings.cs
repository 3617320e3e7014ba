/*
 * Holds the two parameter-view options that ApplicationConfigPersistence stores in Config.xml.
 */
namespace QuavoVik.Data
{
    internal class ParameterSettings
    {
        public bool HighlightNonVolatile { get; set; }
        public bool Autosave { get; set; }
    }
}
