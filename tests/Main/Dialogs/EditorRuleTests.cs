/*
 * Exercises the value rules of the parameter editors on in-memory ParameterTest objects, with
 * EditorSettings that have no device. Edits are clamped into MinValue and MaxValue, hex text is
 * parsed and padded, and enum and boolean editors map a selection to its value. A bitmap editor
 * names its set bits. HasChanged tells whether the edited value differs from the parameter's
 * stored value.
 */
using System.Linq;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.ParameterEditor;
using Xunit;

namespace QuavoVik.Tests.Main.Dialogs
{
    /// <summary>
    /// The value rules of the parameter editors: limits, hex text, enum and boolean values, and
    /// the names of a bitmap's bits.
    /// </summary>
    public class EditorRuleTests
    {
        private static readonly EditorSettings Settings = new EditorSettings(null, false, false);

        [Fact]
        public void NumbersAreClampedIntoTheLimits()
        {
            var floatParameter = new ParameterTest { Name = "Target", DataType = DataType.Float32, Value = new ParameterValue(5f), MinValue = new ParameterValue(0f), MaxValue = new ParameterValue(10f) };
            var floatEditor = new FloatEditorViewModel(floatParameter, Settings);
            // 5 + 1e-12 equals 5 once held as a Float32, so the value is unchanged and HasChanged
            // stays false.
            floatEditor.Value = 5 + 1e-12;
            Assert.False(floatEditor.HasChanged);
            // 12.5 is above the maximum of 10, so the editor stores 10.
            floatEditor.Value = 12.5;
            Assert.True(floatEditor.HasChanged);
            Assert.Equal(10, floatEditor.ParameterValue.ToDouble());

            var integerParameter = new ParameterTest { Name = "Count", DataType = DataType.UInt16, Value = new ParameterValue((ushort)5), MinValue = new ParameterValue((ushort)1), MaxValue = new ParameterValue((ushort)100) };
            var integerEditor = new IntegerEditorViewModel(integerParameter, Settings);
            // 0 is below the minimum of 1, so the editor raises it to 1.
            integerEditor.Value = 0;
            Assert.Equal(1, integerEditor.ParameterValue.ToDecimal());
        }

        [Fact]
        public void HexTextIsPaddedParsedAndClamped()
        {
            var parameter = new ParameterTest { Name = "Mask", DataType = DataType.UInt16, Value = new ParameterValue((ushort)0x12), MinValue = new ParameterValue((ushort)0), MaxValue = new ParameterValue((ushort)0xFF) };
            var editor = new HexEditorViewModel(parameter, Settings, -1);
            // A UInt16 shows four hex digits, so 0x12 is padded to 0012.
            Assert.Equal("0012", editor.Value);

            // Text that does not parse is ignored. The text 12 parses to the current value 0x12,
            // so neither edit sets HasChanged.
            editor.Value = "no hex";
            Assert.False(editor.HasChanged);
            editor.Value = "12";
            Assert.False(editor.HasChanged);
            // 1ff is 0x1FF, which is 511 and above the maximum 0xFF, so 0xFF is stored.
            editor.Value = "1ff";
            Assert.True(editor.HasChanged);
            Assert.Equal(0xFFu, editor.ParameterValue.ToUInt32());
        }

        [Fact]
        public void EnumAndBooleanEditorsWriteTheSelectedValue()
        {
            var enumValues = new EnumValues(false);
            enumValues.AddEnumValue(new ParameterEnumValue(2, "Position"));
            enumValues.AddEnumValue(new ParameterEnumValue(3, "Close"));
            var parameter = new ParameterTest { Name = "Mode", DataType = DataType.UInt8, Value = new ParameterValue((byte)2), EnumValues = enumValues };
            var editor = new EnumEditorViewModel(null, parameter, Settings, -1);
            // The selected item is found by value, so 2 maps to Position; choosing the last item
            // stores its value, 3.
            Assert.Equal("Position", editor.SelectedItem.Name);
            editor.SelectedItem = editor.Items.Last();
            Assert.True(editor.HasChanged);
            Assert.Equal(3, editor.ParameterValue.ToSInt32());

            var flag = new ParameterTest { Name = "Enable", DataType = DataType.Bool, Value = new ParameterValue(false) };
            var flagEditor = new EnumEditorViewModel(null, flag, Settings, -1);
            // A Bool parameter needs no EnumValues. The editor offers False and True in that
            // order, and choosing the last one stores true.
            Assert.Equal(new[] { "False", "True" }, flagEditor.Items.Select(item => item.Name));
            flagEditor.SelectedItem = flagEditor.Items.Last();
            Assert.True(flagEditor.ParameterValue.ToBool());
        }

        [Fact]
        public void BitmapStringsNameTheBitsOfTheEntry()
        {
            var bits = new EnumValues(true);
            bits.AddEnumValue(new ParameterEnumValue(0, "Open"));
            bits.AddEnumValue(new ParameterEnumValue(1, "Closed"));
            bits.AddEnumValue(new ParameterEnumValue(2, "Error"));
            var parameter = new ParameterTest { Name = "Status", DataType = DataType.UInt32, Value = new ParameterValue(0u), MinValue = new ParameterValue(0u), MaxValue = new ParameterValue(7u), EnumValues = bits };
            var editor = new IntegerEditorViewModel(parameter, Settings);
            editor.BitmapStrings = new BitmapStringsViewModel(parameter, editor);

            // 5 is binary 101, so bits 0 and 2 are set and their names, Open and Error, are listed
            // in bit order.
            editor.Value = 5;
            Assert.Equal(new[] { "Open", "Error" }, editor.BitmapStrings.Strings);
        }
    }
}
