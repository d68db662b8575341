// The player's commands: wait, send (a tap), key, show and quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false once the player quits.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0])
            {
                case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "send": Send(words[1], words[2], words.Length > 3 ? words[3] : null); break;
                case "key": Input.Press(words[1] == "escape" ? KeyCode.Escape : KeyCode.None); Engine.Step(); break;
                case "show": Console.Write(Show(words.Length > 1 ? words[1] : null)); break;
                case "quit": return false;
                default: Console.WriteLine("commands: wait SECONDS | send PATH METHOD [ARG] | key escape | show [PATH] | quit"); break;
            }
            return true;
        }

        /// <summary>A tap: calls METHOD on the object at PATH, as its button's onClick would.</summary>
        public static void Send(string path, string method, string arg = null)
        {
            GameObject target = GameObject.Find(path);
            if (target == null) { Console.WriteLine("no active object " + path); return; }
            foreach (Component c in target.GetComponents<Component>())
            {
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                object value = arg == null ? null : Convert(arg, m.GetParameters()[0].ParameterType);
                Engine.Call(c, method, value, arg != null);
                return;
            }
            Console.WriteLine("no method " + method + " on " + path);
        }

        static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type == typeof(GameObject)) return GameObject.Find(arg);
            if (typeof(Component).IsAssignableFrom(type)) return GameObject.Find(arg)?.GetComponent(type);
            if (type.IsEnum) return Enum.Parse(type, arg);
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The active objects under PATH (all roots without one), with what a player sees of them.</summary>
        public static string Show(string path = null)
        {
            StringBuilder text = new StringBuilder();
            if (path != null)
            {
                GameObject go = GameObject.Find(path);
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
            text.Append(new string(' ', depth * 2)).Append(t.name);
            if (!t.gameObject.activeSelf) { text.AppendLine(" (hidden)"); return; }
            Vector3 e = t.localEulerAngles;
            if (e != Vector3.zero) text.Append(" rotation ").Append(e);
            foreach (Component c in t.GetComponents<Component>())
                foreach (string member in new[] { "text", "spriteName" })
                {
                    object value = c.GetType().GetProperty(member)?.GetValue(c) ?? c.GetType().GetField(member)?.GetValue(c);
                    if (value is string && (string)value != "") text.Append(" ").Append(member == "text" ? "\"" + value + "\"" : "sprite=" + value);
                }
            text.AppendLine();
            foreach (Transform child in t) Describe(child, depth + 1, text);
        }
    }
}
