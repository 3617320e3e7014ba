/*
 * Stores parameters by id, and the parameter tree as a flat list whose hierarchy is encoded in the
 * ids: an item's parent is the item whose id equals its own id shifted right by eight bits, with 0
 * meaning the root. Parameters and tree items are added separately. SetParameterTreeState then
 * assigns states by walking the tree list in insertion order. GetState and IsVisible recurse
 * through GetChildren to derive a group's state or visibility from its descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Container for parameters of the communication device.
    /// </summary>
    /// <remarks>
    /// Holds the parameters and the structure of the parameter tree.
    /// </remarks>
    class ParameterDictionary : IParameterTree
    {
        /// <summary>
        /// AddParameter refuses duplicate ids, so each id maps to exactly one Parameter.
        /// </summary>
        readonly Dictionary<uint, Parameter> _parameters;
        /// <summary>
        /// Insertion order matters, because SetParameterTreeState and GetChildren both follow it.
        /// </summary>
        readonly List<IParameterTreeItem> _parameterTree;

        public ParameterDictionary()
        {
            _parameters = new Dictionary<uint, Parameter>();
            _parameterTree = new List<IParameterTreeItem>();
        }

        public void AddParameter(Parameter parameter)
        {
            if (_parameters.ContainsKey(parameter.Id))
            {
                throw new DeviceFirmwareException(string.Format("Parameter with ID '{0:X8}' is already defined.",
                                                                 parameter.Id));
            }
            _parameters[parameter.Id] = parameter;
        }
        
        public void AddTreeItem(ParameterTreeItem treeItem)
        {
            _parameterTree.Add(treeItem);
        }

        /// <summary>
        /// states must hold one entry per stored parameter. They are consumed in tree-list order by
        /// the items that carry a parameter, skipping groups, and the cast requires those
        /// parameters to be Parameter instances.
        /// </summary>
        public void SetParameterTreeState(IList<ParameterState> states)
        {
            if (states.Count != _parameters.Count)
            {
                throw new DeviceFirmwareException("Number of states does not equal number of parameters");
            }
            var index = 0;
            foreach (var item in _parameterTree)
            {
                if (item.Parameter != null)
                {
                    ((Parameter)item.Parameter).State = states[index++];
                }
            }
        }
        
        // Parameter Retrieval

        public Parameter this[uint id]
        {
            get
            {
                // Rethrown with the id as eight hex digits in the message, keeping the original
                // exception as the inner one.
                try
                {
                    return _parameters[id];
                }
                catch (KeyNotFoundException e)
                {
                    throw new KeyNotFoundException(string.Format("Parameter with ID '{0:X8}' not found.", id), e);
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the id is unknown.
        /// </summary>
        public Parameter TryGetValue(uint id)
        {
            Parameter result;
            _parameters.TryGetValue(id, out result);
            return result;
        }

        public bool Contains(uint id)
        {
            return _parameters.ContainsKey(id);
        }

        public IEnumerable<IParameterTreeItem> GetChildren(IParameterTreeItem parent)
        {
            var parentId = parent != null ? parent.Id : 0;
            // Example: item 0x00010203 shifts to 0x00000102, so it is listed under the item with
            // that id. Items with ids below 256 shift to 0 and are top-level. Only direct children
            // are returned, in list order.
            var children = _parameterTree.Where(item => (item.Id >> 8) == parentId).ToArray();
            return children;
        }

        /// <summary>
        /// Not recursive: a parameter item yields only itself, and a group yields only its direct
        /// children, which may include subgroups.
        /// </summary>
        public IList<IParameterTreeItem> GetTreeParameters(IParameterTreeItem item)
        {
            IParameterTreeItem[] result;
            if (item.Parameter != null)
            {
                result = new[] {item};
            }
            else
            {
                result = GetChildren(item).ToArray();
            }
            return result;
        }
        
        public IParameterTreeItem GetParameterTreeItem(uint id)
        {
            return _parameterTree.FirstOrDefault(item => item.Id == id);
        }

        public void Clear()
        {
            _parameters.Clear();
            _parameterTree.Clear();
        }

        public void ResetAll()
        {
            // Make sure all parameters are re-read on the next read action.
            foreach (var param in _parameters.Values)
            {
                param.IsInitialized = false;
            }
        }

        public IEnumerable<Parameter> GetAllParameters()
        {
            return _parameters.Values;
        }

        public ParameterState GetState(IParameterTreeItem treeItem)
        {
            IList<ParameterState> childStates;
            ParameterState state;
            if (treeItem.Parameter != null)
            {
                state = treeItem.Parameter.State;
            }
            else
            {
                childStates = GetChildren(treeItem).Select(GetState).ToArray();
                state = CalculateParentState(childStates);
            }
            return state;
        }

        /// <summary>
        /// Precedence is VisibleAll first, then VisibleInactive, then VisibleMainWindowOnly, and
        /// otherwise NotVisible, which also covers an empty group. E.g. children
        /// {VisibleMainWindowOnly, VisibleInactive} give VisibleInactive through the second check.
        /// </summary>
        private ParameterState CalculateParentState(IList<ParameterState> childStates)
        {
            var state = ParameterState.NotVisible;
            if (childStates.Any(item => item == ParameterState.VisibleAll))
            {
                state = ParameterState.VisibleAll;
            }
            else if (childStates.Any(item => item == ParameterState.VisibleMainWindowOnly))
            {
                state = ParameterState.VisibleMainWindowOnly;
            }
            else if (childStates.Any(item => item == ParameterState.VisibleInactive))
            {
                state = ParameterState.VisibleInactive;
            }
            if (state == ParameterState.VisibleMainWindowOnly)
            {
                if (childStates.Any(item => item == ParameterState.VisibleInactive))
                {
                    state = ParameterState.VisibleInactive;
                }
            }
            return state;
        }

        /// <summary>
        /// A group counts as visible when any descendant parameter is, checked recursively; an
        /// empty group does not. showAll switches the test from IsVisibleInTree to
        /// IsVisibleInShowAll.
        /// </summary>
        public bool IsVisible(IParameterTreeItem treeItem, bool showAll)
        {
            bool result;
            if (treeItem.Parameter != null)
            {
                var state = treeItem.Parameter.State; 
                result = showAll ? state.IsVisibleInShowAll() : state.IsVisibleInTree();
            }
            else
            {
                result = GetChildren(treeItem).ToArray().Any(item => IsVisible(item, showAll));
            }
            return result;
        }

    }
}
