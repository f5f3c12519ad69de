/*
 * Runs one typed console line: the first space-separated word picks the action. "get" and "set"
 * read or write a value in Ref.RefList through a command found by its label. "start", "restart"
 * and "daycount" go to the GameManager on the same GameObject. Replies are put above earlier
 * output, so the newest line is on top.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MIDALIN.Backend
{
    public class GameConsole : MonoBehaviour
    {
        public InputField input;
        public InputField output;

        public void SendCommand()
        {
            // An empty line returns here, before the field is cleared and refocused at the end.
            if (input.text == String.Empty)
                return;

            if (input.text.Split(' ')[0].Equals("get")) {
                // The label match ignores case. With no second word the label is compared with an
                // empty string, so "get" alone is reported unknown.
                var command = CommandLoader.GetCommands().FirstOrDefault(
                    c => c.Label.ToLower() == (input.text.Split(' ').ElementAtOrDefault(1) ?? string.Empty).ToLower());

                if (command != null)
                {
                    // For "get speed" and a command labelled "Speed", this prints "Speed = "
                    // followed by the stored value, in the label's own casing.
                    output.text = command.Label + " = " +
                        Ref.RefList[command.Id].Value + Environment.NewLine + output.text;
                }
                else
                {
                    output.text = "Command '" + input.text + "' unknown"
                        + Environment.NewLine + output.text;
                }
            }
            else if (input.text.Split(' ')[0].Equals("set"))
            {
                var command = CommandLoader.GetCommands().FirstOrDefault(
                    c => c.Label.ToLower() == (input.text.Split(' ').ElementAtOrDefault(1) ?? string.Empty).ToLower());
                
                // The value must be given, and be a number for an integer or enum command.
                if (command != null && input.text.Split(' ').Length > 2 &&
                    (Int32.TryParse(input.text.Split(' ')[2], out int number) || command.Type == Command.CommandType.String))
                {
                    // An integer or enum command only gets here when the third word parsed, so
                    // number holds that value.
                    if (command.Type == Command.CommandType.Integer || command.Type == Command.CommandType.Enum)
                    {
                        Ref.RefList[command.Id].Value = number;
                    }
                    else if (command.Type == Command.CommandType.String)
                    {
                        // Only the third word is stored, so "set name a b" gives a string command
                        // "a".
                        Ref.RefList[command.Id].Value = input.text.Split(' ')[2];
                    }

                    // The GameManager redraws after the change, and the accepted line is echoed.
                    var mngr = GetComponent<GameManager>();
                    mngr.Display();
                    output.text = input.text + Environment.NewLine + output.text;
                }
                else
                {
                    output.text = "Command '" + input.text + "' unknown"
                        + Environment.NewLine + output.text;
                }
            }
            else if (input.text.Split(' ')[0].Equals("start") && Int32.TryParse(input.text.Split(' ').ElementAtOrDefault(1), out int questIndex))
            {
                // "start" whose second word is not a whole number falls through the later checks
                // and is reported unknown.
                var mngr = GetComponent<GameManager>();
                mngr.StartQuest(questIndex);
            }
            else if (input.text.Split(' ')[0].Equals("restart"))
            {
                var mngr = GetComponent<GameManager>();
                mngr.RestartQuest();
            }
            else if (input.text.Split(' ')[0].Equals("daycount"))
            {
                var mngr = GetComponent<GameManager>();
                // The day count is added below the existing output, not above it.
                output.text = output.text + "Day " + mngr.ElapseDays + Environment.NewLine;
            }
            else
            {
                output.text = "Command '" + input.text + "' unknown"
                    + Environment.NewLine + output.text;
            }

            // Clearing and reactivating the field lets the next command be typed straight away.
            input.text = string.Empty;
            input.Select();
            input.ActivateInputField();
        }
    }
}
