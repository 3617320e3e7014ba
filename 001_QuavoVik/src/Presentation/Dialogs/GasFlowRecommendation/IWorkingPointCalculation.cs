/*
 * Returns a nullable conductance for a working point and checks a pressure against limits,
 * returning a double.
 */
namespace QuavoVik.Presentation.Dialogs.GasFlowRecommendation
{
    internal interface IWorkingPointCalculation
    {
        double? CalculateConductance(WorkingPointViewModel workingPoint);
        double CheckPressureLimits(double pressure);
    }
}
