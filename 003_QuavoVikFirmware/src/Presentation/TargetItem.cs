/*
 * Pairs a numeric target code with a display name; ToString returns the name so list controls show
 * it.
 */
namespace QuavoVik.Firmware.Presentation
{
    public class TargetItem
    {
        public int Target { get; set; }

        public string Name { get; set; }

        public TargetItem(int target, string name)
        {
            Target = target;
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
