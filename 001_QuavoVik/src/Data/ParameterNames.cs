using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoVik.Data
{
    /// <summary>
    /// Maps the parameter IDs to display names
    /// </summary>
    class ParameterNames
    {
        /// <summary>
        /// Only parameters given a custom display name are stored here.
        /// </summary>
        private readonly Dictionary<UInt32, string> _parameterNames;

        private static ParameterNames _instance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ParameterNames Instance
        {
            // Created on first use with no locking, so it assumes single-threaded access.
            get
            {
                if (_instance == null)
                {
                    _instance = new ParameterNames();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="ParameterNames"/> class from being created.
        /// </summary>
        private ParameterNames()
        {
            _parameterNames = new Dictionary<uint, string>();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="originalName">Name of the original.</param>
        public string GetName(uint id, string originalName)
        {
            if (!_parameterNames.ContainsKey(id))
            {
                // Parameters without a custom name keep the name they were given.
                return originalName;
            }
            return _parameterNames[id];
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        public void SetName(uint id, string name)
        {
            _parameterNames[id] = name;
        }

        /// <summary>
        /// Removes the name.
        /// </summary>
        /// <param name="id">The id.</param>
        public void RemoveName(uint id)
        {
            _parameterNames.Remove(id);
        }

        /// <summary>
        /// Gets the parameter names.
        /// </summary>
        public IEnumerable<ParameterMapping> GetParameterNames()
        {
            return _parameterNames.Select(item => new ParameterMapping(item.Key, item.Value));
        }
    }
}
