/*
 * Collects working points in insertion order, each a pressure and gas flow pair, and Add is the
 * only way to append one. FlowUnit is a separate free-text label; it is not applied to the stored
 * gas flow values or checked against them.
 */
using System.Collections.Generic;

namespace QuavoVik.Business.AdaptiveLearn
{
    internal class WorkingPointTable
    {
        private readonly List<WorkingPoint> _workingPoints;

        public string FlowUnit { get; set; }

        public WorkingPointTable()
        {
            _workingPoints = new List<WorkingPoint>();
        }

        public IEnumerable<WorkingPoint> WorkingPoints
        {
            get { return _workingPoints; }
        }

        public void Add(double pressure, double gasflow)
        {
            _workingPoints.Add(new WorkingPoint(pressure, gasflow));
        }
    }

    internal class WorkingPoint
    {
        public double Pressure { get; private set; }
        public double Gasflow { get; private set; }

        public WorkingPoint(double pressure, double gasflow)
        {
            Pressure = pressure;
            Gasflow = gasflow;
        }
    }
}
