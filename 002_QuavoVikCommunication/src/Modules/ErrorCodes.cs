/*
 * A process-wide map from numeric error codes to text, filled through AddErrorCode and read
 * through GetErrorText.
 */
using System.Collections.Generic;

namespace QuavoVik.Communication.Modules
{
    class ErrorCodes
    {
        private readonly Dictionary<int, string> _errorCodes;

        private static ErrorCodes _instance;
        /// <summary>
        /// Created on first access; every later caller then shares that one map.
        /// </summary>
        public static ErrorCodes Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ErrorCodes();
                }
                return _instance;
            }
        }

        private ErrorCodes()
        {
            _errorCodes = new Dictionary<int, string>();
        }

        /// <summary>
        /// Adding a code that already exists overwrites its earlier text.
        /// </summary>
        public void AddErrorCode(int errorCode, string errorText)
        {
            _errorCodes[errorCode] = errorText;
        }

        /// <summary>
        /// An unknown code returns an empty string rather than throwing.
        /// </summary>
        public string GetErrorText(int errorCode)
        {
            string text = string.Empty;
            if (_errorCodes.ContainsKey(errorCode))
            {
                text = _errorCodes[errorCode];
            }
            return text;
        }
    }
}
