/*
 * Describes one chart series, with its name, axis, colour, parameter id and visibility, and owns
 * its list of values. Append and RemoveValues change that list in place.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace QuavoVik.Business.ValveData
{
    public class ValveDataSeries
    {
        // Fields
        private readonly List<double> _values;

        public string Name { get; private set; }

        public DisplayAxis DisplayAxis { get; private set; }

        public bool Visible { get; set; }

        public Color Color { get; set; }

        public uint ParameterId { get; private set; }

        /// <summary>
        /// capacity only presizes the value list and does not limit how many values can be added.
        /// New series start visible.
        /// </summary>
        public ValveDataSeries(string name, DisplayAxis displayAxis, Color color, uint parameterId, int capacity = 1024)
        {
            Name = name;
            DisplayAxis = displayAxis;
            Color = color;
            _values = new List<double>(capacity);
            Visible = true;
            ParameterId = parameterId;
        }

        /// <summary>
        /// Clone constructor
        /// </summary>
        private ValveDataSeries(ValveDataSeries dataSeries)
        {
            Name = dataSeries.Name;
            DisplayAxis = dataSeries.DisplayAxis;
            _values = new List<double>(dataSeries.Values);
            Visible = dataSeries.Visible;
            Color = dataSeries.Color;
            ParameterId = dataSeries.ParameterId;
        }

        public IList<double> Values => _values;

        public ValveDataSeries Clone()
        {
            // Note: Data is cloned
            return new ValveDataSeries(this);
        }

        public void Append(ValveDataSeries dataSeries)
        {
            // Adds the other series' values after this one's; name, colour and the other settings
            // are left unchanged.
            _values.AddRange(dataSeries.Values);
        }

        public void RemoveValues(int index, int count)
        {
            // index and count must lie within the list, as List.RemoveRange requires.
            _values.RemoveRange(index, count);
        }
    }
}
