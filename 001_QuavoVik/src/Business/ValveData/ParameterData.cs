/*
 * Pairs a parameter name with its value as display text, filled by RecordData from the
 * chart-analyzer parameter list.
 */
namespace QuavoVik.Business.ValveData
{
    internal class ParameterData
    {
        #region Data

        public string Name { get; set; }
        public string Value { get; set; }

        #endregion

        #region Constructor

        public ParameterData(string name, string value)
        {
            Name = name;
            Value = value;
        }

        #endregion
    }
}
