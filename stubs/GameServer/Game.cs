// Stand-in for the game's server (not the game's code): the players kept by uuid (State.cs), the rules read
// from the master data, and the blocks every reply carries. The API handlers are in Handlers.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static GameServer.MasterData;

namespace GameServer
{
    public sealed partial class Game
    {
        /// <summary>The ApiName members (src/NetworkHelper/ApiName.cs); each identifier is its URL path.</summary>
        public static readonly string[] ApiNames =
        {
            "echo", "gameInit", "facebookSet", "facebookGet", "facebookFeed", "friendInvite", "friendListGet", "menuEnter",
            "questClearGet", "questStart", "questContinue", "questResult", "pvpEnter", "pvpStart", "pvpResult", "unitOrganize",
            "shopInfoGet", "shopBuy", "paymentPre", "paymentBuy", "summonLevelUp", "summonRankUp", "summonLimitbreak",
            "heroPowerUp", "vehiclePowerUp", "achievementGet", "achievementReceive", "presentListGet", "presentSend",
            "presentReceive", "notificationGet", "tutorial", "newsInfoGet",
        };
        /// <summary>Stage tables by QuestType; each has a spawn table named with "Info" before "Master".</summary>
        static readonly Dictionary<int, string> StageTables = new Dictionary<int, string>
        {
            { 1, "QuestStageMaster" }, { 3, "ChallengeTowerStageMaster" }, { 4, "AdventStageMaster" },
            { 5, "DefensiveBattleStageMaster" }, { 6, "TutorialStageMaster" },
        };
        static readonly string[] TutorialFlagKeys = { "SummonLevelUp", "SummonRankUp", "SummonLimitBreak" };
        // A new player's gems buy a summon ticket of each kind in the gem shop, and one more.
        const int StartStamina = 5, StartPvpStamina = 5, StartGold = 1000, StartGem = 150, StartSummonLimit = 50;
        const int MaxLevel = 100, LimitBreakMaxLevel = 150, MaxRarity = 6, PowerUpMaxLevel = 60, PresentDays = 30;

        readonly MasterData master;
        readonly Dictionary<string, PlayerState> players;
        readonly Random random = new Random();

        /// <summary>The asset-bundle manifest: one offered bundle a line, "name hash".</summary>
        public readonly IList<string> Manifest;
        /// <summary>The resource version `rv`: derived from the manifest, so it moves when the bundles do.</summary>
        public readonly int ResourceVersion;
        /// <summary>The t_state a new player starts with (0: the tutorial runs from its first step).</summary>
        public int NewPlayerTutorialState;
        /// <summary>The server's clock (replaceable, e.g. to let a test pass a day).</summary>
        public Func<DateTime> Clock = () => DateTime.Now;
        /// <summary>What the server keeps between its starts: `players` are its Players.</summary>
        public readonly State State;

        public Game(MasterData master, IList<string> manifest, State state)
        {
            this.master = master;
            State = state;
            players = state.Players;
            Manifest = manifest;
            ResourceVersion = (int)(MasterData.Hash(string.Join("\n", manifest)) % 999999) + 1;
        }

        public DateTime Now()
        {
            DateTime t = Clock();
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }

        public bool IsApi(string name) { return Array.IndexOf(ApiNames, name) >= 0; }

        /// <summary>A player's state, or null when that uuid has not called yet.</summary>
        public PlayerState Player(string uuid)
        {
            PlayerState p;
            // Tests read players while the server's threads answer requests (under the same lock).
            lock (this)
            {
                return players.TryGetValue(uuid ?? "", out p) ? p : null;
            }
        }

        /// <summary>Runs one API call and returns its `result`, with the blocks every reply carries.</summary>
        public Dictionary<string, object> Call(string api, string uuid, Dictionary<string, object> request, Dictionary<string, object> body, DateTime now)
        {
            PlayerState p = Player(uuid) ?? Create(uuid, now);
            p.Regain(now);
            if (p.LastSeen.Date != now.Date) NewDay(p);
            p.LastSeen = now;
            p.Presents.RemoveAll(g => g.End < now);
            var r = new Dictionary<string, object>();
            p = Handle(api, p, request, body, now, r);
            // The player block, but not with tutorial's reply: that call saves only t_state and flags (sent below),
            // and the views it returns to keep the units they hold (facebookGet's own `p` is its inheritance data).
            if (!r.ContainsKey("p") && api != "tutorial") r["p"] = p.Block();
            r["items"] = p.Items.ToDictionary(i => i.Key.ToString(CultureInfo.InvariantCulture), i => (object)i.Value);
            r["t_state"] = p.TState;
            r["badge"] = Badge(p, now);
            r["flags"] = new Dictionary<string, object>(p.Flags);
            return r;
        }

