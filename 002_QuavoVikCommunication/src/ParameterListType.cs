/*
 * Selects a list for GetParameterList; ParameterId.Cpa has member-id parameters for both.
 */
namespace QuavoVik.Communication
{
    public enum ParameterListType
    {
        ChartAnalyzer,
        InformationList
    }
    }
