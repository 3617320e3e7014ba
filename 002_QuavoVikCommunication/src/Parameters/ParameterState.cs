/*
 * Visibility levels a tree item or parameter can have, plus Protected.
 */
namespace QuavoVik.Communication.Parameters
{
    public enum ParameterState
    {
        NotVisible,
        VisibleInactive,
        VisibleMainWindowOnly,
        VisibleAll,
        Protected
    }
}