        PlayerState Create(string uuid, DateTime now)
        {
            var p = new PlayerState
            {
                Uuid = uuid ?? "", UserId = State.NextUserId++, Created = now, StaminaTime = now, PvpStaminaTime = now,
                Stamina = StartStamina, StaminaMax = StartStamina, PvpStamina = StartPvpStamina, PvpStaminaMax = StartPvpStamina,
                SummonLimit = StartSummonLimit, TState = NewPlayerTutorialState, LastSeen = now,
            };
            p.Name = "Player" + p.UserId;
            p.Money["gold"] = StartGold;
            p.Money["gem"] = StartGem;
            foreach (string k in TutorialFlagKeys) p.Flags[k] = 0L;
            // A feature opens when an achievement names it in `unlock`; one that no achievement opens is open.
            var unlockedLater = new HashSet<string>(master.Rows("AchievementMaster").Select(a => S(a, "unlock")));
            foreach (string k in PlayerState.UnlockKeys) p.Unlock[k] = unlockedLater.Contains(k) ? 0 : 1;
            // Each group of stages (an advent or defensive event; all of a quest kind otherwise) opens its first.
            foreach (var q in PlayerState.StageKeys)
            {
                p.Stage(q.Key);
                foreach (var first in StageRows(q.Key).GroupBy(StageGroup).Select(g => g.First()))
                    p.MoveStage(q.Key, I(first, "stage_id"), 0);
            }
            // The starting party is the tutorial's: hero, vehicle, then the summons.
            var party = master.Rows("TutorialPlatoonMaster");
            if (party.Count > 0) p.Teddy = Levels(party[0], "hp_level", "attack_level", "defense_level", "critical_level", "recovery_level");
            var vehicles = master.Rows("VehicleLevelMagnificationMaster").Select(v => I(v, "unit_master_id")).Distinct().ToList();
            if (party.Count > 1) vehicles.Insert(0, I(party[1], "unit_master_id"));
            foreach (int v in vehicles.Distinct().Where(v => v != 0))
            {
                var row = party.Count > 1 && I(party[1], "unit_master_id") == v ? party[1] : null;
                int[] l = Levels(row, "hp_level", "attack_level", "move_speed_level");
                l[0] = v;
                p.Vehicles.Add(l);
            }
            foreach (var row in party.Skip(2))
                AddUnit(p, I(row, "unit_master_id"), I(row, "rarity"), I(row, "level"));
            for (int i = 0; i < 6; i++)
            {
                p.PlatoonVehicle[i] = p.Vehicles.Count > 0 ? p.Vehicles[0][0] : 0;
                p.PlatoonSummons[i].AddRange(p.Summons.Take(5).Select(u => u.Serial));
            }
            // A new player finds the start-dash pack (the item named StartDashGift) in the present box.
            var dash = master.Rows("ItemMaster").FirstOrDefault(i => S(i, "name") == "StartDashGift");
            if (dash != null) Give(p, new Present { ItemId = I(dash, "item_master_id"), Amount = 1, TextId = Text("PRESENT_GIFT") }, now);
            players[p.Uuid] = p;
            return p;
        }

        /// <summary>[master_id, level columns...]; a missing level is 1.</summary>
        static int[] Levels(Dictionary<string, object> row, params string[] cols)
        {
            var l = new int[cols.Length + 1];
            l[0] = I(row, "unit_master_id");
            for (int i = 0; i < cols.Length; i++) l[i + 1] = Math.Max(1, I(row, cols[i]));
            return l;
        }

        void NewDay(PlayerState p)
        {
            p.DailyCounters.Clear();
            foreach (var a in master.Rows("AchievementMaster").Where(a => I(a, "term") == 0))
                p.AchievementState.Remove(I(a, "achievement_id"));
        }

        // ---- master lookups ----

        List<Dictionary<string, object>> StageRows(int questType)
        {
            string t;
            return master.Rows(StageTables.TryGetValue(questType, out t) ? t : "");
        }

        static int StageGroup(Dictionary<string, object> stage) { return I(stage, "advent_id", "defensive_id"); }

        List<Dictionary<string, object>> SpawnRows(int questType, int stageId)
        {
            string t;
            if (!StageTables.TryGetValue(questType, out t)) return new List<Dictionary<string, object>>();
            return master.Rows(t.Replace("Master", "InfoMaster")).Where(r => I(r, "stage_id") == stageId).ToList();
        }

        /// <summary>A TextMaster id by its name (0 when there is none).</summary>
        int Text(string name) { return master.Rows("TextMaster").Where(t => S(t, "name") == name).Select(t => I(t, "text_master_id")).FirstOrDefault(); }

        Dictionary<string, object> ItemRow(int id) { return master.Find("ItemMaster", "item_master_id", id); }

