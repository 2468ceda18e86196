// Stand-in for the game's server (not the game's code): one handler for each ApiName member. Each computes
// its reply from the request and the player's state; a request it cannot serve throws ApiError (STATUS 500
// is the client's plain error dialog; 521 its Facebook data-transfer choice).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static GameServer.MasterData;

namespace GameServer
{
    public sealed partial class Game
    {
        /// <summary>Runs one handler; it returns the player the reply is about (facebookSet may change it).</summary>
        PlayerState Handle(string api, PlayerState p, Dictionary<string, object> req, Dictionary<string, object> b, DateTime now, Dictionary<string, object> r)
        {
            switch (api)
            {
                case "echo": r["num"] = Int(b, "num"); break;
                case "gameInit":
                    r["mv"] = master.Version;
                    r["mst"] = new RawJson(master.Raw);
                    r["rv"] = ResourceVersion;
                    break;
                case "menuEnter": SaveTState(p, b); MenuEnter(p, now, r); break;
                case "questClearGet":
                    int[][] info = p.Stage(Int(b, "questType")) ?? new[] { new int[0], new int[0], new int[0] };
                    r["n"] = info[0]; r["s"] = info[1]; r["c"] = info[2];
                    break;
                case "questStart": QuestStart(p, b, now, r); break;
                case "questContinue":
                    OpenBattle(p, Str(b, "battle_id"));
                    Pay(p, "gem", 0, 1);
                    p.Count("continue");
                    break;
                case "questResult": QuestResult(p, b, now, r); break;
                case "pvpEnter": PvpEnter(p, Strings(b, "fid_list"), now, r); break;
                case "pvpStart": PvpStart(p, now, r); break;
                case "pvpResult": PvpResult(p, Int(b, "is_win") == 1); break;
                case "unitOrganize": UnitOrganize(p, b); SaveTState(p, b); break;
                case "shopInfoGet": ShopInfo(p, now, r, true); break;
                case "shopBuy": ShopBuy(p, b, now, r); SaveTState(p, b); break;
                case "paymentPre":
                    string request = "R" + p.UserId + "-" + (p.PaymentRequests.Count + 1);
                    p.PaymentRequests[request] = Str(b, "product_id");
                    r["request_id"] = request;
                    break;
                case "paymentBuy": PaymentBuy(p, b, Int(req, "platform_type"), now, r); break;
                case "summonLevelUp": SummonLevelUp(p, b); break;
                case "summonRankUp": SummonRankUp(p, b); break;
                case "summonLimitbreak": SummonLimitbreak(p, b); break;
                case "heroPowerUp": HeroPowerUp(p, Int(b, "paramType")); break;
                case "vehiclePowerUp": VehiclePowerUp(p, Int(b, "vehicleId"), Int(b, "paramType")); break;
                case "achievementGet":
                    r["a"] = Achievements(p).Select(a => new Dictionary<string, object> { { "id", a[0] }, { "value", a[1] }, { "state", a[2] } }).ToList();
                    break;
                case "achievementReceive": AchievementReceive(p, Int(b, "i")); break;
                case "presentListGet": r["present"] = p.Presents.Select(PresentJson).ToList(); break;
                case "presentSend": PresentSend(p, Longs(b, "i"), now); break;
                case "presentReceive": PresentReceive(p, Longs(b, "i"), r); break;
                case "friendListGet": FriendList(p, Strings(b, "fid_list"), now, r); break;
                case "friendInvite": p.Count("invite", Math.Max(0, Int(b, "count"))); break;
                case "facebookSet": p = FacebookSet(p, Str(b, "f"), Int(b, "s")); break;
                case "facebookGet": FacebookGet(p, Str(b, "f"), r); break;
                case "facebookFeed": p.Count("feed"); break;
                case "notificationGet": foreach (var x in Badge(p, now)) r[x.Key] = x.Value; break;
                case "tutorial":
                    SaveTState(p, b);
                    var flags = b.ContainsKey("flags") ? b["flags"] as Dictionary<string, object> : null;
                    if (b.ContainsKey("flags") && b["flags"] != null && flags == null) throw new ApiError(500, "the request's flags is not an object");
                    foreach (var f in flags ?? new Dictionary<string, object>())
                        p.Flags[f.Key] = f.Value is long ? f.Value : (long)Int(flags, f.Key);
                    break;
                case "newsInfoGet": r["news"] = News(now); break;
            }
            return p;
        }

        static void SaveTState(PlayerState p, Dictionary<string, object> b)
        {
            int t = Int(b, "t_state");
            if (t > 0) p.TState = t;
        }

