/*
 * Internal contract for the link to a controller: connect by index, set and get single Parameter
 * values, and fill a ParameterDictionary or parameter group with tree, state, limit and value
 * data. The tree and compound methods return nothing and take the dictionary or parameters they
 * work on. It also covers raw commands, logging, restart and firmware update state.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Communication.Protocol;

namespace QuavoVik.Communication.Interface
{
    interface ICommunication
    {
        void Connect(int index);
        void Disconnect();

        void SetValue(Parameter parameter, ParameterValue newValue);
        /// <summary>
        /// Lets the caller pass any Service code, for example SetWithoutScale or SetVolatile.
        /// </summary>
        void SetValue(Parameter parameter, ParameterValue newValue, Service service);

        void GetValue(Parameter parameter);

        void InitializeParameter(Parameter parameter);

        void GetParameterTree(ParameterDictionary parameterDictionary);
        void GetParameterTreeState(ParameterDictionary parameterDictionary);
        void GetParameterTreeMinMaxLimits(IEnumerable<Parameter> parameters);
        void GetParameterTreeStaticValues(uint id, IEnumerable<Parameter> parameters);
        void GetParameterTreeDynamicValues(uint id, IEnumerable<Parameter> parameters);

        void GetCompoundValues(uint parameterId, IEnumerable<Parameter> parameterGroup);

        string ExecuteCommand(string command);
        void CreateLog(string filePath);

        void RestartDevice();
        ushort GetControllerType();
        UpdateFirmwareState GetUpdateFirmwareState();

        ushort GetTimestamp();
    }
}
