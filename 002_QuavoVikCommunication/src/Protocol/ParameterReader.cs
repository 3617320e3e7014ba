using System;
using System.Globalization;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Protocol
{
    /// <summary>
    /// Reads a response and interprets it as parameters and parameter tree.
    /// </summary>
    internal static class ParameterReader
    {
        /// <summary>
        /// Parses parameter tree items.
        /// </summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="parameterDictionary">Collection of parameters.</param>
        public static void ParseTree(string text, ParameterDictionary parameterDictionary)
        {
            string[] parameters = text.Split(new[] { ';' });
            Parameter parameter;
            ParameterTreeItem item;
            uint currentId, id, containerId;
            string name;
            int i = 0;

            try
            {
                containerId = 0;
                name = string.Empty;
                item = null;
                // The last split element is skipped because the text ends with ';' and leaves an
                // empty entry.
                while (i < parameters.Length - 1)
                {
                    // Each ID token is cut by two characters before parsing as hex.
                    string parameterId = parameters[i++].Substring(2);
                    currentId = uint.Parse(parameterId, NumberStyles.AllowHexSpecifier);
                    // Shifted left until the top byte is set, so the tree level can be compared
                    // byte by byte.
                    id = GetLongParameterId(currentId);

                    // Number of tree levels equals the bytes in the short ID; "FE0108" gives 3
                    // levels.
                    int length = parameterId.Length / 2;
                    for (int level = 0; level < length; level++)
                    {
                        int shift = (3 - level) * 8;
                        // A new tree item, followed by its name in the input, is read for every
                        // level whose prefix differs from the previous ID. E.g. after FA010800,
                        // FA010900 differs only at the third level, so only one name follows.
                        if (id >> shift != containerId >> shift)
                        {
                            name = parameters[i++];
                            item = new ParameterTreeItem(id >> shift, name);
                            parameterDictionary.AddTreeItem(item);
                        }
                    }

                    parameter = new Parameter(id);
                    parameter.Name = name;
                    parameter.ShortId = currentId;
                    parameterDictionary.AddParameter(parameter);
                    if (item != null)
                    {
                        item.Parameter = parameter;
                    }

                    containerId = id;
                }
            }
            catch (DeviceFirmwareException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Reports the token last taken, which is the last one when the failure came from
                // running past the end.
                throw new ArgumentException("Error reading parameter tree: " + parameters[Math.Min(i, parameters.Length) - 1], ex);
            }
        }

        /// <summary>
        /// Parses a list of states (for example: g:1E17).
        /// </summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="parameterDictionary">Collection of parameters.</param>
        public static void ParseState(string text, ParameterDictionary parameterDictionary)
        {
            string[] parameters = text.Split(new[] { ';' });
            int i;
            ParameterState state;
            // One state per entry; the empty element after the final ';' is not counted.
            ParameterState[] states = new ParameterState[parameters.Length - 1];

            for (i = 0; i < parameters.Length - 1; i++)
            {
                state = (ParameterState)int.Parse(parameters[i]);
                states[i] = state;
            }

            parameterDictionary.SetParameterTreeState(states);
        }

        /// <summary>
        /// Extends a short parameter ID to the full byte length for containers.
        /// For example, 0x00FE0108 => 0xFE010800
        /// </summary>
        /// <param name="parameterId">ID with maybe missing bytes, e.g. 0x00FE0108</param>
        /// <returns>A full precission ID, e.g. 0xFE010800</returns>
        /// <remarks>Method is internal for testing purpose only</remarks>
        internal static uint GetLongParameterId(uint parameterId)
        {
            // A zero ID never has its top byte set, so this loop never ends for input 0.
            while ((parameterId & 0xFF000000) == 0)
            {
                parameterId <<= 8;
            }

            return parameterId;
        }
    }
}
