/*
 * A node of a parameter tree pairing an id and a name with a Parameter, which stays null until
 * assigned because the constructor sets only the id and the name.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class ParameterTreeItem : IParameterTreeItem
    {
        public uint Id { get; set; }

        public string Name { get; set; }

        public IParameter Parameter { get; set; }

        public ParameterTreeItem(uint id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
