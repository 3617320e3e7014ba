/*
 * Sends text commands to a controller through a pluggable CommunicationStrategy and maps the
 * replies onto the parameter tree. Single values go out as "p" messages built by Message, one per
 * array element. Bulk data (tree structure, states, limits, static and dynamic values) comes from
 * "g" commands that SendGCommand repeats until the reply carries the end marker. GetParameterTree
 * must run before GetParameterTreeStaticValues, because it sets the flag that decides whether the
 * bitmap-string parameter is toggled around the static read. Every exchange goes through
 * ExecuteCommand, so each one passes through the active transport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Protocol
{
    /// <summary>
    /// Communicate with the entire parameter tree.
    /// </summary>
    internal class CommunicationProtocol : ICommunication
    {
        private readonly CommunicationStrategy _communication;
        /// <summary>
        /// Device index from the last Connect, kept so RestartDevice can reopen the same device.
        /// </summary>
        private int _index;

        public CommunicationProtocol(CommunicationStrategy communication)
        {
            _communication = communication;
        }

        public void Connect(int index)
        {
            _index = index;
            _communication.Connect(index);
        }

        public void Disconnect()
        {
            _communication.Disconnect();
        }

        public void SetValue(Parameter parameter, ParameterValue newValue)
        {
            SetValue(parameter, newValue, Service.SetValue);
        }

        /// <summary>
        /// Strings always go out as one message, while other types send one message per element,
        /// each carrying its element index. For example, an Int parameter with NumberOfElements 3
        /// sends indices 0, 1 and 2 from newValue.ToList(). The parameter's cached Value changes
        /// only after every message has been sent, so an exception leaves the old value in place.
        /// </summary>
        public void SetValue(Parameter parameter, ParameterValue newValue, Service service)
        {
            Message message;
            int length = parameter.DataType == DataType.String ? 1 : parameter.NumberOfElements;
            IList<ParameterValue> values = length == 1 ? (IList<ParameterValue>)new[] { newValue } : newValue.ToList();

            for (int i = 0; i < length; i++)
            {
                message = new Message(service, parameter.Id, i, parameter.DataType, values[i]);
                SendPCommand(message);
            }

            parameter.Value = newValue;
        }

        public void GetValue(Parameter parameter)
        {
            // The parameter's ShortId is the node requested. Passing the single parameter lets the
            // dynamic read take its array path.
            GetParameterTreeDynamicValues(parameter.ShortId, new[] { parameter });
        }

        public void InitializeParameter(Parameter parameter)
        {
            GetParameterTreeStaticValues(parameter.ShortId, new[] { parameter });
        }

        private void SendPCommand(Message message)
        {
            string request = message.Format();
            string reply = ExecuteCommand(request);
            message.Parse(reply);
        }

        /// <summary>
        /// Gets the entire parameter tree.
        /// </summary>
        /// <param name="parameterDictionary">Result.</param>
        public void GetParameterTree(ParameterDictionary parameterDictionary)
        {
            // 1. transfer parameter tree structure with IDs and names.
            // Return value for parameter 32 in g-mode: "FA010800;Flow;FA010900;
            // Pressure;FC010000;Independent Compensation;..."
            ParameterReader.ParseTree(SendGCommand("g:1E18", 0), parameterDictionary);
            // This flag decides whether later static reads switch bitmap strings on and off, so
            // this method has to run before them.
            _supportsBitmapStrings = parameterDictionary.Contains(ParameterId.Parameter.DeliverBitmapStrings);
        }

        public void GetParameterTreeState(ParameterDictionary parameterDictionary)
        {
            ParameterReader.ParseState(SendGCommand("g:1E17", 0), parameterDictionary);
        }

        public void GetParameterTreeMinMaxLimits(IEnumerable<Parameter> parameters)
        {
            Message.ParseMinMaxLimits(SendGCommand("g:1E19", 0), parameters);
        }

        /// <summary>
        /// The bitmap-string flag is switched on only for the duration of the static read. The
        /// finally block switches it back off even when the read throws, and parsing happens only
        /// after it has been reset.
        /// </summary>
        public void GetParameterTreeStaticValues(uint id, IEnumerable<Parameter> parameters)
        {
            // Check if FW supports bitmap strings
            if (_supportsBitmapStrings)
            {
                var message = new Message(Service.SetValue, ParameterId.Parameter.DeliverBitmapStrings, 0, DataType.Bool, new ParameterValue(true));
                SendPCommand(message);               
            }

            string responseText;
            try
            {
                responseText = SendGCommand("g:1E21", id);
            }
            finally
            {
                // restore real value
                if (_supportsBitmapStrings)
                {
                    var message = new Message(Service.SetValue, ParameterId.Parameter.DeliverBitmapStrings, 0, DataType.Bool, new ParameterValue(false));
                    SendPCommand(message);
                }
            }
            Message.ParseStaticValues(responseText, parameters);
        }

        /// <summary>
        /// Takes the array path only when exactly one non-string parameter with several elements is
        /// asked for by its own ShortId. Any other request is parsed as a list of dynamic values.
        /// </summary>
        public void GetParameterTreeDynamicValues(uint id, IEnumerable<Parameter> parameters)
        {
            string responseText;
            var parameterArray = parameters.ToArray();

            responseText = SendGCommand("g:1E20", id);
         
            if (parameterArray.Length == 1 && parameterArray[0].NumberOfElements > 1 
                && parameterArray[0].DataType != DataType.String && parameterArray[0].ShortId == id)
            {
                Message.ParseArrayValues(responseText, parameterArray[0]);
            }
            else
            {
                Message.ParseDynamicValues(responseText, parameterArray);
            }
        }

        /// <summary>
        /// Receives a value or values from the device.
        /// </summary>
        /// <param name="command">The g-command, for instance g:1E18</param>
        /// <param name="parameterId">id of the variable, 0 to get the initial node</param>
        /// <returns>The concatenated response text of all retrieved parts.</returns>
        private string SendGCommand(string command, uint parameterId)
        {
            string request, response;
            StringBuilder responseText = new StringBuilder();

            do
            {
                request = command;
                if (parameterId != 0)
                {
                    request += parameterId.ToString("X8");
                }
                if (responseText.Length == 0)
                {
                    request += "START";
                }

                // Send string and read answer
                response = ExecuteCommand(request);
                responseText.Append(response.Substring(command.Length));
            }
            while (!response.EndsWith(EndMarker));

            return responseText.ToString();
        }

        public void GetCompoundValues(uint parameterId, IEnumerable<Parameter> parameters)
        {
            var message = new Message(Service.GetCompound, parameterId, 0);
            SendPCommand(message);
            message.ParseCompoundValues(parameters);
        }

        public string ExecuteCommand(string command)
        {
            return _communication.ExecuteCommand(command);
        }

        private const char CharRs = (char)0x1E;
        /// <summary>
        /// Instance field, built from CharRs on both sides of "EnD". A reply chunk ending with it
        /// stops the SendGCommand loop.
        /// </summary>
        private readonly string EndMarker = string.Format("{0}EnD{0}", CharRs);

        // IOCP-2849: Workaround for STM-Version without text parameters (array sizes are zero)
        private bool _supportsBitmapStrings;

        public void CreateLog(string filePath)
        {
            CommunicationLog.Instance.WriteToFile(filePath);
        }

        public void RestartDevice()
        {
            // Connect again to the device that was opened before restarting it.
            _communication.Connect(_index);
            _communication.RestartDevice();
        }

        public ushort GetControllerType()
        {
            return _communication.GetControllerType();
        }

        public UpdateFirmwareState GetUpdateFirmwareState()
        {
            return _communication.GetUpdateFirmwareState();
        }

        public ushort GetTimestamp()
        {
            return _communication.GetTimestamp();
        }
    }
}
