/*
 * Builds the editors for one pressure sensor. Each of the sensor's parameters, taken in a fixed
 * order, becomes a WizardEditorViewModel unless the sensor returns null for it. Every editor gets
 * the same unit parameter and the same two fixed widths.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;

namespace QuavoVik.Presentation.Dialogs.PressureSensor.SensorSetup
{
    /// <summary>
    /// The editors of one pressure sensor; pressure values show the device's pressure unit. A
    /// parameter the device lacks, such as the filter type, gets no editor.
    /// </summary>
    internal class SensorSetupViewModel
    {
        /// <summary>
        /// Column widths passed unchanged to every WizardEditorViewModel.Create call.
        /// </summary>
        private const int TextWidth = 200;
        private const int EditorWidth = 150;

        public SensorSetupViewModel(int sensorNumber, IPressureSensor sensor, IParameter unit)
        {
            Name = "Sensor " + sensorNumber;
            // This array's order becomes the order of ViewModels. Null entries are dropped in the
            // next step, so a parameter the sensor lacks leaves no gap.
            IParameter[] parameters =
            {
                sensor.Available, sensor.Enable, sensor.InputSource, sensor.Value, sensor.DataUnit,
                sensor.UpperLimitDataValue, sensor.LowerLimitDataValue, sensor.UpperLimitVoltageValue,
                sensor.LowerLimitVoltageValue, sensor.Scale, sensor.VoltagePerDecade,
                sensor.DigitalSensorPressureUnit, sensor.DigitalSensorUpperLimit, sensor.DigitalSensorLowerLimit,
                sensor.ZeroAdjustEnable, sensor.ZeroAdjustOffsetValue, sensor.FilterEnable, sensor.FilterType,
                sensor.FilterTime,
            };
            // ToArray runs the query once, so ViewModels is a fixed set taken at construction and
            // does not follow later changes to the sensor.
            ViewModels = parameters.Where(parameter => parameter != null)
                .Select(parameter => WizardEditorViewModel.Create(parameter, unit, TextWidth, EditorWidth))
                .ToArray();
        }

        public string Name { get; private set; }

        public IEnumerable<WizardEditorViewModel> ViewModels { get; private set; }
    }
}
