// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: the
// player's console. Everything written to Console.Out/Error still goes there; complete lines are also kept
// so that the command `wait TEXT` can look for TEXT among the lines written since the command began.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PlayerHost
{
    sealed class ConsoleLog : TextWriter
    {
        static readonly object Gate = new object();
        static readonly List<string> Lines = new List<string>();

        readonly TextWriter inner;
        readonly StringBuilder partial = new StringBuilder();

        ConsoleLog(TextWriter inner) { this.inner = inner; }

        public static void Install()
        {
            Console.SetOut(new ConsoleLog(Console.Out));
            Console.SetError(new ConsoleLog(Console.Error));
        }

        /// <summary>Forgets the lines kept so far: `wait` looks only at lines written after this.</summary>
        public static void Mark()
        {
            Console.Out.Flush();
            lock (Gate) Lines.Clear();
        }

        public static bool Seen(string text)
        {
            lock (Gate)
                foreach (string line in Lines)
                    if (line.Contains(text)) return true;
            return false;
        }

        public override Encoding Encoding { get { return inner.Encoding; } }

        public override void Write(char value)
        {
            inner.Write(value);
            lock (Gate) Keep(value);
        }

        public override void Write(string value)
        {
            if (value == null) return;
            inner.Write(value);
            lock (Gate) foreach (char c in value) Keep(c);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            Write(new string(buffer, index, count));
        }

        public override void Flush() { inner.Flush(); }

        void Keep(char c)
        {
            if (c == '\n') { Lines.Add(partial.ToString().TrimEnd('\r')); partial.Clear(); }
            else partial.Append(c);
        }
    }
}