        /// <summary>What an item id holds: one of the player's currencies (UniqueItemType 2-6), else a counted item.</summary>
        string Wallet(int itemId)
        {
            var row = ItemRow(itemId);
            switch (I(row, "unique_item_type"))
            {
                case 2: return "gem";
                case 3: return "gold";
                case 4: return "friend_point";
                case 5: return "defense_point";
                case 6: return "champion_point";
            }
            return "item";
        }

        int ItemOf(string wallet)
        {
            foreach (var row in master.Rows("ItemMaster"))
                if (Wallet(I(row, "item_master_id")) == wallet) return I(row, "item_master_id");
            return 0;
        }

        static int Balance(PlayerState p, string wallet, int itemId)
        {
            return wallet == "item" ? p.Item(itemId) : p.Money[wallet];
        }

        static void Change(PlayerState p, string wallet, int itemId, int amount)
        {
            if (wallet == "item") p.Items[itemId] = p.Item(itemId) + amount;
            else p.Money[wallet] += amount;
        }

        /// <summary>Takes a price, or refuses the request (a plain error dialog) when the player has too little.</summary>
        static void Pay(PlayerState p, string wallet, int itemId, int price)
        {
            if (price <= 0) return;
            if (Balance(p, wallet, itemId) < price)
                throw new ApiError(500, "not enough " + (wallet == "item" ? "of item " + itemId : wallet.Replace('_', ' ')) + ": " + price + " needed");
            Change(p, wallet, itemId, -price);
        }

        void AddItem(PlayerState p, int itemId, int amount) { Change(p, Wallet(itemId), itemId, amount); }

        /// <summary>Whether an item fits under its hard_limit (0: no limit).</summary>
        bool ItemFits(PlayerState p, int itemId, int amount)
        {
            int limit = I(ItemRow(itemId), "hard_limit");
            string w = Wallet(itemId);
            return limit <= 0 || Balance(p, w, itemId) + amount <= limit;
        }

        int DefaultRarity(int unitId)
        {
            var r = master.Rows("UnitRarityMaster").Where(x => I(x, "unit_master_id") == unitId).Select(x => I(x, "rarity")).ToList();
            return r.Count > 0 ? r.Min() : 1;
        }

        Unit AddUnit(PlayerState p, int unitId, int rarity, int level)
        {
            var u = new Unit { Serial = p.NextSerial++, MasterId = unitId, Rarity = rarity > 0 ? rarity : DefaultRarity(unitId), Level = Math.Max(1, level) };
            p.Summons.Add(u);
            AddToBook(p, u);
            return u;
        }

        static void AddToBook(PlayerState p, Unit u)
        {
            string key = u.MasterId + "/" + u.Rarity;
            if (!p.Book.ContainsKey(key)) p.Book[key] = 2; // 2: new
        }

        void Give(PlayerState p, Present gift, DateTime now)
        {
            gift.Serial = p.NextPresent++;
            if (gift.End == default(DateTime)) gift.End = now.AddDays(PresentDays);
            p.Presents.Add(gift);
        }

        Dictionary<string, object> Badge(PlayerState p, DateTime now)
        {
            return new Dictionary<string, object>
            {
                { "g", p.Presents.Count(g => g.End >= now) },
                { "m", Achievements(p).Count(a => a[2] == 1) },
            };
        }

        /// <summary>
        /// Each achievement as [id, value, state]: value counts what its `counter` column names (daily ones,
        /// term 0, count today only); state 0 under achieved_value, 1 reached, 2 received.
        /// </summary>
        List<int[]> Achievements(PlayerState p)
        {
            var list = new List<int[]>();
            foreach (var a in master.Rows("AchievementMaster"))
            {
                int id = I(a, "achievement_id"), v;
                var counters = I(a, "term") == 0 ? p.DailyCounters : p.Counters;
                counters.TryGetValue(S(a, "counter"), out v);
                int state = p.AchievementState.ContainsKey(id) ? 2 : v >= I(a, "achieved_value") ? 1 : 0;
                list.Add(new[] { id, v, state });
            }
            return list;
        }

        // ---- request values ----

        static long Long(Dictionary<string, object> body, string key)
        {
            object v;
            if (!body.TryGetValue(key, out v) || v == null) return 0;
            if (v is long) return (long)v;
            if (v is double) return (long)(double)v;
            long n;
            if (v is string && long.TryParse((string)v, out n)) return n;
            throw new ApiError(500, "the request's " + key + " is not a number");
        }

        static int Int(Dictionary<string, object> body, string key) { return (int)Long(body, key); }

        static string Str(Dictionary<string, object> body, string key)
        {
            object v;
            return body.TryGetValue(key, out v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : "";
        }

        static List<long> Longs(Dictionary<string, object> body, string key)
        {
            object v;
            if (!body.TryGetValue(key, out v) || v == null) return new List<long>();
            var l = v as List<object>;
            if (l == null || l.Any(x => !(x is long))) throw new ApiError(500, "the request's " + key + " is not a list of numbers");
            return l.Cast<long>().ToList();
        }
    }
}
