/*
 * Handles the sequencer's built-in "value format decimal|hexadecimal" step, which switches the
 * worker's value format locally without sending anything to the device.
 */
using System;
using QuavoVik.Communication;
using QuavoVik.Communication.Modules;

namespace QuavoVik.Sequencer.Business
{
    internal class ValueFormatParser
    {
        private const string CommandValue = "value";
        private const string CommandFormat = "format";
        private const string CommandDecimal = "decimal";
        private const string CommandHexadecimal = "hexadecimal";

        private const string ReplyOk = "ok";
        private const string ReplyInvalidCommand = "E:invalid command";

        public bool IsCommand(string command)
        {
            // The prefix test ignores case, but ExecuteCommand compares the second and third words
            // case-sensitively, so "Value format decimal" works while "value FORMAT decimal" gets
            // the error reply.
            command = command.ToLower();
            return command.StartsWith(CommandValue);
        }

        public string ExecuteCommand(string command, ref ValueFormat valueFormat)
        {
            // This reply starts with "E:", so SequenceWorker.IsErrorReply counts any malformed
            // step as an error; valueFormat is then left unchanged.
            string result = ReplyInvalidCommand;

            // Splitting on single spaces means a doubled space adds an empty part, so the count is
            // no longer three and the command fails.
            string[] commandParts = command.Split(' ');
            if (commandParts.Length == 3)
            {
                if (commandParts[1] == CommandFormat)
                { 
                    if (commandParts[2] == CommandDecimal)
                    {
                        valueFormat = ValueFormat.Decimal;
                        result = ReplyOk;
                    }
                    else if (commandParts[2] == CommandHexadecimal)
                    {
                        valueFormat = ValueFormat.Hexadecimal;
                        result = ReplyOk;
                    }
                }
            }

            return result;
        }
    }
}
