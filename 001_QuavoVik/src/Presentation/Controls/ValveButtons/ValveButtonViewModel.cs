using QuavoVik.Communication.Parameters;

namespace QuavoVik.Presentation.Controls.ValveButtons
{
    /// <summary>
    /// One button of the buttons display element: the member it writes to, the value a press
    /// writes and the name it shows.
    /// </summary>
    internal class ValveButtonViewModel
    {
        public ValveButtonViewModel(IParameter parameter, string name, int value)
        {
            Parameter = parameter;
            Name = name;
            Value = value;
        }

        public IParameter Parameter { get; private set; }

        public string Name { get; private set; }

        public int Value { get; private set; }
    }
}
