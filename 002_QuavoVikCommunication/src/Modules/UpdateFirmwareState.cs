/*
 * Wraps a firmware update state as a number plus a type. The type says whether the number is real,
 * or whether the query was not supported or got no answer.
 */
namespace QuavoVik.Communication.Modules
{
    public class UpdateFirmwareState
    {
        readonly uint _state;
        readonly UpdateFirmwareStateType _type;

        public UpdateFirmwareState(uint state)
        {
            _state = state;
            _type = UpdateFirmwareStateType.Valid;
        }

        /// <summary>
        /// Private, so special types come only from NotSupported and NoAnswer. Their Value is 0,
        /// which only Type distinguishes from a valid state of 0.
        /// </summary>
        UpdateFirmwareState(UpdateFirmwareStateType type)
        {
            _state = 0;
            _type = type;
        }

        public uint Value
        {
            get { return _state; }
        }

        public UpdateFirmwareStateType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Returns a new instance on each access, so compare instances by Type rather than by
        /// reference.
        /// </summary>
        public static UpdateFirmwareState NotSupported
        {
            get { return new UpdateFirmwareState(UpdateFirmwareStateType.NotSupported); }
        }

        public static UpdateFirmwareState NoAnswer
        {
            get { return new UpdateFirmwareState(UpdateFirmwareStateType.NoAnswer); }
        }

        /// <summary>
        /// Special types print bracketed markers; a valid state prints its number, for example 3
        /// gives "3".
        /// </summary>
        public override string ToString()
        {
            string result;
            switch (_type)
            {
                case UpdateFirmwareStateType.NotSupported:
                    result = "<Not Supported>";
                    break;
                case UpdateFirmwareStateType.NoAnswer:
                    result = "<No Answer>";
                    break;
                default:
                    result = string.Format("{0}", _state);
                    break;
            }
            return result;
        }
    }
}
