// Stand-in for the game's server (not the game's code): one player's state, kept in memory by uuid, and
// the player block `p` the client copies onto its Player and unit lists.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed class Unit
    {
        public ulong Serial;
        public int MasterId, Rarity, Level, LimitBreak;
    }

    public sealed class Present
    {
        public int Serial, Amount, TextId, ItemType, ItemId, Level, Rarity, ArgTextId;
        public string FromFacebookId = "", ArgText = "";
        public DateTime End;
    }

    public sealed class Drop
    {
        public ulong UniqueId;
        public int ItemType, MasterId, Value, Rarity, Level, SpawnNo;
    }

    public sealed class Battle
    {
        public string Id;
        public int QuestType, StageId;
        public List<Drop> Drops = new List<Drop>();
        public string OpponentUuid;
    }

    public sealed class PlayerState
    {
        public const int StaminaSeconds = 1800, PvpStaminaSeconds = 3600;
        /// <summary>stage_info's keys, by QuestType.</summary>
        public static readonly Dictionary<int, string> StageKeys = new Dictionary<int, string>
        { { 1, "quest" }, { 3, "challenge" }, { 4, "advent" }, { 5, "defensive" } };
        public static readonly string[] Wallets = { "gold", "gem", "friend_point", "defense_point", "champion_point" };
        public static readonly string[] UnlockKeys = { "levelupfusion", "rankupfusion", "limitbreak", "advent", "defensive", "challenge", "pvp" };

        public string Uuid;
        public uint UserId;
        public string Name = "", FacebookId = "";
        public int FacebookLogin, Stamina, StaminaMax, PvpScore, PvpLeague = 1, PvpRank, PvpStamina, PvpStaminaMax;
        public int LoginNum, SummonLimit, LoginBonusDay, TState;
        /// <summary>The currencies, by their `p` names: gold, gem, friend_point, champion_point, defense_point.</summary>
        public Dictionary<string, int> Money = Wallets.ToDictionary(w => w, w => 0);
        public double BgmVolume = 1.0, SeVolume = 1.0;
        public DateTime Created, StaminaTime, PvpStaminaTime, LoginDay = DateTime.MinValue, LastSeen;
        /// <summary>The PvP season the score counts for (its Monday), and the league change its end made (1 up, 2 down) until pvpEnter reports it.</summary>
        public DateTime PvpSeason;
        public int PvpLeagueChange;
        /// <summary>The best defensive battle score of each game day (GameDay).</summary>
        public Dictionary<DateTime, int> DefenseScores = new Dictionary<DateTime, int>();

        public Dictionary<string, int[][]> Stages = new Dictionary<string, int[][]>(); // key -> n, s, c
        public Dictionary<string, int> Unlock = new Dictionary<string, int>();
        public int[] Teddy = new int[6];                  // master_id, hp, attack, defense, critical, recovery levels
        public List<int[]> Vehicles = new List<int[]>();  // master_id, hp, attack, move speed levels
        public List<Unit> Summons = new List<Unit>();
        public Dictionary<string, int> Book = new Dictionary<string, int>(); // "master_id/rarity" -> state
        public int[] PlatoonVehicle = new int[6];
        public List<ulong>[] PlatoonSummons = Enumerable.Range(0, 6).Select(i => new List<ulong>()).ToArray();
        public SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
        public Dictionary<string, object> Flags = new Dictionary<string, object>();

        public List<Present> Presents = new List<Present>();
        public Dictionary<int, int> AchievementState = new Dictionary<int, int>(); // id -> 2 once received
        public Dictionary<string, int> Counters = new Dictionary<string, int>(), DailyCounters = new Dictionary<string, int>();
        public Dictionary<int, int> RandomShopBought = new Dictionary<int, int>(), ShopBought = new Dictionary<int, int>();
        public List<int> RandomShopLineup = new List<int>();
        public DateTime ShopDay;
        public Dictionary<int, DateTime> Monthly = new Dictionary<int, DateTime>();
        public int Mag = 1;
        public DateTime MagLimit;
        public Dictionary<string, string> PaymentRequests = new Dictionary<string, string>();
        public HashSet<string> Orders = new HashSet<string>();
        public Dictionary<uint, DateTime> GiftSent = new Dictionary<uint, DateTime>();
        public Battle Battle;
        public ulong NextSerial = 1;
        public int NextPresent = 1;

        public void Count(string what, int n = 1)
        {
            int v;
            Counters.TryGetValue(what, out v); Counters[what] = v + n;
            DailyCounters.TryGetValue(what, out v); DailyCounters[what] = v + n;
        }

        public int Item(int id) { int v; return Items.TryGetValue(id, out v) ? v : 0; }

        /// <summary>Stamina regained since stamina_time: one point each StaminaSeconds, as StaminaManager shows it.</summary>
        public void Regain(DateTime now)
        {
            Regain(ref Stamina, StaminaMax, ref StaminaTime, StaminaSeconds, now);
            Regain(ref PvpStamina, PvpStaminaMax, ref PvpStaminaTime, PvpStaminaSeconds, now);
        }

        static void Regain(ref int value, int max, ref DateTime since, int seconds, DateTime now)
        {
            if (value >= max) { since = now; return; }
            int n = (int)Math.Max(0, (now - since).TotalSeconds) / seconds;
            value = Math.Min(max, value + n);
            since = value >= max ? now : since.AddSeconds(n * (double)seconds);
        }

        public int[][] Stage(int questType)
        {
            int[][] info;
            string key;
            if (!StageKeys.TryGetValue(questType, out key)) return null;
            if (!Stages.TryGetValue(key, out info)) Stages[key] = info = new[] { new int[0], new int[0], new int[0] };
            return info;
        }

        /// <summary>Moves a stage to list `to` (0 n: open, 1 s: played, 2 c: cleared) from the lists before it.</summary>
        public void MoveStage(int questType, int stageId, int to)
        {
            int[][] info = Stage(questType);
            if (info == null || info[2].Contains(stageId)) return;
            for (int i = 0; i < 3; i++)
                info[i] = i == to ? info[i].Union(new[] { stageId }).OrderBy(x => x).ToArray() : info[i].Where(x => x != stageId).ToArray();
        }

        /// <summary>The client's game day: it changes at 05:00 (TimeKeeper.GetGameTime).</summary>
        public static DateTime GameDay(DateTime t) { return t.AddHours(-5).Date; }

        /// <summary>A day's weekday as TimeKeeper.GetGameWeek numbers it: Monday 1 to Sunday 7.</summary>
        public static int GameWeek(DateTime day) { return ((int)day.DayOfWeek + 6) % 7 + 1; }

        public Unit FindSummon(ulong serial) { return Summons.FirstOrDefault(u => u.Serial == serial); }

        public void RemoveSummons(ICollection<ulong> serials)
        {
            Summons.RemoveAll(u => serials.Contains(u.Serial));
            foreach (List<ulong> p in PlatoonSummons) p.RemoveAll(serials.Contains);
        }

        public int[] FindVehicle(int masterId) { return Vehicles.FirstOrDefault(v => v[0] == masterId); }

        /// <summary>The player block `p` (ApiComponent copies it onto Player and the unit lists).</summary>
        public Dictionary<string, object> Block()
        {
            DateTime today = GameDay(LastSeen); // the request's day: Call sets LastSeen before it answers
            var stageInfo = new Dictionary<string, object>();
            foreach (var s in Stages)
                stageInfo[s.Key] = new Dictionary<string, object> { { "n", s.Value[0] }, { "s", s.Value[1] }, { "c", s.Value[2] } };
            var p = new Dictionary<string, object>
            {
                { "user_id", UserId }, { "facebook_id", FacebookId }, { "facebook_login", FacebookLogin }, { "name", Name },
                { "stamina", Stamina }, { "stamina_max", StaminaMax }, { "stamina_time", StaminaTime },
                { "bgm_volume", BgmVolume }, { "se_volume", SeVolume },
                { "defense_score", DefenseScores.GetValueOrDefault(today) },
                // The last seven days' scores by GameWeek (index 0 unused); -1 for a day without one.
                { "week_defense_score", Enumerable.Range(0, 8).Select(w => DefenseScores.Where(s => s.Key > today.AddDays(-7) && s.Key <= today
                    && GameWeek(s.Key) == w).Select(s => s.Value).DefaultIfEmpty(-1).Max()).ToList() },
                { "pvp_score", PvpScore }, { "pvp_league", PvpLeague }, { "pvp_rank", PvpRank },
                { "pvp_stamina", PvpStamina }, { "pvp_stamina_max", PvpStaminaMax },
                { "login_day", LoginDay }, { "login_num", LoginNum }, { "summon_limit", SummonLimit }, { "login_bonus_day", LoginBonusDay },
                { "stage_info", stageInfo },
                { "unlock_flags", UnlockKeys.ToDictionary(k => k, k => (object)(Unlock.ContainsKey(k) ? Unlock[k] : 0)) },
                { "teddy", TeddyJson(Teddy) },
                { "summon", Summons.Select(SummonJson).ToList() },
                { "vehicle", Vehicles.Select(VehicleJson).ToList() },
                { "book", Book.Select(b => new Dictionary<string, object> { { "master_id", int.Parse(b.Key.Split('/')[0]) },
                    { "rarity", int.Parse(b.Key.Split('/')[1]) }, { "state", b.Value } }).ToList() },
                { "platoon", Enumerable.Range(0, 6).Select(i => new Dictionary<string, object> { { "questType", i + 1 },
                    { "vehicleMasterID", PlatoonVehicle[i] }, { "summonSerialID", PlatoonSummons[i].ToList() } }).ToList() },
            };
            foreach (var m in Money) p[m.Key] = m.Value;
            return p;
        }

        public static Dictionary<string, object> SummonJson(Unit u)
        {
            return new Dictionary<string, object> { { "master_id", u.MasterId }, { "serial_id", u.Serial },
                { "rarity", u.Rarity }, { "level", u.Level }, { "limitbreak_count", u.LimitBreak } };
        }

        public static Dictionary<string, object> TeddyJson(int[] t)
        {
            return new Dictionary<string, object> { { "master_id", t[0] }, { "hpLevel", t[1] }, { "attackLevel", t[2] },
                { "defenseLevel", t[3] }, { "criticalLevel", t[4] }, { "hpRecoveryLevel", t[5] } };
        }

        public static Dictionary<string, object> VehicleJson(int[] v)
        {
            return new Dictionary<string, object> { { "master_id", v[0] }, { "hpLevel", v[1] }, { "attackLevel", v[2] }, { "moveSpeedLevel", v[3] } };
        }
    }
}
