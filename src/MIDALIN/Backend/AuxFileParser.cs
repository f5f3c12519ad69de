using System.IO;
using System.Collections.Generic;


/// <summary>
/// It's used to parse auxiliary files named .jax, used mainly for localization of the plain-text.
/// It's called by DefaultQuestBuilder when the locale argument passed is not English.
/// </summary>
namespace MIDALIN.Backend {
    /// <summary>
    /// Reads lines of the form id=text from a .jax file into a dictionary.
    /// </summary>
    internal class AuxFileParser : System.IDisposable {
        /// <summary>
        /// Symbol to look for when parsing the files. 
        /// </summary>
        private const char KEY_VALUE_SEPARATOR = '=';

        /// <summary>
        /// Reader of the file, it's the argument
        /// </summary>
        private StreamReader reader;

        /// <summary>
        /// Init from path, the class will parse it automatically
        /// </summary>
        /// <param name="path">The file path</param>
        public AuxFileParser(string path) {
            reader = new StreamReader(path);
        }

        /// <summary>
        /// Init from stream, the class will parse it automatically
        /// </summary>
        /// <param name="stream">The stream to parse</param>
        public AuxFileParser(MemoryStream stream) {
            reader = new StreamReader(stream);
        }

        void System.IDisposable.Dispose() {
            if(reader.BaseStream != null) {
                reader.Close();
            }
            reader = null;
        }

        /// <summary>
        /// Parsed every "<br/>" with an actual line break
        /// </summary>
        /// <param name="input">Current line</param>
        /// <returns></returns>
        private string ReplaceEscaped(string input) {
            // Turns <br/> into a newline and <eq> into '=', so translated text can hold both
            // without breaking the line-based id=text format.
            return input.Replace("<br/>", System.Environment.NewLine).Replace("<eq>", "=");
        }

        /// <summary>
        /// Parse the file and return a dictionary of translated events
        /// </summary>
        /// <returns>Events dictionary</returns>
        public Dictionary<int, string> Parse() {
            string line;
            var response = new Dictionary<int, string>();
            // Stops at the first empty line or at end of file. A line with no '=' or a non-numeric
            // id throws, and a repeated id throws from Dictionary.Add. Any text after a second '='
            // is dropped.
            while((line = reader.ReadLine()) != string.Empty && line != null) {
                var read = line.Split(KEY_VALUE_SEPARATOR);
                response.Add(int.Parse(read[0]), ReplaceEscaped(read[1]));
            }
            return response;
        }

    }
}
