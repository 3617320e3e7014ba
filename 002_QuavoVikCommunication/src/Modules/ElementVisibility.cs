// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Used to indicate different activity values.
    /// </summary>
    public enum ElementVisibility
    {
        /// <summary>
        /// The values start at 1, not 0.
        /// </summary>
        ElementVisibleActive = 1,
        ElementVisibleInactive = 2,
        ElementNotVisible = 3
    }
    }
