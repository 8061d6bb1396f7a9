/*
 * Keeps a table that maps names to text commands, each with help text. A command line runs by
 * splitting off the first word as the name and turning the rest into arguments, with double quotes
 * respected. Every parsed line is pushed to the front of a bounded history list, including lines
 * issued internally by help and macros. The constructor registers three built-ins, help, list and
 * macro, and then reserves them so SetCommand cannot replace them; macro defines a new command
 * that re-parses a stored line.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace Filament.Console {
    public class CommandParserUtility {
        /// <summary>
        /// Holds the newest command first and is capped at the history length given to the
        /// constructor.
        /// </summary>
        public readonly LinkedList<string> history;
        private readonly int _historyLength;
        private readonly bool _ignoreCase;
        private Dictionary<string, StringCommand> _commands = new Dictionary<string, StringCommand> ();
        private Dictionary<string, string> _commandHelp = new Dictionary<string, string>();
        /// <summary>
        /// Names that SetCommand refuses; filled after the built-ins are registered through
        /// SetCommandInternal, which does no such check.
        /// </summary>
        private HashSet<string> RESERVED_COMMANDS = new HashSet<string> ();
        /// <summary>
        /// Names of the macros now running, so a macro that reaches itself again stops with an error.
        /// </summary>
        private HashSet<string> _runningMacros = new HashSet<string> ();

        public CommandParserUtility(int historyLength = 10, bool ignoreCase = false) {
            _historyLength = historyLength;
            _ignoreCase = ignoreCase;
            history = new LinkedList<string> ();
            SetCommandInternal ("help", "help [command]: Get help with a command.", Command_Help);
            SetCommandInternal ("list", "list: List all commands.", Command_List);
            SetCommandInternal ("macro", "macro [name] [command] {params...}: Map one command to another.", Command_Alias);
            RESERVED_COMMANDS.Add ("help");
            RESERVED_COMMANDS.Add ("list");
            RESERVED_COMMANDS.Add ("macro");
        }

        private string Command_List(string[] args) {
            StringBuilder sb = new StringBuilder ();
            // Names come out in dictionary order, one per line, with a trailing newline.
            foreach (string commandName in _commands.Keys) {
                sb.Append (commandName).Append ("\n");
            }
            return sb.ToString ();
        }

        private string Command_Help(string[] args) {
            if (args.Length == 0) {
                // With no argument, this shows the help text of help itself.
                return ParseCommand ("help help");
            }
            try {
                // Only the first argument is used; for an unknown name, the exception message is
                // returned as the result instead of being thrown.
                return GetHelp (args [0]);
            } catch (Exception e) {
                return e.Message;
            }
        }

        private string Command_Alias(string[] args) {
            if (args.Length < 2) {
                // A macro needs a name and at least one word of command text.
                return ParseCommand ("help macro");
            }
            // Example: "macro hi list all" joins arguments 1 onward into "list all" and registers
            // hi with the help text "hi => list all". Running hi later parses "list all", whatever
            // arguments hi itself receives.
            StringBuilder joinedCommand = new StringBuilder (args [1]);
            for (int i = 2; i < args.Length; i++) {
                joinedCommand.Append (" ").Append (args [i]);
            }

            string command = joinedCommand.ToString ();
            string helpText = args [0] + " => " + command;
            // Going through SetCommand means a macro can't be named help, list or macro, because
            // that throws back to the caller; any other existing name is replaced. A macro that runs
            // itself again, directly or through other macros, throws instead of recursing forever.
            SetCommand (args [0], helpText, (string[] args2) => {
                if (!_runningMacros.Add (args [0])) {
                    throw new Exception ("The macro " + args [0] + " calls itself!");
                }
                try {
                    return ParseCommand (command);
                } finally {
                    _runningMacros.Remove (args [0]);
                }
            });
            return helpText;
        }

        /// <summary>
        /// Sets the command.
        /// </summary>
        /// <param name="name">The name of the command.</param>
        /// <param name="helpText">What the command does displayed to the user.</param>
        /// <param name="command">The command.</param>
        public void SetCommand(string name, string helpText, StringCommand command) {
            if (RESERVED_COMMANDS.Contains (_ignoreCase ? name.ToLower () : name)) {
                throw new Exception ("The command " + name + " is reserved!");
            }
            SetCommandInternal (name, helpText, command);
        }

        private void SetCommandInternal(string funcName, string helpText, StringCommand command) {
            if (_ignoreCase) {
                funcName = funcName.ToLower ();
            }
            // The indexer assignment overwrites an existing command of the same name instead of
            // throwing.
            _commands[funcName] = command;
            _commandHelp [funcName] = helpText;
        }

        /// <summary>
        /// Removes the command.
        /// </summary>
        /// <param name="name">The name of the command to remove.</param>
        public void RemoveCommand(string name) {
            if (_ignoreCase) {
                name = name.ToLower ();
            }
            _commands.Remove (name);
            _commandHelp.Remove (name);
        }

        /// <summary>
        /// Parses the command.
        /// </summary>
        /// <returns>Result of the command.</returns>
        /// <param name="command">The command to execute.</param>
        public string ParseCommand(string command) {
            // The raw, untrimmed text is stored; once the count exceeds the limit the oldest entry
            // is dropped, so the list never grows past the limit.
            if (_historyLength > 0) {
                history.AddFirst (command);
            }
            if (history.Count > _historyLength) {
                history.RemoveLast ();
            }
            command = command.Trim ();
            int spaceIndex = command.IndexOf (" ");
            string[] args = null;
            if (spaceIndex != -1) {
                // Splits on spaces that are followed by an even number of double quotes up to the
                // end, which means spaces outside quoted text, then removes the quotes. Example:
                // say "hello world" now gives the arguments hello world and now.
                args = Regex.Split(command.Substring(spaceIndex + 1)," (?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(x => x.Replace("\"", string.Empty)).ToArray();
                command = command.Substring (0, spaceIndex);
            } else {
                // A bare command gets an empty array, never null.
                args = new string[0];
            }
            if (_ignoreCase) {
                command = command.ToLower();
            }
            if (_commands.ContainsKey (command)) {
                return _commands [command] (args);
            } else {
                // An unknown name throws; CommandConsole catches this and prints the message.
                throw new KeyNotFoundException (command + " is not a valid command.");
            }
        }
            
        public IEnumerable<string> Commands {
            get {
                return _commands.Keys;
            }
        }

        private string GetHelp(string command) {
            if (_ignoreCase) {
                command = command.ToLower ();
            }
            if (_commandHelp.ContainsKey (command)) {
                return _commandHelp [command];
            } else {
                throw new KeyNotFoundException (command + " is not a valid command.");
            }
        }

        public List<string> FindCommandsStartWith(string str) {
            List<string> lib = new List<string> ();
            foreach (string command in _commands.Keys) {
                // Uses a case-sensitive StartsWith against the stored names, which are lowercased
                // when ignoreCase is on.
                if (command.StartsWith (str)) {
                    lib.Add (command);
                }
            }
            return lib;
        }

        /// <summary>
        /// A command receives its arguments without its own name and returns the text to display.
        /// </summary>
        public delegate string StringCommand(string[] args);
    }
}
