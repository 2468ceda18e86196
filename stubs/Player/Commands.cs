// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: the
// person's hands on the phone. Commands, one a line, run frames, press buttons, call what a button wired in
// a prefab would call, send the app to the background and back, and print what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerHost
{
    static class Commands
    {
        const int DefaultWaitFrames = 3600;

        /// <summary>Runs the commands until `quit`, the end of input or Application.Quit(); then sends OnApplicationQuit.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                ConsoleLog.Mark();
                List<string> words = Split(line);
                string verb = words[0];
                words.RemoveAt(0);
                try
                {
                    if (verb == "quit") break;
                    Do(verb, words, line);
                }
                catch (Exception e) { Console.WriteLine(verb + ": " + Reflect.Describe(e)); }
                if (PlayerLoop.QuitRequested) break;
            }
            PlayerLoop.SendApplicationQuit();
        }

        static void Do(string verb, List<string> args, string line)
        {
            switch (verb)
            {
                case "frames": Frames(args.Count > 0 ? int.Parse(args[0]) : 1); break;
                case "wait": Wait(args); break;
                case "press": Press(string.Join(" ", args)); PlayerLoop.RunFrame(); break;
                case "call": Call(args); PlayerLoop.RunFrame(); break;
                case "click": Click(args); break;
                case "pause": PlayerLoop.SendApplicationPause(true); PlayerLoop.RunFrame(); break;
                case "resume": PlayerLoop.SendApplicationPause(false); PlayerLoop.RunFrame(); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++) PlayerLoop.RunFrame();
        }

        /// <summary>`wait TEXT [MAXFRAMES]`: frames until a console line written since the command contains TEXT.</summary>
        static void Wait(List<string> args)
        {
            int limit = DefaultWaitFrames, parsed;
            if (args.Count > 1 && int.TryParse(args[args.Count - 1], out parsed)) { limit = parsed; args.RemoveAt(args.Count - 1); }
            string text = string.Join(" ", args);
            for (int frames = 0; !ConsoleLog.Seen(text); frames++)
            {
                if (PlayerLoop.QuitRequested) return;
                if (frames >= limit) { Console.WriteLine("wait: '" + text + "' not seen in " + limit + " frames"); return; }
                PlayerLoop.RunFrame();
            }
        }

        /// <summary>
        /// `click X Y [BUTTON]`: a mouse click at the screen point (X, Y) in pixels from the bottom left
        /// (BUTTON 0 left, 1 right, 2 middle): pressed in one frame, released in the next.
        /// </summary>
        static void Click(List<string> args)
        {
            var at = new Vector3(float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture),
                                 float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture), 0f);
            int button = args.Count > 2 ? int.Parse(args[2]) : 0;
            Input.FeedMouse(button, true, false, at);
            PlayerLoop.RunFrame();
            Input.FeedMouse(button, false, true, at);
            PlayerLoop.RunFrame();
            Input.FeedMouse(-1, false, false, at);
        }

        /// <summary>`press NAME[#N]`: the first (Nth) active, interactable button whose object is named NAME.</summary>
        static void Press(string name)
        {
            int nth = Nth(ref name);
            Button button = ActiveObjects().Where(go => go.name == name)
                .SelectMany(go => go.GetComponents<Component>()).OfType<Button>()
                .Where(b => b.enabled && b.interactable).Skip(nth - 1).FirstOrDefault();
            if (button == null) Console.WriteLine("press: no active button " + name);
            else button.onClick.Invoke();
        }

        /// <summary>`call TYPE[#N].METHOD [ARG...]` on the first (Nth) active, enabled component named TYPE, as a button wired in a prefab would.</summary>
        static void Call(List<string> args)
        {
            int dot = args.Count == 0 ? -1 : args[0].LastIndexOf('.');
            if (dot <= 0) { Console.WriteLine("call: give TYPE.METHOD [ARG...]"); return; }
            string typeName = args[0].Substring(0, dot), methodName = args[0].Substring(dot + 1);
            string[] values = args.Skip(1).ToArray();
            int nth = Nth(ref typeName);

            Component target = ActiveObjects().SelectMany(go => go.GetComponents<Component>())
                .Where(c => c != null && c.GetType().Name == typeName && (!(c is Behaviour) || ((Behaviour)c).enabled)).Skip(nth - 1).FirstOrDefault();
            if (target == null) { Console.WriteLine("call: no active component " + typeName); return; }
            Type type = target.GetType();

            MethodInfo[] named = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && !m.IsGenericMethodDefinition).ToArray();
            if (named.Length == 0) { Console.WriteLine("call: " + type.Name + " has no public method " + methodName); return; }

            // Overloads whose parameter count fits (trailing optional parameters keep their defaults), exact count first.
            string problem = "no overload of " + typeName + "." + methodName + " takes " + values.Length + " arguments";
            foreach (MethodInfo method in named.OrderBy(m => m.GetParameters().Length != values.Length))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (values.Length > ps.Length || ps.Skip(values.Length).Any(p => !p.IsOptional)) continue;
                object[] call = new object[ps.Length];
                int at = 0;
                try
                {
                    for (; at < ps.Length; at++) call[at] = at < values.Length ? Reflect.Convert(values[at], ps[at].ParameterType) : Type.Missing;
                }
                catch (Exception) { problem = "cannot give '" + values[at] + "' as the " + ps[at].ParameterType.Name + " " + ps[at].Name; continue; }

                object result;
                try { result = Reflect.Invoke(method, method.IsStatic ? null : target, call); }
                catch (Exception e) { Console.WriteLine("call: " + typeName + "." + methodName + " threw " + Reflect.Describe(e)); return; }

                if (typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                {
                    var host = target as MonoBehaviour;
                    if (host == null) Console.WriteLine("call: no active component " + typeName + " to run the coroutine on");
                    else if (result != null) host.StartCoroutine((IEnumerator)result);
                }
                else if (method.ReturnType != typeof(void)) Console.WriteLine("= " + (result == null ? "null" : result.ToString()));
                return;
            }
            Console.WriteLine("call: " + problem);
        }

        /// <summary>NAME#N: the Nth of them on the screen (1 the first), as a person taps one panel of a list; NAME alone is the first.</summary>
        static int Nth(ref string name)
        {
            int hash = name.IndexOf('#'), nth;
            if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out nth)) return 1;
            name = name.Substring(0, hash);
            return nth;
        }

        /// <summary>The active objects as a tree: name, component types, and the text of each active Text.</summary>
        static void Show()
        {
            foreach (GameObject root in PlayerLoop.SceneRoots.ToList())
                if (root != null && root.activeSelf) Show(root, 0);
        }

        static void Show(GameObject go, int depth)
        {
            var line = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
            Component[] components = go.GetComponents<Component>().Where(c => c != null && !(c is Transform)).ToArray();
            if (components.Length > 0) line.Append(" [").Append(string.Join(", ", components.Select(c => c.GetType().Name))).Append(']');
            foreach (Text text in components.OfType<Text>())
                if (text.enabled) line.Append(" \"").Append((text.text ?? "").Replace("\r", "").Replace("\n", "\\n")).Append('"');
            Console.WriteLine(line.ToString());
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
        }

        static IEnumerable<GameObject> ActiveObjects()
        {
            var found = new List<GameObject>();
            var stack = new Stack<Transform>(PlayerLoop.SceneRoots.Where(r => r != null).Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t == null || !t.gameObject.activeInHierarchy) continue;
                found.Add(t.gameObject);
                var children = new List<Transform>();
                foreach (Transform child in t) children.Add(child);
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i]);
            }
            return found;
        }

        /// <summary>Splits a line at blanks; "double quotes" keep blanks inside one word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(word.ToString()); word.Clear(); any = false; }
                else { word.Append(c); any = true; }
            }
            if (any) words.Add(word.ToString());
            return words;
        }
    }
}
