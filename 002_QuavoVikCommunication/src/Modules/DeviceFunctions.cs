/*
 * Settable flags recording which optional features a device offers; nothing here sets them, so
 * each starts as false.
 */
using QuavoVik.Communication.Interface;

namespace QuavoVik.Communication.Modules
{
    public class DeviceFunctions
    {
        public bool HasPressureSensor { get; set; }
        public bool HasAdaptiveLearn { get; set; }
        public bool HasTraceLog { get; set; }
        public bool HasGateAdjustment { get; set; }
    }
}
