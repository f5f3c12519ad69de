/*
 * Turns each line the player types into one action on the running scene world and returns what
 * that action prints. Execute splits the line into words and dispatches on the first word. The
 * commands click, set, key, mouse, axis and call change the scene, so Execute then advances one
 * World.Frame before the next line is read. Lookup and parse failures are thrown to the caller,
 * and Program.Main prints their message. Exceptions raised inside the game's own handlers go to
 * World.LogException instead, and the command still completes. Show also runs on its own to list
 * the screen's texts after each scene load.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngineStandIn;

namespace Host
{
    /// <summary>
    /// What a player does, one command a line, each followed by a frame: click, set, key, mouse,
    /// axis, call, wait, show and quit.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Only the "quit" command sets this, and Program.Main's read loop stops as soon as it is
        /// true.
        /// </summary>
        public bool Quit { get; private set; }

        /// Runs one command line and then a frame; returns what it prints.
        public string Execute(string line)
        {
            string[] words = Words(line);
            // An empty or all-whitespace line gives no words, so it prints nothing and runs no
            // frame.
            if (words.Length == 0) return string.Empty;
            string output = string.Empty;
            // A command missing a word it needs fails when words[n] is indexed, and that exception
            // reaches the caller like any other failure.
            switch (words[0])
            {
                case "click": Click(Find(words[1])); break;
                case "set": Set(Find(words[1]), string.Join(" ", words.Skip(2))); break;
                case "key": World.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
                // An optional fourth word is passed on as an integer, and without it null is sent.
                // For example, "mouse 10 20" passes null and "mouse 10 20 0" passes 0.
                case "mouse": World.SetMouse(Float(words[1]), Float(words[2]), words.Length > 3 ? int.Parse(words[3]) : (int?)null); break;
                // The axis name is every word between the command and the last word, and the last
                // word is the value. So "axis Mouse X 0.5" sets "Mouse X" to 0.5, and a name with
                // spaces needs no quotes here.
                case "axis": World.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Float(words[words.Length - 1])); break;
                case "call": output = Call(Find(words[1]), words[2], words.Skip(3).ToArray()); break;
                // Wait, show, quit and an unknown word return before World.Frame, so they add no
                // extra frame of their own.
                case "wait": World.Wait(Float(words[1])); return string.Empty;
                case "show": return Show(words.Length > 1 ? words[1] : null);
                case "quit": Quit = true; return string.Empty;
                default: return "Unknown command: " + words[0] + Environment.NewLine;
            }
            // Only the scene-changing commands reach this point, so their effect is processed
            // before the next line is executed.
            World.Frame();
            return output;
        }

        /// The words of a line; a word in double quotes may hold spaces, as object names do.
        static string[] Words(string line)
        {
            // A quoted word fills group 1 and loses its quotes; anything else is a run of
            // non-spaces in group 2. So: click "Canvas/Menu/New Game" gives two words, and ""
            // gives one empty word. A quote that is never closed is not matched as a quote, so it
            // stays inside a plain word.
            return System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
        }

        /// <summary>
        /// Uses the invariant culture so that "0.5" parses the same way under any system locale.
        /// </summary>
        static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static GameObject Find(string path)
        {
            GameObject go = World.Find(path);
            // Turns a missing object into a message that names the path, instead of a null failing
            // later inside a command.
            if (go == null) throw new ArgumentException("No object at " + path);
            return go;
        }

        /// A click reaches the object unless it is inactive or a raycaster above it is switched off.
        static void Click(GameObject go)
        {
            // Clicking an object that is not active in its hierarchy does nothing and prints
            // nothing.
            if (!go.activeInHierarchy) return;
            // Walks from the object up through each parent to the root. One disabled
            // GraphicRaycaster anywhere on that chain blocks the click, such as the one Scene puts
            // on the Canvas root, which covers every control below it.
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<GraphicRaycaster>().Any(r => !r.enabled)) return;
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
            {
                // Each handler gets its own new event data. If one handler throws, the exception
                // is logged and the remaining handlers still run.
                try { h.OnPointerClick(new PointerEventData()); }
                catch (Exception e) { World.LogException(e, "click " + go.name); }
            }
        }

        static void Set(GameObject go, string value)
        {
            // The first match wins in this order, so an object holding both an InputField and a
            // Toggle is typed into. A Toggle takes "true" or "false" in any letter case, a Slider
            // or Scrollbar takes an invariant-culture number, and a Dropdown takes an option
            // index.
            if (go.GetComponents<InputField>().FirstOrDefault() is InputField input) input.Type(value);
            else if (go.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle) toggle.isOn = bool.Parse(value);
            else if (go.GetComponents<Slider>().FirstOrDefault() is Slider slider) slider.value = Float(value);
            else if (go.GetComponents<Scrollbar>().FirstOrDefault() is Scrollbar bar) bar.value = Float(value);
            else if (go.GetComponents<Dropdown>().FirstOrDefault() is Dropdown dropdown) dropdown.value = int.Parse(value);
            else throw new ArgumentException(go.name + " holds no control to set");
        }

        /// What a scene's button listener or a flowchart block calls: Component.Method with its arguments.
        static string Call(GameObject go, string target, string[] args)
        {
            // The target must be "Type.Method". The type is compared with the component's short
            // type name, without its namespace. A target with no dot fails when parts[1] is
            // indexed.
            string[] parts = target.Split('.');
            Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == parts[0]);
            if (c == null) throw new ArgumentException(go.name + " holds no " + parts[0]);
            // Overloads are matched only by name and argument count. OrderBy keeps the original
            // order within each group but puts overloads without enum parameters first. So with
            // SetLevel(int) and SetLevel(Mode), "call X C.SetLevel 2" converts 2 to an int.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == parts[1] && x.GetParameters().Length == args.Length)
                .OrderBy(x => x.GetParameters().Any(p => p.ParameterType.IsEnum) ? 1 : 0).FirstOrDefault();
            if (m == null) throw new ArgumentException(parts[0] + " has no " + parts[1] + " taking " + args.Length + " arguments");
            // A word that cannot be converted throws here, before the method is invoked, and the
            // exception reaches the caller.
            object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            object result;
            // Only exceptions from inside the called method are caught here; the inner exception
            // is logged and nothing is printed.
            try { result = m.Invoke(c, values); }
            catch (TargetInvocationException e) { World.LogException(e.InnerException, target); return string.Empty; }
            // A returned IEnumerator is started as a coroutine on that component, but only when
            // the component is a MonoBehaviour.
            if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            // Prints the result's ToString plus a newline, but only when the method is not void
            // and returns a value that is neither null nor a routine.
            return result == null || m.ReturnType == typeof(void) || result is System.Collections.IEnumerator ? string.Empty : result + Environment.NewLine;
        }

        static object Convert(string s, Type t)
        {
            // The word "null" gives null for any reference-type parameter, including string,
            // because this check comes before the string case.
            if (s == "null" && !t.IsValueType) return null;
            // An enum word may be either a member name or a number.
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(string)) return s;
            // Any other type goes through ChangeType with the invariant culture, for example "1.5"
            // to float or "true" to bool.
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        /// The active texts under the path (the whole screen without one), a line each.
        public static string Show(string path)
        {
            var sb = new StringBuilder();
            // An unknown path is filtered out rather than thrown, so "show" with a wrong path
            // prints nothing, unlike the commands that go through Find.
            var roots = path == null ? World.Roots : new[] { World.Find(path) }.Where(g => g != null);
            // Each enabled, non-empty Text prints as "path: text" on one line. A line break inside
            // the text becomes " / ", so "a", NewLine, "b" prints as "a / b".
            foreach (GameObject root in roots)
                foreach (Text t in root.GetComponentsInChildren<Text>())
                    if (t.enabled && t.text.Length > 0)
                        sb.Append(World.PathOf(t.gameObject)).Append(": ").Append(t.text.Replace(Environment.NewLine, " / ")).Append(Environment.NewLine);
            return sb.ToString();
        }
    }
}
