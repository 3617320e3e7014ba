/*
 * Gathers every setting of one pressure sensor, selected by sensor number, from the
 * ParameterDictionary. These include availability, enable, input source, measured value, data
 * unit, data and voltage limits, scale and voltage per decade. They also include the digital
 * sensor unit and limits, zero adjust, and filtering. Each id comes from a function taking the
 * sensor number, so one class serves both sensors.
 */
using ParameterId = QuavoVik.Communication.Modules.ParameterId;
using QuavoVik.Communication.Parameters;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Communication.Modules
{
    class PressureSensor : IPressureSensor
    {
        public IParameter Available { get; private set; }
        public IParameter Enable { get; private set; }
        public IParameter InputSource { get; private set; }
        public IParameter Value { get; private set; }
        public IParameter DataUnit { get; private set; }
        public IParameter UpperLimitDataValue { get; private set; }
        public IParameter LowerLimitDataValue { get; private set; }
        public IParameter UpperLimitVoltageValue { get; private set; }
        public IParameter LowerLimitVoltageValue { get; private set; }
        public IParameter Scale { get; private set; }
        public IParameter VoltagePerDecade { get; private set; }
        public IParameter DigitalSensorPressureUnit { get; private set; }
        public IParameter DigitalSensorUpperLimit { get; private set; }
        public IParameter DigitalSensorLowerLimit { get; private set; }
        public IParameter ZeroAdjustEnable { get; private set; }
        public IParameter ZeroAdjustOffsetValue { get; private set; }
        public IParameter FilterEnable { get; private set; }
        public IParameter FilterType { get; private set; }
        public IParameter FilterTime { get; private set; }
        
        /// <summary>
        /// sensor is passed unchanged to every id function; PressureSensorParameters builds sensors
        /// 1 and 2.
        /// </summary>
        public PressureSensor(ParameterDictionary parameterDictionary, int sensor)
        {
            Available = parameterDictionary[ParameterId.PressureSensor.Available(sensor)];
            Enable = parameterDictionary[ParameterId.PressureSensor.Enable(sensor)];
            InputSource = parameterDictionary[ParameterId.PressureSensor.InputSource(sensor)];
            Value = parameterDictionary[ParameterId.PressureSensor.Value(sensor)];
            DataUnit = parameterDictionary[ParameterId.PressureSensor.DataUnit(sensor)];
            UpperLimitDataValue = parameterDictionary[ParameterId.PressureSensor.UpperLimitDataValue(sensor)];
            LowerLimitDataValue = parameterDictionary[ParameterId.PressureSensor.LowerLimitDataValue(sensor)];
            UpperLimitVoltageValue = parameterDictionary[ParameterId.PressureSensor.UpperLimitVoltageValue(sensor)];
            LowerLimitVoltageValue = parameterDictionary[ParameterId.PressureSensor.LowerLimitVoltageValue(sensor)];
            Scale = parameterDictionary[ParameterId.PressureSensor.Scale(sensor)];
            VoltagePerDecade = parameterDictionary[ParameterId.PressureSensor.VoltagePerDecade(sensor)];
            // The digital sensor unit and limits come from the InterfaceEthercat group with the
            // same sensor number, not from the PressureSensor group.
            DigitalSensorPressureUnit = parameterDictionary[ParameterId.InterfaceEthercat.PressureUnit(sensor)];
            DigitalSensorUpperLimit = parameterDictionary[ParameterId.InterfaceEthercat.UpperLimit(sensor)];
            DigitalSensorLowerLimit = parameterDictionary[ParameterId.InterfaceEthercat.LowerLimit(sensor)];
            ZeroAdjustEnable = parameterDictionary[ParameterId.PressureSensor.ZeroAdjustEnable(sensor)];
            ZeroAdjustOffsetValue = parameterDictionary[ParameterId.PressureSensor.ZeroAdjustOffsetValue(sensor)];
            FilterEnable = parameterDictionary[ParameterId.PressureSensor.FilterEnable(sensor)];
            FilterTime = parameterDictionary[ParameterId.PressureSensor.FilterTime(sensor)];
            // FilterType alone uses TryGetValue instead of the indexer, so what it holds when the
            // id is absent is decided by TryGetValue.
            FilterType = parameterDictionary.TryGetValue(ParameterId.PressureSensor.FilterType(sensor));
        }
    }
}