        static List<string> Strings(Dictionary<string, object> b, string key)
        {
            object v;
            if (!b.TryGetValue(key, out v) || v == null) return new List<string>();
            var l = v as List<object>;
            if (l == null) throw new ApiError(500, "the request's " + key + " is not a list");
            return l.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)).ToList();
        }

        // ---- menu: the login bonus of the day ----

        void MenuEnter(PlayerState p, DateTime now, Dictionary<string, object> r)
        {
            int shown = 0;
            if (p.LoginDay.Date < now.Date)
            {
                var days = master.Rows("LoginBonusMaster");
                p.LoginBonusDay = days.Count == 0 ? p.LoginBonusDay + 1 : p.LoginBonusDay % days.Count + 1;
                p.LoginNum++;
                p.LoginDay = now;
                p.Count("login");
                var bonus = days.FirstOrDefault(d => I(d, "days") == p.LoginBonusDay);
                if (bonus != null)
                    Give(p, new Present { ItemId = I(bonus, "item_id"), Amount = I(bonus, "amount"), TextId = Text("PRESENT_LOGINBONUS") }, now);
                shown = 1;
            }
            r["l"] = p.LoginBonusDay;
            r["i"] = shown;
            foreach (var x in Badge(p, now)) r[x.Key] = x.Value;
        }

        // ---- quests ----

        void QuestStart(PlayerState p, Dictionary<string, object> b, DateTime now, Dictionary<string, object> r)
        {
            int type = Int(b, "questType"), id = Int(b, "id");
            if (!StageTables.ContainsKey(type)) throw new ApiError(500, "quest type " + type + " has no stages");
            var stages = StageRows(type);
            var stage = stages.FirstOrDefault(s => I(s, "stage_id") == id);
            if (stages.Count > 0 && stage == null) throw new ApiError(500, "there is no stage " + id);
            int[][] info = p.Stage(type);
            if (info != null && stages.Count > 0 && !info.Any(l => l.Contains(id))) throw new ApiError(500, "stage " + id + " is not open yet");
            int cost = stage != null && stage.ContainsKey("stamina") ? I(stage, "stamina") : type == 6 ? 0 : 1;
            if (p.Stamina < cost) throw new ApiError(500, "not enough stamina: " + cost + " needed, " + p.Stamina + " left");
            p.Stamina -= cost;
            SaveTState(p, b);
            p.MoveStage(type, id, 1);
            p.Count("quest");

            var battle = new Battle { Id = "B" + p.UserId + "-" + now.ToString("yyyyMMddHHmmss") + "-" + random.Next(100000, 999999), QuestType = type, StageId = id };
            int gold = ItemOf("gold");
            // The enemy platoon numbers its summoned beasts (UnitClassType 5) 1..N in spawn order; 0 is its portal.
            var beasts = SpawnRows(type, id).Select(row => new { row, unit = master.Rows("UnitMaster").FirstOrDefault(u => S(u, "name") == S(row, "unit_prefab_name")) })
                .Where(x => I(x.unit, "unit_type") == 5).ToList();
            for (int k = 0; k < beasts.Count; k++)
            {
                var row = beasts[k].row;
                var unit = beasts[k].unit;
                int no = k + 1, level = Math.Max(1, I(row, "level"));
                if (B(row, "is_boss") && random.Next(2) == 0)
                    battle.Drops.Add(new Drop { ItemType = 2, MasterId = I(unit, "unit_master_id"), Value = 1, Rarity = Math.Max(1, I(row, "rarity")), Level = level, SpawnNo = no });
                else if (gold != 0 && random.Next(3) == 0)
                    battle.Drops.Add(new Drop { ItemType = 1, MasterId = gold, Value = 10 + 2 * level, SpawnNo = no });
            }
            if (gold != 0) battle.Drops.Add(new Drop { ItemType = 1, MasterId = gold, Value = 50 + 10 * stages.IndexOf(stage) });
            int item = I(stage, "item_drop");
            if (item != 0 && ItemRow(item) != null) battle.Drops.Add(new Drop { ItemType = 1, MasterId = item, Value = 1 });
            for (int k = 0; k < battle.Drops.Count; k++) battle.Drops[k].UniqueId = (ulong)k + 1;
            p.Battle = battle;

            r["battle_id"] = battle.Id;
            r["stageDrop"] = battle.Drops.Where(d => d.SpawnNo == 0).Select(d => DropJson(d, false)).ToList();
            r["enemyDrop"] = battle.Drops.Where(d => d.SpawnNo > 0).Select(d => DropJson(d, true)).ToList();
        }

        static Dictionary<string, object> DropJson(Drop d, bool enemy)
        {
            var j = new Dictionary<string, object> { { "unique_id", d.UniqueId }, { "item_type", d.ItemType }, { "master_id", d.MasterId },
                { "value", d.Value }, { "rarity", d.Rarity }, { "level", d.Level } };
            if (enemy) j["spawn_no"] = d.SpawnNo;
            return j;
        }

        static Battle OpenBattle(PlayerState p, string id)
        {
            if (p.Battle == null || p.Battle.Id != id) throw new ApiError(500, "battle " + id + " is not open");
            return p.Battle;
        }

        void QuestResult(PlayerState p, Dictionary<string, object> b, DateTime now, Dictionary<string, object> r)
        {
            Battle battle = OpenBattle(p, Str(b, "battle_id"));
            var picked = new HashSet<long>(Longs(b, "unique_id_list"));
            int overflow = 0;
            foreach (Drop d in battle.Drops.Where(d => picked.Contains((long)d.UniqueId)))
            {
                bool fits = d.ItemType == 2 ? p.Summons.Count < p.SummonLimit : ItemFits(p, d.MasterId, d.Value);
                if (!fits)
                {
                    // What does not fit waits in the present box; `overflow` tells the client so.
                    Give(p, new Present { ItemType = d.ItemType == 2 ? 1 : 0, ItemId = d.MasterId, Amount = d.Value, Level = d.Level, Rarity = d.Rarity, TextId = Text("PRESENT_GIFT") }, now);
                    overflow++;
                }
                else if (d.ItemType == 2) AddUnit(p, d.MasterId, d.Rarity, d.Level);
                else AddItem(p, d.MasterId, d.Value);
            }
            foreach (string k in new[] { "d_enemys", "d_boss", "g_treasure", "v_skill", "s_unit" }) p.Count(k, Math.Max(0, Int(b, k)));
            if (battle.QuestType == 5) DefenseScore(p, Math.Max(0, Int(b, "atk_damage")), now);
            if (Int(b, "result_state") == 1)
            {
                p.MoveStage(battle.QuestType, battle.StageId, 2);
                p.Count("quest_clear");
                // The clear opens the next stage of the same group.
                var stages = StageRows(battle.QuestType);
                int i = stages.FindIndex(s => I(s, "stage_id") == battle.StageId);
                var next = i < 0 ? null : stages.Skip(i + 1).FirstOrDefault(s => StageGroup(s) == StageGroup(stages[i]));
                int[][] info = p.Stage(battle.QuestType);
                if (info != null && next != null && !info.Any(l => l.Contains(I(next, "stage_id"))))
                    p.MoveStage(battle.QuestType, I(next, "stage_id"), 0);
            }
            p.Battle = null;
            r["overflow"] = overflow;
        }

        /// <summary>
        /// A defensive battle scores the damage the client reports; each game day keeps its best. A threshold of
        /// DefensiveBattleRewardMaster for the day's weekday (week 8: Saturday and Sunday, as the information
        /// dialog lists them) pays its defense_point when the day's best first reaches it: once a game day.
        /// </summary>
        void DefenseScore(PlayerState p, int score, DateTime now)
        {
            DateTime day = PlayerState.GameDay(now);
            int best = p.DefenseScores.GetValueOrDefault(day), week = PlayerState.GameWeek(day);
            p.DefenseScores[day] = Math.Max(best, score);
            p.Money["defense_point"] += master.Rows("DefensiveBattleRewardMaster")
                .Where(x => (I(x, "week") == week || week >= 6 && I(x, "week") == 8) && I(x, "score") > best && I(x, "score") <= score)
                .Sum(x => I(x, "defense_point"));
        }

        // ---- PvP: the champion tournament among the players this server knows ----

        Dictionary<string, object> PvpRow(int league)
        {
            var rows = master.Rows("PvpMaster");
            return rows.FirstOrDefault(x => I(x, "pvp_master_id") == league) ?? rows.FirstOrDefault();
        }

        void Rank()
        {
            foreach (var league in players.Values.GroupBy(x => x.PvpLeague))
            {
                int rank = 1;
                foreach (var x in league.OrderByDescending(x => x.PvpScore).ThenBy(x => x.UserId)) x.PvpRank = rank++;
            }
        }

        static List<object> PvpJson(PlayerState x)
        {
            return new List<object> { x.UserId, x.FacebookId, x.PvpRank, x.PvpScore, x.PvpLeague };
        }

        /// <summary>A PvP season is a week from Monday 0:00.</summary>
        static DateTime SeasonStart(DateTime now) { return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)); }

        /// <summary>
        /// The end of the player's season moves the league: up when the score reached the league's
        /// promotion_score, down when it stayed below its demotion_score; the next season starts at 0.
        /// </summary>
        void SeasonEnd(PlayerState p, DateTime now)
        {
            DateTime season = SeasonStart(now);
            if (p.PvpSeason >= season) return;
            if (p.PvpSeason != default(DateTime))
            {
                var leagues = master.Rows("PvpMaster").Select(x => I(x, "pvp_master_id")).ToList();
                var row = PvpRow(p.PvpLeague);
                if (row != null && p.PvpLeague < leagues.Max() && p.PvpScore >= I(row, "promotion_score")) { p.PvpLeague++; p.PvpLeagueChange = 1; }
                else if (row != null && p.PvpLeague > leagues.Min() && p.PvpScore < I(row, "demotion_score")) { p.PvpLeague--; p.PvpLeagueChange = 2; }
                p.PvpScore = 0;
            }
            p.PvpSeason = season;
        }

        void PvpEnter(PlayerState p, List<string> friends, DateTime now, Dictionary<string, object> r)
        {
            foreach (PlayerState x in players.Values) SeasonEnd(x, now);
            Rank();
            DateTime start = SeasonStart(now), end = start.AddDays(7);
            int top = master.Rows("PvpMaster").Select(x => I(x, "pvp_master_id")).DefaultIfEmpty(p.PvpLeague).Max();
            var league = PvpRow(p.PvpLeague);
            r["l"] = p.PvpLeague;
            r["m"] = end - now <= TimeSpan.FromHours(1) ? 2 : 1;
            r["l_change_state"] = p.PvpLeagueChange;
            p.PvpLeagueChange = 0;
            r["s_time"] = start;
            r["e_time"] = end;
            r["p_score"] = league != null ? I(league, "promotion_score") : 0;
            r["d_score"] = league != null ? I(league, "demotion_score") : 0;
            Func<Func<PlayerState, bool>, List<object>> list = which =>
                players.Values.Where(which).OrderBy(x => x.PvpRank).Take(50).Select(x => (object)PvpJson(x)).ToList();
            r["l_pl"] = list(x => x.PvpLeague == p.PvpLeague);
            r["f_pl"] = list(x => x.FacebookId != "" && friends.Contains(x.FacebookId));
            r["cl_pl"] = list(x => x.PvpLeague == top);
        }

        void PvpStart(PlayerState p, DateTime now, Dictionary<string, object> r)
        {
            SeasonEnd(p, now);
            var row = PvpRow(p.PvpLeague);
            int cost = row != null ? I(row, "stamina") : 1;
            if (p.PvpStamina < cost) throw new ApiError(500, "not enough league stamina: " + cost + " needed, " + p.PvpStamina + " left");
            p.PvpStamina -= cost;
            // The opponent is the player nearest in score; alone, the player meets their own party.
            PlayerState e = players.Values.Where(x => x != p && x.Summons.Count > 0)
                .OrderBy(x => Math.Abs(x.PvpScore - p.PvpScore)).ThenBy(x => random.Next()).FirstOrDefault() ?? p;
            r["e_summon"] = e.PlatoonSummons[1].Select(e.FindSummon).Where(u => u != null).Select(PlayerState.SummonJson).ToList();
            r["e_vehicle"] = PlayerState.VehicleJson(e.FindVehicle(e.PlatoonVehicle[1]) ?? e.Vehicles.FirstOrDefault() ?? new int[4]);
            r["e_teddy"] = PlayerState.TeddyJson(e.Teddy);
            r["e_f_id"] = e.FacebookId;
            p.Battle = new Battle { Id = "P" + p.UserId + "-" + now.Ticks, QuestType = 2, OpponentUuid = e.Uuid };
            p.Count("pvp");
        }

        void PvpResult(PlayerState p, bool win)
        {
            if (p.Battle == null || p.Battle.QuestType != 2) throw new ApiError(500, "no PvP battle is open");
            var row = PvpRow(p.PvpLeague);
            p.PvpScore = Math.Max(0, p.PvpScore + I(row, win ? "win_point" : "lose_point"));
            p.Money["champion_point"] = Math.Max(0, p.Money["champion_point"] + I(row, win ? "win_champions_point" : "lose_champions_point"));
            if (win) p.Count("pvp_win");
            p.Battle = null;
            Rank();
        }

        // ---- units ----

        static void UnitOrganize(PlayerState p, Dictionary<string, object> b)
        {
            int q = Int(b, "questType"), type = Int(b, "unitType");
            List<long> ids = Longs(b, "i");
            if (q < 1 || q > 6) throw new ApiError(500, "quest type " + q + " has no party");
            if (type == 1)
            {
                if (ids.Count > 5) throw new ApiError(500, "a party holds at most 5 summons");
                var set = ids.Where(x => x != 0).ToList();
                if (set.Distinct().Count() != set.Count) throw new ApiError(500, "a summon stands twice in the party");
                foreach (long id in set)
                    if (p.FindSummon((ulong)id) == null) throw new ApiError(500, "there is no summon with serial " + id);
                p.PlatoonSummons[q - 1] = ids.Select(x => (ulong)x).ToList();
            }
            else if (type == 2)
            {
                if (ids.Count != 1 || p.FindVehicle((int)ids[0]) == null) throw new ApiError(500, "the party's vehicle is not the player's");
                p.PlatoonVehicle[q - 1] = (int)ids[0];
            }
            else throw new ApiError(500, "unit type " + type + " cannot be organized");
        }

        Unit Owned(PlayerState p, long serial)
        {
            return p.FindSummon((ulong)serial) ?? throw new ApiError(500, "there is no summon with serial " + serial);
        }

        Dictionary<string, object> Composition(int key)
        {
            return master.Rows("CompositionMaster").FirstOrDefault(x => I(x, "composition_id") == key);
        }

        void SummonLevelUp(PlayerState p, Dictionary<string, object> b)
        {
            Unit u = Owned(p, Long(b, "baseId"));
            var mats = Longs(b, "materialIds").Distinct().Select(m => Owned(p, m)).ToList();
            if (mats.Count == 0 || mats.Contains(u)) throw new ApiError(500, "the level-up needs materials other than the base");
            int cap = Math.Min(LimitBreakMaxLevel, MaxLevel + 10 * u.LimitBreak);
            if (u.Level >= cap) throw new ApiError(500, "the summon is at its highest level");
            // As the client shows it: gold by each material's rarity, levels by the rarity difference.
            int gold = mats.Sum(m => I(Composition(m.Rarity), "levelup_gold")), gain = 0;
            foreach (Unit m in mats.Where(m => m.Rarity <= u.Rarity && m.Rarity >= u.Rarity - 3))
                gain += Composition(m.Rarity - u.Rarity) is Dictionary<string, object> c ? I(c, "levelup_level") : 10;
            Pay(p, "gold", 0, gold);
            u.Level = Math.Min(cap, u.Level + gain);
            p.RemoveSummons(mats.Select(m => m.Serial).ToList());
            p.Count("levelup");
        }

        void SummonRankUp(PlayerState p, Dictionary<string, object> b)
        {
            Unit u = Owned(p, Long(b, "baseId")), m = Owned(p, Long(b, "materialId"));
            if (m == u || u.Level < MaxLevel || u.Rarity >= MaxRarity || m.Rarity != u.Rarity || m.Level < MaxLevel)
                throw new ApiError(500, "a rank-up takes a base and a material of the same rarity at level " + MaxLevel);
            var rarities = master.Rows("UnitRarityMaster").Where(x => I(x, "unit_master_id") == u.MasterId).ToList();
            if (rarities.Count > 0 && !rarities.Any(x => I(x, "rarity") == u.Rarity + 1)) throw new ApiError(500, "the summon has no higher rarity");
            Pay(p, "gold", 0, I(Composition(u.Rarity + 1), "rankup_gold"));
            u.Rarity++;
            u.Level = 1;
            AddToBook(p, u);
            p.RemoveSummons(new[] { m.Serial });
            p.Count("rankup");
        }

        void SummonLimitbreak(PlayerState p, Dictionary<string, object> b)
        {
            Unit u = Owned(p, Long(b, "baseId")), m = Owned(p, Long(b, "materialId"));
            if (m == u || u.Level < MaxLevel || u.Level >= LimitBreakMaxLevel || u.Rarity < MaxRarity || m.MasterId != u.MasterId || m.Rarity != u.Rarity)
                throw new ApiError(500, "a limit break takes a top-rarity summon of level " + MaxLevel + " or more and the same summon as material");
            Pay(p, "gold", 0, I(Composition(u.LimitBreak + 1), "limitbreak_gold"));
            u.LimitBreak++;
            u.Level = Math.Min(LimitBreakMaxLevel, u.Level + 10);
            p.RemoveSummons(new[] { m.Serial });
            p.Count("limitbreak");
        }

        void HeroPowerUp(PlayerState p, int param)
        {
            if (param < 1 || param > 5) throw new ApiError(500, "the hero has no parameter " + param);
            int level = p.Teddy[param];
            if (level >= PowerUpMaxLevel) throw new ApiError(500, "the parameter is at its highest level");
            var row = master.Rows("HeroLevelMagnificationMaster").FirstOrDefault(x => I(x, "unit_master_id") == p.Teddy[0] && I(x, "level") == level);
            Pay(p, "gold", 0, I(row, "cost"));
            p.Teddy[param]++;
            p.Count("hero_powerup");
        }

        void VehiclePowerUp(PlayerState p, int vehicleId, int param)
        {
            int[] v = p.FindVehicle(vehicleId) ?? throw new ApiError(500, "the player has no vehicle " + vehicleId);
            if (param < 1 || param > 3) throw new ApiError(500, "a vehicle has no parameter " + param);
            if (v[param] >= PowerUpMaxLevel) throw new ApiError(500, "the parameter is at its highest level");
            var levels = master.Rows("VehicleLevelMagnificationMaster");
            var row = levels.FirstOrDefault(x => I(x, "unit_master_id") == vehicleId && I(x, "level") == v[param]);
            // The vehicle's material: item 4000 + (id - 1100) as VehiclePowerUpDialog counts it, when that is a
            // vehicle resource; else the vehicle resources (item_effect_type 3) in the order of the vehicles.
            var materials = master.Rows("ItemMaster").Where(x => I(x, "item_effect_type") == 3).Select(x => I(x, "item_master_id")).OrderBy(x => x).ToList();
            int index = levels.Select(x => I(x, "unit_master_id")).Distinct().OrderBy(x => x).ToList().IndexOf(vehicleId);
            int material = materials.Contains(4000 + vehicleId - 1100) ? 4000 + vehicleId - 1100 : index >= 0 && index < materials.Count ? materials[index] : 0;
            Pay(p, "item", material, I(row, "cost"));
            v[param]++;
            p.Count("vehicle_powerup");
        }

        // ---- shop and payment ----

        void ShopInfo(PlayerState p, DateTime now, Dictionary<string, object> r, bool monthly)
        {
            if (p.ShopDay != now.Date)
            {
                // The random shop offers up to six of its items, drawn anew each day, listed in the table's order.
                p.ShopDay = now.Date;
                p.RandomShopBought.Clear();
                p.RandomShopLineup = master.Rows("ShopRandomMaster").Select(x => I(x, "shoprandom_id")).OrderBy(x => random.Next()).Take(6).OrderBy(x => x).ToList();
            }
            r["rnd"] = p.RandomShopLineup.ToDictionary(id => id.ToString(CultureInfo.InvariantCulture), id => (object)(p.RandomShopBought.ContainsKey(id) ? p.RandomShopBought[id] : 0));
            r["etc"] = master.Rows("ShopItemMaster").Where(x => I(x, "shop_id") >= 2 && I(x, "shop_id") <= 6 && IsOpen(x, now))
                .Select(x => I(x, "shopitem_id")).Distinct()
                .ToDictionary(id => id.ToString(CultureInfo.InvariantCulture), id => (object)(p.ShopBought.ContainsKey(id) ? p.ShopBought[id] : 0));
            if (monthly) r["monthly"] = p.Monthly.ToDictionary(m => m.Key.ToString(CultureInfo.InvariantCulture), m => (object)m.Value);
            r["mag"] = p.Mag;
            r["limit"] = p.MagLimit > now ? (object)p.MagLimit : "";
        }

        void ShopBuy(PlayerState p, Dictionary<string, object> b, DateTime now, Dictionary<string, object> r)
        {
            ShopInfo(p, now, new Dictionary<string, object>(), false);
            int shop = Int(b, "shop_id"), id = Int(b, "shopitem_id");
            Dictionary<string, object> row;
            Dictionary<int, int> bought = shop == 1 ? p.RandomShopBought : p.ShopBought;
            int count = bought.ContainsKey(id) ? bought[id] : 0;
            if (shop == 1)
            {
                row = p.RandomShopLineup.Contains(id) ? master.Find("ShopRandomMaster", "shoprandom_id", id) : null;
                if (row == null) throw new ApiError(500, "item " + id + " is not on sale in the random shop today");
                if (count >= 1) throw new ApiError(500, "item " + id + " is sold out");
            }
            else if (shop >= 2 && shop <= 6)
            {
                row = master.Find("ShopItemMaster", "shopitem_id", id);
                if (row == null || I(row, "shop_id") != shop || !IsOpen(row, now)) throw new ApiError(500, "item " + id + " is not on sale in shop " + shop);
                int limit = I(row, "limit") * (p.MagLimit > now && p.Mag > 0 ? p.Mag : 1);
                if (limit > 0 && count >= limit) throw new ApiError(500, "item " + id + " may be bought " + limit + " times");
            }
            else throw new ApiError(500, "shop " + shop + " does not sell for in-game currency");

            int type = I(row, "shopitem_type"), typeId = I(row, "shopitem_type_id"), amount = Math.Max(1, I(row, "amount"));
            var gacha = master.Rows("GachaItemMaster").Where(x => I(x, "gacha_id") == typeId).ToList();
            if (type < 1 || type > 3 || type == 3 && gacha.Count == 0) throw new ApiError(500, "item " + id + " has nothing to give");
            if (type > 1 && p.Summons.Count + amount > p.SummonLimit) throw new ApiError(500, "the unit box is full");
            if (type == 1 && !ItemFits(p, typeId, amount)) throw new ApiError(500, "that many of item " + typeId + " cannot be held");
            // The price is taken in the item's currency; one that names none takes the wallet the client's
            // UserItemData.GetHaveMoney shows for that shop.
            int currency = I(row, "currency");
            string[] byShop = { "", "gold", "item", "friend_point", "champion_point", "defense_point", "gem" };
            Pay(p, currency != 0 ? Wallet(currency) : byShop[shop], currency, I(row, "price"));

            var serials = new List<ulong>();
            for (int i = 0; i < (type == 1 ? 0 : amount); i++)
            {
                int unit = typeId, rarity = I(row, "rarity"), level = I(row, "level");
                if (type == 3)
                {
                    // A draw weighs each of the gacha's rows by its weight column (1 when it has none).
                    int total = gacha.Sum(g => Math.Max(1, I(g, "weight"))), roll = random.Next(total);
                    var drawn = gacha.First(g => (roll -= Math.Max(1, I(g, "weight"))) < 0);
                    unit = I(drawn, "unit_master_id");
                    rarity = I(drawn, "rarity");
                    level = I(drawn, "level");
                }
                serials.Add(AddUnit(p, unit, rarity, level).Serial);
            }
            if (type == 1) AddItem(p, typeId, amount);
            bought[id] = count + 1;
            p.Count("shop");
            if (type == 3) p.Count("gacha", amount);
            ShopInfo(p, now, r, false);
            r["s"] = serials;
        }

        void PaymentBuy(PlayerState p, Dictionary<string, object> b, int platform, DateTime now, Dictionary<string, object> r)
        {
            var data = Json.Parse(Str(b, "data")) as Dictionary<string, object>;
            string product = S(data, "productId", "product_id");
            var row = master.Rows("PaymentMaster").Where(x => S(x, "product_id") == product && product != "")
                .OrderBy(x => I(x, "platform_type") == platform ? 0 : 1).FirstOrDefault();
            if (row == null) throw new ApiError(500, "the purchase names no product on sale");
            // A store order is granted once, however often its receipt is sent.
            if (p.Orders.Add(S(data, "orderId", "purchaseToken") is string o && o != "" ? o : product + now.Ticks))
            {
                int item = I(row, "item_id");
                string name = S(ItemRow(item), "name");
                AddItem(p, item, Math.Max(1, I(row, "amount")));
                if (name == "StartDashGift") p.Monthly[item] = now.AddYears(100);
                else if (item / 1000 == 1) p.Monthly[item] = now.AddDays(30);
                if (name.IndexOf("Boost", StringComparison.OrdinalIgnoreCase) >= 0) { p.Mag = 2; p.MagLimit = now.AddDays(30); }
                p.Count("payment");
            }
            ShopInfo(p, now, r, true);
            r.Remove("rnd");
            r.Remove("etc");
        }

        // ---- achievements, presents, friends ----

        void AchievementReceive(PlayerState p, int id)
        {
            var a = Achievements(p).FirstOrDefault(x => x[0] == id);
            if (a == null || a[2] != 1) throw new ApiError(500, a == null ? "there is no achievement " + id : a[2] == 2 ? "already received" : "not achieved yet");
            var row = master.Find("AchievementMaster", "achievement_id", id);
            string unlock = S(row, "unlock");
            if (unlock != "") p.Unlock[unlock] = 1;
            string[] set = S(row, "itemset").Split(',');
            int item, amount;
            if (set.Length >= 3 && int.TryParse(set[1], out item) && int.TryParse(set[2], out amount)) AddItem(p, item, amount);
            p.AchievementState[id] = 2;
        }

        static Dictionary<string, object> PresentJson(Present g)
        {
            return new Dictionary<string, object>
            {
                { "serial_id", g.Serial }, { "n", g.Amount }, { "text_id", g.TextId }, { "f_id", g.FromFacebookId }, { "etime", g.End },
                { "item_type", g.ItemType }, { "item_id", g.ItemId }, { "l", g.Level }, { "r", g.Rarity }, { "arg_tid", g.ArgTextId }, { "arg_txt", g.ArgText },
            };
        }

        void PresentSend(PlayerState p, List<long> uids, DateTime now)
        {
            int point = ItemOf("friend_point");
            foreach (long uid in uids.Distinct())
            {
                PlayerState to = players.Values.FirstOrDefault(x => x.UserId == uid && x != p);
                DateTime last;
                if (to == null || p.GiftSent.TryGetValue((uint)uid, out last) && last.Date == now.Date) continue;
                if (point != 0) Give(to, new Present { ItemId = point, Amount = 10, FromFacebookId = p.FacebookId, TextId = Text("PRESENT_FRIEND") }, now);
                else to.Money["friend_point"] += 10;
                p.GiftSent[(uint)uid] = now;
                p.Count("present_send");
            }
        }

        void PresentReceive(PlayerState p, List<long> serials, Dictionary<string, object> r)
        {
            int got = 0, left = 0;
            foreach (long s in serials.Distinct())
            {
                Present g = p.Presents.FirstOrDefault(x => x.Serial == s);
                if (g == null) continue;
                if (g.ItemType == 1 ? p.Summons.Count + g.Amount > p.SummonLimit : !ItemFits(p, g.ItemId, g.Amount)) { left++; continue; }
                if (g.ItemType == 1) for (int i = 0; i < g.Amount; i++) AddUnit(p, g.ItemId, g.Rarity, g.Level);
                else AddItem(p, g.ItemId, g.Amount);
                p.Presents.Remove(g);
                got++;
            }
            p.Count("present_receive", got);
            r["g"] = got;
            r["n"] = left;
        }

        void FriendList(PlayerState p, List<string> fids, DateTime now, Dictionary<string, object> r)
        {
            r["friends"] = fids.Select(f =>
            {
                PlayerState x = f == "" ? null : players.Values.FirstOrDefault(y => y.FacebookId == f);
                DateTime last;
                bool sent = x != null && p.GiftSent.TryGetValue(x.UserId, out last) && last.Date == now.Date;
                return (object)new Dictionary<string, object> { { "uid", x != null ? x.UserId : 0u }, { "state", sent ? 1 : 0 }, { "l", x != null ? x.PvpLeague : 0 } };
            }).ToList();
        }

        /// <summary>
        /// Links a Facebook id (s 0). When another player holds it, s 0 is answered with 521 (the client asks
        /// which data to keep), s 1 keeps this device's data, s 2 takes the Facebook account's data here.
        /// </summary>
        PlayerState FacebookSet(PlayerState p, string fb, int s)
        {
            if (fb == "") throw new ApiError(500, "no Facebook id was given");
            PlayerState other = players.Values.FirstOrDefault(x => x != p && x.FacebookId == fb);
            if (other != null && s == 0) throw new ApiError(521, "this Facebook account holds another player's data");
            if (other != null && s == 2)
            {
                players.Remove(other.Uuid);
                other.Uuid = p.Uuid;
                players[p.Uuid] = p = other;
            }
            else if (other != null) { other.FacebookId = ""; other.FacebookLogin = 0; }
            p.FacebookId = fb;
            p.FacebookLogin = 1;
            return p;
        }

        void FacebookGet(PlayerState p, string fb, Dictionary<string, object> r)
        {
            PlayerState f = fb == "" ? null : players.Values.FirstOrDefault(x => x.FacebookId == fb);
            Func<PlayerState, Dictionary<string, object>> data = x =>
            {
                int[][] q = x != null ? x.Stage(1) : null;
                int stage = q == null ? 0 : q[2].Concat(q[1]).Concat(q[0]).DefaultIfEmpty(0).Max();
                return new Dictionary<string, object> { { "s", stage }, { "t", x != null ? x.Created : DateTime.MinValue }, { "l", x != null ? x.LastSeen : DateTime.MinValue } };
            };
            r["p"] = data(p);
            r["f"] = data(f);
            r["f_id"] = f != null ? f.UserId : 0u;
        }

        /// <summary>The news: one item for each gacha on sale.</summary>
        List<object> News(DateTime now)
        {
            return master.Rows("ShopItemMaster").Where(x => I(x, "shopitem_type") == 3 && IsOpen(x, now))
                .Select(x => master.Find("GachaMaster", "gacha_id", I(x, "shopitem_type_id"))).Where(g => g != null).Distinct()
                .Select(g => (object)new Dictionary<string, object>
                {
                    { "master_id", I(g, "gacha_id") }, { "open_time", now.Date }, { "title_text", I(g, "text_id") },
                    { "descript_text", I(g, "text_id") }, { "banner", S(g, "name") },
                }).ToList();
        }
    }
}
