/*
 * Models one configurable display element whose settings sit in consecutive parameter ids after a
 * base id: visibility, member list, button values and pre-action at offsets 1 to 4. Callers pass
 * the Parameter for the matching id plus an ICommunication to each Read or Write method. Member
 * ids are resolved through a ParameterDictionary and then read from the device if they are not yet
 * initialized. Writes update the local copy before pushing it to the device, and replacing members
 * raises ParametersChanged. Parameters stays null until ReadParameters or WriteMemberIdValues
 * runs, so ReadUnit and Refresh need one of them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class DisplayElement : IDisplayElement
    {
        /// <summary>
        /// This is the base id; the derived ids are fixed offsets from it. For example, base 0x1000
        /// gives visibility at 0x1001 and button values at 0x1003.
        /// </summary>
        private readonly uint _parameterId;

        public bool Visible { get; set; }
        public bool Active { get; private set; }
        public IList<IParameter> Parameters { get; private set; }
        public IEnumerable<float> ButtonValues { get; private set; }
        public DisplayElementType Type { get; private set; }
        public string Unit { get; private set; }
        public IParameter PreAction { get; private set; }

        public DisplayElement(DisplayElementType type, uint parameterId)
        {
            Type = type;
            _parameterId = parameterId;
        }

        public uint VisibleId
        {
            get { return _parameterId + 1; }
        }

        public uint MembersId
        {
            get { return _parameterId + 2; }
        }

        public uint ButtonValuesId
        {
            get { return _parameterId + 3; }
        }

        public uint PreActionId
        {
            get { return _parameterId + 4; }
        }

        /// <summary>
        /// Reads the device's signed value as ElementVisibility. ElementVisibleActive makes the
        /// element visible and active. ElementVisibleInactive makes it visible but not active. Any
        /// other value makes it neither.
        /// </summary>
        public void ReadVisible(Parameter parameter, ICommunication communication)
        {
            parameter.Read(communication);
            var visibility = (ElementVisibility) parameter.Value.ToSInt32();
            Visible = visibility.IsVisible();
            Active = visibility.IsActive();
        }

        /// <summary>
        /// Each non-zero id becomes the dictionary's parameter, and a zero id leaves a null slot.
        /// An id unknown to the dictionary is set to zero in the local list, and the whole list is
        /// then written back to the device. This write happens once per unknown id, and each write
        /// carries every zero set so far.
        /// </summary>
        public void ReadParameters(Parameter parameter, ICommunication communication, ParameterDictionary parameterDictionary)
        {
            parameter.Read(communication);
            var values = parameter.Value.ToList();

            // The array is sized from NumberOfElements, so the read value list is expected to hold
            // at least that many entries.
            var newParameters = new IParameter[parameter.NumberOfElements];
            for (int i = 0; i < parameter.NumberOfElements; i++)
            {
                var parameterId = values[i].ToUInt32();
                if (parameterId != 0)
                {
                    if (parameterDictionary.Contains(parameterId))
                    {
                        newParameters[i] = parameterDictionary[parameterId];
                    }
                    else
                    {
                        values[i] = new ParameterValue(0);
                        parameter.Write(communication, new ParameterValue(values));
                    }
                }
            }
            Parameters = newParameters;
            InitializeParameters(communication);
        }

        /// <summary>
        /// Stores the new members, then writes their ids to the device with 0 for null slots.
        /// Afterwards it reads any uninitialized members and notifies listeners. Non-null entries
        /// must be Parameter instances, because Cast&lt;Parameter&gt; throws on any other type.
        /// </summary>
        public void WriteMemberIdValues(IEnumerable<IParameter> newParameters, Parameter parameter, ICommunication communication)
        {
            Parameters = newParameters.ToArray();

            var memberIds = Parameters.Cast<Parameter>().Select(item => new ParameterValue(item != null ? item.Id : 0)).ToArray();
            parameter.Write(communication, new ParameterValue(memberIds));
            InitializeParameters(communication);
            OnParametersChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Skips members that are already initialized, so repeated calls do not read them again.
        /// </summary>
        private void InitializeParameters(ICommunication communication)
        {
            foreach (var item in Parameters.Cast<Parameter>())
            {
                if (item != null && !item.IsInitialized)
                {
                    item.Read(communication);
                }
            }
        }

        /// <summary>
        /// Replaces ButtonValues with the device's list converted element by element to float.
        /// </summary>
        public void ReadButtonValues(Parameter parameter, ICommunication communication)
        {
            parameter.Read(communication);
            var parameterValues = parameter.Value.ToList();
            ButtonValues = parameterValues.Select(item => item.ToFloat()).ToArray();
        }

        /// <summary>
        /// Sets the local list first, then writes all values to the device as one list.
        /// </summary>
        public void WriteButtonValues(IEnumerable<float> newButtonValues, Parameter parameter, ICommunication communication)
        {
            ButtonValues = newButtonValues.ToArray();
            var values = ButtonValues.Select(item => new ParameterValue(item)).ToArray();
            parameter.Write(communication, new ParameterValue(values));
        }

        /// <summary>
        /// Reads the unit only when the first member is a pressure parameter; otherwise the unit is
        /// empty. This requires Parameters to hold at least one slot.
        /// </summary>
        public void ReadUnit(Parameter parameter, ICommunication communication)
        {
            var firstParameter = Parameters[0] as Parameter;
            if (firstParameter != null && firstParameter.Options.IsPressureParameter())
            {
                parameter.Read(communication);
                Unit = parameter.DisplayValue;
            }
            else
            {
                Unit = string.Empty;
            }
        }

        /// <summary>
        /// Accepts null; a non-null pre-action is read once if it is not yet initialized.
        /// </summary>
        public void SetPreActionParameter(Parameter parameter, ICommunication communication)
        {
            PreAction = parameter;
            if (parameter != null && !parameter.IsInitialized)
            {
                parameter.Read(communication);
            }
        }

        public event EventHandler ParametersChanged;

        /// <summary>
        /// Handlers run synchronously on the caller's thread.
        /// </summary>
        protected void OnParametersChanged(EventArgs args)
        {
            if (ParametersChanged != null)
            {
                ParametersChanged(this, args);
            }
        }
        /// <summary>
        /// Clears IsInitialized before each read, so every non-null member is fetched again, unlike
        /// InitializeParameters.
        /// </summary>
        public void Refresh(ICommunication communication)
        {
            foreach (var item in Parameters.Where(item => item != null).Cast<Parameter>())
            {
                item.IsInitialized = false;
                item.Read(communication);
            }
        }
    }
}
