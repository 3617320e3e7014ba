using System;
using System.Collections.Generic;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Tests.Main.Dialogs8
{
    /// <summary>
    /// A parameter with the value and limits a test gives it, for the editor rules that need none
    /// of the device stand-in's parameters.
    /// </summary>
    internal class TestParameter : IParameter
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public DataType DataType { get; set; }
        public ParameterValue Value { get; set; }
        public int NumberOfElements { get; set; } = 1;
        public EnumValues EnumValues { get; set; }
        public string DisplayValue { get; set; }
        public ParameterValue MinValue { get; set; }
        public ParameterValue MaxValue { get; set; }
        public ParameterValue DefaultValue { get; set; }
        public AccessRights AccessRights { get; set; }
        public ParameterState State { get; set; } = ParameterState.VisibleAll;
        public bool IsBitmap { get; set; }
        public bool IsNonVolatile { get; set; }
        public ParameterOptions Options { get; set; }
        public bool IsPassword { get; set; }

        public IEnumerable<string> GetBitmapStrings()
        {
            throw new NotSupportedException();
        }

        public event EventHandler ValueChanged
        {
            add { }
            remove { }
        }
    }
}
