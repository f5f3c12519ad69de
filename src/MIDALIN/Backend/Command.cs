/*
 * Describes typed commands. Each Command has a value type, a flag set of allowed uses, and derived
 * lists of allowed operators; for enum types it also offers allowed right-hand values, all taken
 * from EnumManager. CommandLoader decrypts the JQS/Commands resource once, parses one command per
 * line and caches the list in a static field, so every GetCommands call returns the same list and
 * the same Command objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MIDALIN.Backend {

    public class Command {
        /// <summary>
        /// The values are bit flags that can be combined, so a stored 6 means Boolean and
        /// Arithmetic.
        /// </summary>
        [Flags]
        public enum CommandFunction { Event = 1, Boolean = 2, Arithmetic = 4 }
        public enum CommandType { Integer, String, Enum }

        public Command(int id, bool enabled, string label, CommandType type, CommandFunction function, int groupId, int? enumId = null, string[] rhsLabels = null) {
            this.Id = id;
            this.Enabled = enabled;
            this.Label = label;
            this.Type = type;
            this.Function = function;
            this.CustomEnumId = enumId;
            this.Group = groupId;

            this._RHSLabels = rhsLabels;
        }

        public Command(Command c) {
            Id = c.Id;
            Enabled = c.Enabled;
            Label = c.Label;
            Type = c.Type;
            Function = c.Function;
            CustomEnumId = c.CustomEnumId;
            Group = c.Group;
            // Copied through the RHSLabels getter, which returns null for non-Enum types, so only
            // Enum commands carry their labels into the copy.
            _RHSLabels = c.RHSLabels;
            Value = c.Value;
        }

        public int Id { get; private set; }
        public bool Enabled { get; private set; }
        public CommandType Type { get; private set; }
        public string Label { get; private set; }
        public CommandFunction Function { get; private set; }
        public int? CustomEnumId { get; private set; }
        public int Group { get; private set; }
        private object _value;

        public object Value {
            get {
                return _value;
            }
            set {
                switch (Type) {
                    case CommandType.Integer:
                        if (!(value is int)) new Exception("Wrong Value assigned to Command: int expected.");
                        break;
                    case CommandType.String:
                        if (!(value is string)) new Exception("Wrong Value assigned to Command: string expected.");
                        break;
                    case CommandType.Enum:
                        if (!(value is int)) new Exception("Wrong Value assigned to Command: index expected.");
                        break;
                    default:
                        break;
                }
                _value = value;
            }
        }

        public object DefaultValue {
            get {
                switch (Type) {
                    case CommandType.Integer:
                        return 0;
                    case CommandType.String:
                        return string.Empty;
                    case CommandType.Enum:
                        return 0;
                    default:
                        return null;
                }
            }
        }

        private string[] _RHSLabels;

        public string[] RHSLabels {
            get {
                switch (Type) {
                    default:
                        return null;
                    case CommandType.Enum:
                        return _RHSLabels;
                }
            }
            private set {
                _RHSLabels = value;
            }
        }

        public string[] BooleanOperators {
            get {
                // Integer commands get every operator of the boolop enum; String and Enum commands
                // get only "=" and "<>".
                var transformBoolToArray = EnumManager.Get("boolop").ToArray();

                switch (Type) {
                    case CommandType.Integer:
                        return transformBoolToArray;
                    case CommandType.String:
                    case CommandType.Enum:
                        return transformBoolToArray.Where(a => a.Equals("=") || a.Equals("<>")).ToArray();
                    default:
                        return null;
                }
            }
        }

        public string[] ArithmeticOperators {
            get {
                var transformBoolToArray = EnumManager.Get("arithop").ToArray();

                switch (Type) {
                    case CommandType.Integer:
                        return transformBoolToArray;
                    case CommandType.String:
                    case CommandType.Enum:
                        // String and Enum commands are offered only "=" from the arithop enum.
                        return transformBoolToArray.Where(a => a.Equals("=")).ToArray();
                    default:
                        return null;
                }
            }
        }

        public string[] EventOperators {
            get {
                var transformBoolToArray = EnumManager.Get("eventop").ToArray();

                switch (Type) {
                    case CommandType.Integer:
                    case CommandType.String:
                    case CommandType.Enum:
                        // Every type gets only "=" from the eventop enum.
                        return transformBoolToArray.Where(a => a.Equals("=")).ToArray();
                    default:
                        return null;
                }
            }
        }

        public string[] RHSValues {
            get {
                switch (Type) {
                    default:
                        return null;
                    case CommandType.Enum:
                        // CustomEnumId.Value throws InvalidOperationException if the command was
                        // built without an enum id.
                        return EnumManager.Get(CustomEnumId.Value).ToArray();
                }
            }
        }
    }

    internal class CommandLoader : IDisposable {
        public CommandLoader() {

        }

        /// <summary>
        /// Shared cache, filled on the first GetCommands call; later calls skip the import.
        /// </summary>
        static List<Command> CommandList = null;

        public static List<Command> GetCommands() {
            if (CommandList == null) {
                // The using block disposes the loader, which closes the reader that ImportCommands
                // opened.
                using (var importer = new CommandLoader()) {
                    CommandList = importer.ImportCommands();
                }
            }
            return CommandList;
        }

        private System.IO.StringReader reader;

        public List<Command> ImportCommands() {
            string line;

            reader = new System.IO.StringReader(EncryptionManager.DecryptTextAssetResource("JQS/Commands"));
            line = null;

            List<Command> _CommandList = new List<Command>();

            // Reading stops at the end of the text or at the first empty line, so any lines after
            // an empty line are ignored.
            while ((line = reader.ReadLine()) != null && !line.Equals(string.Empty)) {
                string[] values = line.Split(',');

                Command command = null;

                // Columns are id, enabled, type letter and label, followed for i and s by function
                // flags and group. For example, "5,true,i,Gold,6,1" is Integer command 5 with
                // Boolean and Arithmetic in group 1. For e, an enum id sits before function and
                // group, shifting both one column to the right.
                switch (values[2].ToCharArray()[0]) {
                    case 'i':
                        command = new Command(int.Parse(values[0]), bool.Parse(values[1]), values[3], Command.CommandType.Integer, (Command.CommandFunction)int.Parse(values[4]), int.Parse(values[5]), null);
                        break;
                    case 's':
                        command = new Command(int.Parse(values[0]), bool.Parse(values[1]), values[3], Command.CommandType.String, (Command.CommandFunction)int.Parse(values[4]), int.Parse(values[5]), null);
                        break;
                    case 'e':
                        command = new Command(int.Parse(values[0]), bool.Parse(values[1]), values[3], Command.CommandType.Enum, (Command.CommandFunction)int.Parse(values[5]), int.Parse(values[6]), int.Parse(values[4]));
                        break;
                    default:
                        // Any other type letter aborts the whole import.
                        throw new Exception("Undefined command type");
                }

                if (command != null) {
                    _CommandList.Add(command);
                }
            }
            return _CommandList;
        }

        public void Dispose() {
            if (reader != null)
                reader.Close();
        }
    }
}
