// The player's commands: wait, send (a tap), key, show and quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false once the player quits.</summary>
        public static bool Run(string line)
        {
            // Words are split on runs of spaces with empty entries dropped, so extra spacing is
            // harmless, but no single argument can contain a space.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped yet still return true, so a
            // command script can carry its own comments.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0])
            {
                // Seconds are parsed with the invariant culture, so "0.5" reads the same on any
                // system locale.
                case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "send": Send(words[1], words[2], words.Skip(3).ToArray()); break;
                // Any key name other than "escape" presses KeyCode.None; one Engine.Step follows
                // so the press lands in a frame.
                case "key": Input.Press(words[1] == "escape" ? KeyCode.Escape : KeyCode.None); Engine.Step(); break;
                case "show": Console.Write(Show(words.Length > 1 ? words[1] : null)); break;
                case "quit": return false;
                // An unknown command only prints the usage and keeps the loop going.
                default: Console.WriteLine("commands: wait SECONDS | send PATH METHOD [ARG ...] | key escape | show [PATH] | quit"); break;
            }
            return true;
        }

        /// <summary>A tap: calls METHOD on the object at PATH, as its button's onClick would; one argument a
        /// parameter, optional ones left to their defaults.</summary>
        public static void Send(string path, string method, params string[] args)
        {
            GameObject target = Find(path);
            if (target == null) { Console.WriteLine("no active object " + path); return; }
            // Components are tried in the order GetComponents returns them, and only the first
            // with a fitting method is called.
            foreach (Component c in target.GetComponents<Component>())
            {
                // A method fits when its required parameters number no more than the arguments and
                // its total parameters no fewer, so "send X OnClickAgree" matches a parameterless
                // method; non-public methods count too.
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
                if (m == null) continue;
                ParameterInfo[] parameters = m.GetParameters();
                // Every slot starts at the parameter's default, so optional parameters past the
                // given arguments keep their declared values.
                object[] values = parameters.Select(p => p.DefaultValue).ToArray();
                for (int i = 0; i < args.Length; i++)
                {
                    // A failed conversion becomes null, and null is refused for every type but
                    // string; a GameObject path that finds nothing is rejected this way.
                    try { values[i] = Convert(args[i], parameters[i].ParameterType); }
                    catch (Exception) { values[i] = null; }
                    if (values[i] == null && parameters[i].ParameterType != typeof(string))
                    {
                        Console.WriteLine("argument " + args[i] + " does not fit " + parameters[i].ParameterType.Name + " " + parameters[i].Name + " of " + method);
                        return;
                    }
                }
                // Exceptions thrown inside the called method are unwrapped and logged, so the
                // command loop keeps running.
                try { m.Invoke(c, values); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
            Console.WriteLine("no method " + method + " with " + args.Length + " arguments on " + path);
        }

        /// <summary>The active object at PATH; a segment NAME[i] is the i-th active child of that name, counted from 0.</summary>
        public static GameObject Find(string path)
        {
            // A bare name goes to GameObject.Find, which returns an active object of that name
            // wherever it sits.
            if (!path.Contains("/") && !path.Contains("[")) return GameObject.Find(path);
            Transform found = null;
            // Leading and trailing slashes are dropped; each segment goes one level down, starting
            // from the scene roots.
            foreach (string part in path.Trim('/').Split('/'))
            {
                // "Rank_0[2]" gives name "Rank_0" and index 2; a segment with no trailing [n]
                // means index 0.
                Match segment = Regex.Match(part, @"^(.+)\[(\d+)\]$");
                string name = segment.Success ? segment.Groups[1].Value : part;
                // Only active objects with the exact name count, so an index skips hidden
                // siblings; an index past the last match gives null.
                found = (found == null ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null) : found.Cast<Transform>())
                    .Where(t => t && t.name == name && t.gameObject.activeInHierarchy).ElementAtOrDefault(segment.Success ? int.Parse(segment.Groups[2].Value) : 0);
                if (found == null) return null;
            }
            return found.gameObject;
        }

        static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type == typeof(GameObject)) return Find(arg);
            if (typeof(Component).IsAssignableFrom(type)) return Find(arg)?.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
            // Enum names are parsed case-sensitively, and an unknown name throws, which Send
            // catches and reports.
            if (type.IsEnum) return Enum.Parse(type, arg);
            // Other types go through ChangeType with the invariant culture, so "1.5" becomes a
            // float and "true" a bool.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The active objects under PATH (all roots without one), with what a player sees of them.</summary>
        public static string Show(string path = null)
        {
            StringBuilder text = new StringBuilder();
            if (path != null)
            {
                GameObject go = Find(path);
                if (go == null) text.AppendLine("no active object " + path);
                else Describe(go.transform, 0, text);
            }
            else
                foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
                    Describe(go.transform, 0, text);
            return text.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder text)
        {
            // Each level of depth indents by two spaces.
            text.Append(new string(' ', depth * 2)).Append(t.name);
            // Unlike Find, Show lists inactive objects, marked hidden, but does not descend into
            // them.
            if (!t.gameObject.activeSelf) { text.AppendLine(" (hidden)"); return; }
            Vector3 e = t.localEulerAngles;
            if (e != Vector3.zero) text.Append(" rotation ").Append(e);
            foreach (Component c in t.GetComponents<Component>())
                foreach (string member in new[] { "text", "spriteName" })
                {
                    // A public property named text or spriteName is tried first, then a field, on
                    // every component.
                    object value = c.GetType().GetProperty(member)?.GetValue(c) ?? c.GetType().GetField(member)?.GetValue(c);
                    // Empty strings are left out; text is quoted and a sprite name shown as
                    // sprite=NAME.
                    if (value is string && (string)value != "") text.Append(" ").Append(member == "text" ? "\"" + value + "\"" : "sprite=" + value);
                }
            text.AppendLine();
            foreach (Transform child in t) Describe(child, depth + 1, text);
        }
    }
}
