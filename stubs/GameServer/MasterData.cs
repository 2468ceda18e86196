// Stand-in for the game's server (not the game's code): the master data it serves as `mst` and reads its
// rules from. The file maps each table name to {KEY_NAME: [columns], VALUE_NAME: [[row]...]}; columns are
// looked up by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace GameServer
{
    public sealed class MasterData
    {
        /// <summary>The file's text, sent unchanged as gameInit's `mst`.</summary>
        public readonly string Raw;
        /// <summary>The master version `mv`: derived from the file's content, so it moves when the data does.</summary>
        public readonly int Version;
        readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
        static readonly List<Dictionary<string, object>> None = new List<Dictionary<string, object>>();

        public MasterData(string raw)
        {
            Raw = string.IsNullOrWhiteSpace(raw) ? "{}" : raw;
            var root = Json.Parse(Raw) as Dictionary<string, object>;
            if (root == null) { Raw = "{}"; root = new Dictionary<string, object>(); }
            Version = (int)(Hash(Raw) % 999999) + 1;
            foreach (var t in root)
            {
                var table = t.Value as Dictionary<string, object>;
                if (table == null) continue;
                // The two keys are told apart by shape: the column list holds strings, the rows hold lists.
                List<object> cols = null, rows = null;
                foreach (object v in table.Values)
                {
                    var l = v as List<object>;
                    if (l == null) continue;
                    if (l.Count > 0 && l.All(x => x is string)) cols = l;
                    else if (l.All(x => x is List<object>)) rows = l;
                }
                if (cols == null) continue;
                var list = new List<Dictionary<string, object>>();
                foreach (List<object> r in rows ?? new List<object>())
                {
                    var row = new Dictionary<string, object>();
                    for (int i = 0; i < cols.Count && i < r.Count; i++) row[(string)cols[i]] = r[i];
                    list.Add(row);
                }
                tables[t.Key] = list;
            }
        }

        /// <summary>FNV-1a over the text: a stable number for a content version.</summary>
        public static uint Hash(string s)
        {
            uint h = 2166136261;
            foreach (char c in s) h = (h ^ c) * 16777619;
            return h;
        }

        public static MasterData Load(string path)
        {
            if (path != null && File.Exists(path)) return new MasterData(File.ReadAllText(path));
            Console.Error.WriteLine("GameServer: no master data at " + path + "; gameInit sends an empty mst");
            return new MasterData(null);
        }

        /// <summary>A table's rows (none when the file does not hold it).</summary>
        public List<Dictionary<string, object>> Rows(string name)
        {
            List<Dictionary<string, object>> t;
            return tables.TryGetValue(name, out t) ? t : None;
        }

        public Dictionary<string, object> Find(string table, string column, long value)
        {
            return Rows(table).FirstOrDefault(r => I(r, column) == value);
        }

        // ---- typed cells; a missing or empty cell reads as 0 / "" ----

        public static int I(Dictionary<string, object> row, params string[] cols)
        {
            object v = Cell(row, cols);
            if (v is long) return (int)(long)v;
            if (v is double) return (int)(double)v;
            if (v is bool) return (bool)v ? 1 : 0;
            double d;
            if (v is string && double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
            return 0;
        }

        public static string S(Dictionary<string, object> row, params string[] cols)
        {
            object v = Cell(row, cols);
            return v == null ? "" : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static bool B(Dictionary<string, object> row, string col) { return Cell(row, col) is bool b ? b : I(row, col) != 0; }

        /// <summary>The first of these cells that the row holds (null when none).</summary>
        public static object Cell(Dictionary<string, object> row, params string[] cols)
        {
            return row == null ? null : cols.Select(c => row.GetValueOrDefault(c)).FirstOrDefault(v => v != null);
        }

        /// <summary>Whether a dated row is open now: "open"/"close" may be empty (no bound) or dates.</summary>
        public static bool IsOpen(Dictionary<string, object> row, DateTime now)
        {
            DateTime d;
            string open = S(row, "open"), close = S(row, "close");
            if (open != "" && DateTime.TryParse(open, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && now < d) return false;
            if (close != "" && DateTime.TryParse(close, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && now > d) return false;
            return true;
        }
    }
}
