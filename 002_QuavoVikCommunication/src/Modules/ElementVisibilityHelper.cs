/*
 * Extension methods that split ElementVisibility into two flags. Visible covers both visible
 * states, active covers only the visible-active one, and every other value counts as neither.
 */
namespace QuavoVik.Communication.Modules
{
    public static class ElementVisibilityHelper
    {
        public static bool IsVisible(this ElementVisibility visibility)
        {
            return (visibility == ElementVisibility.ElementVisibleActive) || (visibility == ElementVisibility.ElementVisibleInactive);
        }

        public static bool IsActive(this ElementVisibility visibility)
        {
            return (visibility == ElementVisibility.ElementVisibleActive);
        }
    }
}
