/*
 * Builds a fixed list of four flow units with their conversion factors in the constructor. Units
 * returns them in that order, and Default returns the third entry, mbar l/s, whose factor is 1.0.
 */
using System.Collections.Generic;

namespace QuavoVik.Business.AdaptiveLearn
{
    internal class FlowUnits
    {
        private readonly List<FlowUnit> _units;

        public FlowUnits()
        {
            _units = new List<FlowUnit>();
            _units.Add(new FlowUnit("sccm", 59.2));
            _units.Add(new FlowUnit("slm", 0.0592));
            _units.Add(new FlowUnit("mbar l/s", 1.0));
            _units.Add(new FlowUnit("Pa m³/s", 0.1));                
        }

        public IEnumerable<FlowUnit> Units
        {
            get { return _units; }
        }

        public FlowUnit Default
        {
            get { return _units[2]; }
        }
    }
}
