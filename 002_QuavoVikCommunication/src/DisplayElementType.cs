/*
 * Names six display elements; each has a tree-item id in ParameterId.Cpa.
 */
namespace QuavoVik.Communication
{
    public enum DisplayElementType
    {
        ValveStatus,
        Buttons,
        LedDisplay,
        PositionControls,
        PressureControls,
        Chart
    }
    }
