/*
 * Describes one scale group from its base id. Unit, user-specific minimum and user-specific
 * maximum sit at the next three ids, and the group name comes from a parameter tree item.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class ScaleParameters : IScaleParameters
    {
        private const string TextUserSpecific = "User specific";
        private const string TextNotUsed = "not used";

        public string GroupName { get; private set; }
        public IParameter Unit { get; private set; }
        public IParameter UserSpecificMin { get; private set; }
        public IParameter UserSpecificMax { get; private set; }

        public ScaleParameters(ParameterDictionary parameterDictionary, uint groupId)
        {
            // The tree item id is the group id shifted right by eight bits. For example, group
            // 0x1200 looks up item 0x12 and reads its unit at 0x1201. Without a tree item,
            // GroupName stays null, which IsActive counts as active.
            var parameterTreeItem = parameterDictionary.GetParameterTreeItem(groupId >> 8);
            if (parameterTreeItem != null)
            {
                GroupName = parameterTreeItem.Name;
            }
            Unit = parameterDictionary[groupId + 1];
            UserSpecificMin = parameterDictionary[groupId + 2];
            UserSpecificMax = parameterDictionary[groupId + 3];
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match with the "User specific" text.
        /// </summary>
        public bool IsUserSpecific(string text)
        {
            return text == TextUserSpecific;
        }

        /// <summary>
        /// Only the exact name "not used" makes a group inactive.
        /// </summary>
        public bool IsActive
        {
            get { return GroupName != TextNotUsed; }
        }
    }
}
