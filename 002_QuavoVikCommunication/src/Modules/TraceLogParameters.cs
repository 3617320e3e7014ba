/*
 * Finds a group's trace log parameters, whose ids are the group id plus the member index shifted
 * left by eight bits.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class TraceLogParameters : ITraceLogParameters
    {
        public bool Available { get; private set; }
        public IParameter Mode { get; private set; }
        public IParameter Enable { get; private set; }
        public IParameter DataString { get; private set; }

        private const int AvailableIndex = 1;
        private const int ModeIndex = 2;
        private const int EnableIndex = 3;
        private const int DataStringIndex = 4;

        /// <summary>
        /// If the availability id is missing, Available stays false and all three parameters stay
        /// null. Available reflects the value present at construction.
        /// </summary>
        public TraceLogParameters(ParameterDictionary parameterDictionary, uint groupId)
        {
            uint availableId = GetId(groupId, AvailableIndex);
            if (parameterDictionary.Contains(availableId))
            {
                Available = parameterDictionary[availableId].Value.ToBool();
                Mode = parameterDictionary[GetId(groupId, ModeIndex)];
                Enable = parameterDictionary[GetId(groupId, EnableIndex)];
                DataString = parameterDictionary[GetId(groupId, DataStringIndex)];
            }
        }

        /// <summary>
        /// For example, group 0x10 with index 2 gives 0x10 + 0x200 = 0x210.
        /// </summary>
        uint GetId(uint groupId, uint index)
        {
            return (groupId + (index << 8));
        }
    }
}
