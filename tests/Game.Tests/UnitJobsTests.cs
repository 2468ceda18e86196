using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs from the start on the units and the hero: the unit lists and a unit's details, the level-up,
    /// evolution and limit-break mixes, and the hero's and the vehicles' power-ups, each driven through the
    /// menu's dialogs with the in-process server stand-in holding the account made for the test.
    /// </summary>
    [Collection("PlayerLoop")]
    public class UnitJobsTests
    {
        /// <summary>
        /// A t_state past every step of TutorialEventMaster: the tutorial is over and has nothing left to send
        /// (its last step's own t_state would start that step again, racing the title's gameInit).
        /// </summary>
        const int TutorialDone = 1000000;

        static SceneBase Scene { get { return TheStart.Scene; } }

        static MasterDataManager Master { get { return PlayerData.Instance.GetMasterDataManager(); } }

        static T Dialog<T>() where T : DialogBase
        {
            return DialogBase.GetInstance<T>();
        }

        static string TextOf(Component root, string path)
        {
            return root.transform.Find(path).GetComponent<Text>().text;
        }

        static bool Shown(Component root, string path)
        {
            return root.transform.Find(path).gameObject.activeInHierarchy;
        }

        static string Name(int unitMasterId)
        {
            return Master.GetMasterTextTable().GetText(Master.GetMasterUnitTable().Find(unitMasterId).text_id);
        }

        static GameServer.PlayerState ServerPlayer()
        {
            return TheStart.Server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID());
        }

        static void AddSummon(GameServer.PlayerState p, int masterId, int rarity, int level)
        {
            var unit = new GameServer.Unit { Serial = p.NextSerial++, MasterId = masterId, Rarity = rarity, Level = level };
            p.Summons.Add(unit);
            p.Book[masterId + "/" + rarity] = 2;
        }

        /// <summary>
        /// A new phone from the start to the menu with its news closed. The server holds the account as the
        /// test makes it (past the tutorial, today's login bonus taken, the mixes' explanations seen) from the
        /// phone's first call on: the title's gameInit, which comes later, brings it to the phone.
        /// </summary>
        static MenuScene BootToMenu(Action<GameServer.PlayerState> account)
        {
            if (TheStart.Server == null)
            {
                TheStart.Server = GameServer.Server.Start();
            }
            int tutorialState = TheStart.Server.Game.NewPlayerTutorialState;
            TheStart.Server.Game.NewPlayerTutorialState = TutorialDone;
            try
            {
                PlayerData.Destroy();
                TheStart.Boot(Path.Combine(Path.GetTempPath(), "unitjobs-tests-" + Guid.NewGuid().ToString("N")));
                GameServer.PlayerState player = null;
                Assert.True(TheStart.RunUntil(() =>
                {
                    UserAccountData phone = PlayerData.Instance.GetUserAccount();
                    player = phone == null || string.IsNullOrEmpty(phone.GetUUID()) ? null : TheStart.Server.Game.Player(phone.GetUUID());
                    return player != null;
                }));
                lock (TheStart.Server.Game)
                {
                    player.LoginDay = TheStart.Server.Game.Now();
                    foreach (string seen in new[] { "SummonLevelUp", "SummonRankUp", "SummonLimitBreak" })
                    {
                        player.Flags[seen] = (long)TutorialFlagValue.ON;
                    }
                    account(player);
                }
                Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            }
            finally
            {
                TheStart.Server.Game.NewPlayerTutorialState = tutorialState;
            }
            ((TitleScene)Scene).GoToMenu();
            // The news the menu opens from the title is read, then closed.
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy
                && Dialog<NewsDialog>() != null && Dialog<NewsDialog>().GetComponentsInChildren<NewsNode>().Length > 0));
            Dialog<NewsDialog>().OnClickBack();
            // The menu's menuEnter, sent when the news closes, has its reply (its player block) in before a dialog opens.
            Assert.True(TheStart.RunUntil(() => Dialog<NewsDialog>() == null && ApiConnector.Instance.GetRequestCount() == 0));
            return (MenuScene)Scene;
        }

        static UnitTopDialog OpenUnitTop(MenuScene menu)
        {
            menu.OnUnitClick();
            return Opened<UnitTopDialog>();
        }

        static T Opened<T>() where T : DialogBase
        {
            Assert.True(TheStart.RunUntil(() => Dialog<T>() != null && Dialog<T>().IsReady()));
            return Dialog<T>();
        }

        /// <summary>The list's entries in their order (the icons show them in this order).</summary>
        static UnitContainer[] Listed(Component dialog)
        {
            ListViewDataCollection data = dialog.transform.Find("listView").GetComponent<UnitListView>().GetDataCollection();
            return Enumerable.Range(0, data.Count).Select(i => ((UnitIconData)data[i]).Data).ToArray();
        }

        /// <summary>The icon showing this unit in the dialog's list.</summary>
        static UnitIcon IconOf(Component dialog, UnitContainer unit)
        {
            return dialog.transform.Find("listView").GetComponent<UnitListView>().ItemList.Cast<UnitIcon>()
                .First(icon => !icon.IsEmpty() && ((UnitIconData)icon.Data).Data == unit);
        }

        static void Tap(UnitIcon icon)
        {
            icon.transform.Find("LevelUpMixIcon/Button").GetComponent<Button>().onClick.Invoke();
            PlayerLoop.RunFrame();
        }

        static UnitContainer Owned(int masterId, int rarity)
        {
            return PlayerData.Instance.GetUserUnitManager().GetSummonList().First(u => u.ID == masterId && u.UnitStatus.Rarity == rarity);
        }

        static UnitParametersRecord Record(UnitContainer unit, int rarity, int level)
        {
            return UnitParametersManager.Instance.GetUnitParametersFromName(unit.UnitBaseRecord._UnitPrefabName).getParametersRecord(rarity, level);
        }

        /// <summary>OK on the check: the request, the mix effect, then the result dialog.</summary>
        static UnitMixResultDialog ConfirmMix()
        {
            Opened<LevelUpCheckDialog>().OnClickDone();
            Assert.True(TheStart.RunUntil(() => Dialog<UnitMixEffectDialog>() != null));
            return Opened<UnitMixResultDialog>();
        }

        // ---- the unit lists and a unit's details ----

        [Fact]
        public void TheUnitListsShowTheSummonsInTheCodesOrderAndTheDetailsComeFromTheMasterTables()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                AddSummon(p, 104, 4, 30);
                AddSummon(p, 101, 3, 10);
            });
            UnitTopDialog top = OpenUnitTop(menu);

            // The unit list: rarity, then level, both highest first, then the name; the first is shown.
            top.OnUnitListClick();
            UnitListDialog list = Opened<UnitListDialog>();
            Assert.Equal(new[] { "104/4/30", "101/3/10", "101/2/5", "102/2/5", "103/2/5" },
                Listed(list).Select(u => u.ID + "/" + u.UnitStatus.Rarity + "/" + u.UnitStatus.Level));
            Assert.Equal(Name(104), TextOf(list, "detail/unitName"));
            UnitContainer goblin = Owned(101, 3);
            Tap(IconOf(list, goblin));
            Assert.Equal("10", TextOf(list, "detail/level"));
            Assert.Equal(Record(goblin, 3, 10)._MaxHP.ToString(), TextOf(list, "detail/hp"));
            list.OnClickClose();
            Assert.True(TheStart.RunUntil(() => list == null));

            // The book by race: the Asmodians' page lists the goblin's two rarities by name, then rarity.
            top.OnSummonListClick();
            SummonListDialog book = Opened<SummonListDialog>();
            book.OnClickTab((int)SummonListDialog.ViewRaceType.Asmodians);
            Assert.Equal(new[] { 2, 3 }, Listed(book).Select(u => u.UnitStatus.Rarity));
            Tap(IconOf(book, Listed(book)[1]));
            SummonDetailsDialog details = Opened<SummonDetailsDialog>();
            Assert.Equal(Name(101), TextOf(details, "m_NameText"));
            details.OnClickDone();
            book.OnClickClose();
            Assert.True(TheStart.RunUntil(() => details == null && book == null));

            // A long press on an icon of the level-up list opens that unit's details.
            top.OnLevelupClick();
            LevelUpMixDialog mix = Opened<LevelUpMixDialog>();
            UnitContainer dragon = Owned(104, 4);
            IconOf(mix, dragon).GetComponentInChildren<LongPressButton>().OnPointerDown(null);
            Assert.True(TheStart.RunUntil(() => Dialog<SummonDetailsDialog>() != null));
            details = Opened<SummonDetailsDialog>();
            UnitParametersRecord record = Record(dragon, 4, 30);
            Assert.Equal(Name(104), TextOf(details, "m_NameText"));
            Assert.Equal("30", TextOf(details, "levelText"));
            Assert.Equal(record._MaxHP.ToString(), TextOf(details, "hpText"));
            Assert.Equal(record._Attack.ToString(), TextOf(details, "attackText"));
            Assert.Equal(Master.GetMasterTextTable().GetText(Master.GetMasterDefenseTable().Find(record._Defense).display_name), TextOf(details, "defenseText"));
            Assert.Equal(Master.GetMasterTextTable().GetText(Master.GetMasterActiveSkillTable().Find(record._ActiveSkillID1).display_name), TextOf(details, "activeNameText"));
            Assert.Equal(Master.GetMasterTextTable().GetText(Master.GetMasterPassiveSkillTable().Find(record._PassiveSkillID).display_name), TextOf(details, "passiveNameText"));
        }

        // ---- the three mixes ----

        [Fact]
        public void ALevelUpSpendsTheMaterialsGoldConsumesThemAndShowsTheNewLevel()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                p.Money["gold"] = 1000;
                AddSummon(p, 104, 4, 30);
            });
            OpenUnitTop(menu).OnLevelupClick();
            LevelUpMixDialog mix = Opened<LevelUpMixDialog>();

            // The first tap picks the base, the next ones its materials (two rarities lower: +3 levels each).
            UnitContainer dragon = Owned(104, 4);
            Tap(IconOf(mix, dragon));
            Tap(IconOf(mix, Owned(101, 2)));
            Tap(IconOf(mix, Owned(102, 2)));
            MasterCompositionRecord material = Master.GetMasterCompositionTable().Find(2);
            int gain = Master.GetMasterCompositionTable().Find(2 - 4).levelup_level;
            Assert.Equal(2 * material.levelup_gold + " Gold", TextOf(mix, "cost"));
            Assert.Equal((30 + 2 * gain).ToString(), TextOf(mix, "baseInfoView/NextValues0"));
            Assert.True(mix.transform.Find("levelUpButton").GetComponent<Button>().enabled);

            mix.OnLevelupClick();
            UnitMixResultDialog result = ConfirmMix();
            int level = 30 + 2 * gain;
            Assert.Equal(level.ToString(), TextOf(result, "m_LevelText"));
            Assert.Equal(Record(dragon, 4, level)._MaxHP.ToString(), TextOf(result, "m_HPText"));
            GameServer.PlayerState server = ServerPlayer();
            Assert.Equal(1000 - 2 * material.levelup_gold, server.Money["gold"]);
            Assert.Equal(new[] { "103/5", "104/" + level }, server.Summons.Select(u => u.MasterId + "/" + u.Level).OrderBy(s => s));

            // Back on the mix, the levelled base stays picked with no materials.
            result.OnClickDone();
            Assert.True(TheStart.RunUntil(() => result == null && TextOf(mix, "cost") == "0 Gold"));
            Assert.Equal((1000 - 2 * material.levelup_gold).ToString(), TextOf(mix, "haveGold"));
            Assert.Equal(level.ToString(), TextOf(mix, "baseInfoView/CurrentValues0"));
        }

        [Fact]
        public void AnEvolutionSpendsTheRankUpGoldAndRaisesTheRarityAtLevelOne()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                p.Money["gold"] = 5000;
                AddSummon(p, 104, 3, 100);
                AddSummon(p, 104, 3, 100);
            });
            OpenUnitTop(menu).OnRankupClick();
            EvolutionMixDialog mix = Opened<EvolutionMixDialog>();

            UnitContainer[] listed = Listed(mix);
            Assert.Equal(2, listed.Length);
            Tap(IconOf(mix, listed[0]));
            Tap(IconOf(mix, listed[1]));
            int gold = Master.GetMasterCompositionTable().Find(4).rankup_gold;
            Assert.Equal(gold + " Gold", TextOf(mix, "cost"));

            mix.OnClickEvolButton();
            UnitMixResultDialog result = ConfirmMix();
            Assert.Equal("1", TextOf(result, "m_LevelText"));
            Assert.Equal(Record(listed[0], 4, 1)._MaxHP.ToString(), TextOf(result, "m_HPText"));
            GameServer.PlayerState server = ServerPlayer();
            Assert.Equal(5000 - gold, server.Money["gold"]);
            GameServer.Unit evolved = server.FindSummon(listed[0].SerialID);
            Assert.Equal(4, evolved.Rarity);
            Assert.Null(server.FindSummon(listed[1].SerialID));
        }

        [Fact]
        public void ALimitBreakSpendsItsGoldAndLiftsTheLevelByTen()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                AddSummon(p, 105, 6, 100);
                AddSummon(p, 105, 6, 100);
            });
            OpenUnitTop(menu).OnArousalClick();
            ArousalMixDialog mix = Opened<ArousalMixDialog>();

            UnitContainer[] listed = Listed(mix);
            Tap(IconOf(mix, listed[0]));
            Tap(IconOf(mix, Listed(mix)[0]));
            int gold = Master.GetMasterCompositionTable().Find(1).limitbreak_gold;
            Assert.Equal(gold + " Gold", TextOf(mix, "cost"));
            Assert.Equal("110", TextOf(mix, "arousalUnitInfo/NextLevel"));

            mix.OnClickArousalButton();
            UnitMixResultDialog result = ConfirmMix();
            Assert.Equal("110", TextOf(result, "m_LevelText"));
            Assert.Equal(Record(listed[0], 6, 110)._MaxHP.ToString(), TextOf(result, "m_HPText"));
            GameServer.Unit broken = ServerPlayer().FindSummon(listed[0].SerialID);
            Assert.Equal(1, broken.LimitBreak);
            Assert.Equal(1000 - gold, ServerPlayer().Money["gold"]);
        }

        [Fact]
        public void TheMixesRefuseWithoutAMaterialOrEnoughGold()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                p.Money["gold"] = 150;
                AddSummon(p, 104, 3, 100);
                AddSummon(p, 104, 3, 100);
                AddSummon(p, 105, 6, 100);
            });
            UnitTopDialog top = OpenUnitTop(menu);

            // Level-up: a base alone leaves the button off; a material dearer than the gold shows the warning.
            top.OnLevelupClick();
            LevelUpMixDialog levelUp = Opened<LevelUpMixDialog>();
            Button button = levelUp.transform.Find("levelUpButton").GetComponent<Button>();
            Tap(IconOf(levelUp, Owned(101, 2)));
            Assert.False(button.enabled);
            Assert.False(Shown(levelUp, "NoughGold"));
            Tap(IconOf(levelUp, Owned(102, 2)));
            Assert.Equal(Master.GetMasterCompositionTable().Find(2).levelup_gold + " Gold", TextOf(levelUp, "cost"));
            Assert.False(button.enabled);
            Assert.True(Shown(levelUp, "NoughGold"));
            levelUp.OnHideClick();
            Assert.True(TheStart.RunUntil(() => levelUp == null));

            // Evolution: base and material picked, the rank-up gold is more than the player has.
            top.OnRankupClick();
            EvolutionMixDialog evolution = Opened<EvolutionMixDialog>();
            Tap(IconOf(evolution, Listed(evolution)[0]));
            Tap(IconOf(evolution, Listed(evolution)[0]));
            Assert.True(Shown(evolution, "NoughGold"));
            Assert.False(evolution.transform.Find("evolButton").GetComponent<Button>().enabled);
            evolution.OnClickBack();
            Assert.True(TheStart.RunUntil(() => evolution == null));

            // Limit break: a base with no unit like it to break with; no button, the no-material notice.
            top.OnArousalClick();
            ArousalMixDialog arousal = Opened<ArousalMixDialog>();
            Tap(IconOf(arousal, Owned(105, 6)));
            Assert.True(Shown(arousal, "arousalUnitInfo/NoMaterial"));
            Assert.False(Shown(arousal, "arousalButton"));
            Assert.Equal(150, ServerPlayer().Money["gold"]);
        }

        // ---- a mix right after its first-time explanation ----

        [Fact]
        public void AfterTheFirstTimeExplanationTheLevelUpListLeavesOutTheBaseAndALevelUpSucceeds()
        {
            MenuScene menu = BootToMenu(p =>
            {
                foreach (string k in GameServer.PlayerState.UnlockKeys) p.Unlock[k] = 1;
                p.Flags["SummonLevelUp"] = (long)TutorialFlagValue.OFF;
            });
            OpenUnitTop(menu).OnLevelupClick();
            LevelUpMixDialog mix = Opened<LevelUpMixDialog>();
            TutorialMixDialog explanation = Opened<TutorialMixDialog>();
            explanation.OnClickBack();
            Assert.True(TheStart.RunUntil(() => explanation == null && ApiConnector.Instance.GetRequestCount() == 0));
            Assert.Equal((long)TutorialFlagValue.ON, ServerPlayer().Flags["SummonLevelUp"]);

            // The base picked from the list is no material of its own; another one levels it up.
            UnitContainer goblin = Listed(mix).First(u => u.ID == 101);
            Tap(IconOf(mix, goblin));
            Assert.DoesNotContain(Listed(mix), u => u.SerialID == goblin.SerialID);
            Tap(IconOf(mix, Listed(mix).First(u => u.ID == 102)));
            mix.OnLevelupClick();
            UnitMixResultDialog result = ConfirmMix();
            int level = 5 + Master.GetMasterCompositionTable().Find(0).levelup_level;
            Assert.Equal(level.ToString(), TextOf(result, "m_LevelText"));
            Assert.Equal(level, ServerPlayer().FindSummon(goblin.SerialID).Level);
        }

        // ---- the hero's and the vehicles' power-ups ----

        static HeroTopDialog OpenHeroTop(MenuScene menu)
        {
            menu.OnHeroClick();
            return Opened<HeroTopDialog>();
        }

        [Fact]
        public void AHeroPowerUpSpendsTheLevelsCostAndShowsTheNewValues()
        {
            MenuScene menu = BootToMenu(p => p.Money["gold"] = 1000);
            OpenHeroTop(menu).OnHeroPowerClick();
            HeroPowerUpDialog hero = Opened<HeroPowerUpDialog>();
            int teddy = PlayerData.Instance.GetUserUnitManager().GetTeddy().ID;
            MasterUnitRarityRecord stats = Master.GetMasterUnitRarityTable().FindByUnitIdRarity(teddy, 1);
            MasterHeroLevelMagnificationTable levels = Master.GetMasterHeroLevelMagnificationTable();
            Assert.Equal("1/60", TextOf(hero, "InfoList0/levelText"));
            Assert.Equal(levels.Find(teddy, 1).cost.ToString(), TextOf(hero, "InfoList0/upgradeCostText"));

            // HP by its button, then attack: each spends the cost of its level and shows the next level's values.
            hero.transform.Find("InfoList0/upgradeButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TheStart.RunUntil(() => TextOf(hero, "InfoList0/levelText") == "2/60"));
            hero.transform.Find("InfoList1/upgradeButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(TheStart.RunUntil(() => TextOf(hero, "InfoList1/levelText") == "2/60"));

            Assert.Equal(((int)(stats.max_hp * levels.Find(teddy, 2).max_hp_mag)).ToString(), TextOf(hero, "InfoList0/paramText"));
            Assert.Equal(((int)(stats.attack * levels.Find(teddy, 2).attack_mag)).ToString(), TextOf(hero, "InfoList1/paramText"));
            Assert.Equal(levels.Find(teddy, 2).cost.ToString(), TextOf(hero, "InfoList1/upgradeCostText"));
            Assert.Equal("1/60", TextOf(hero, "InfoList2/levelText"));
            int spent = 2 * levels.Find(teddy, 1).cost;
            Assert.Equal((1000 - spent).ToString(), TextOf(hero, "GoldText"));
            GameServer.PlayerState server = ServerPlayer();
            Assert.Equal(new[] { 2, 2, 1 }, server.Teddy.Skip(1).Take(3));
            Assert.Equal(1000 - spent, server.Money["gold"]);
        }

        [Fact]
        public void AVehiclePowerUpSpendsItsPartsAndTheListShowsTheNewLevels()
        {
            MenuScene menu = BootToMenu(p => p.Items[4002] = 400);
            OpenHeroTop(menu).OnVehiclePowerClick();
            VehiclePowerUpSelectDialog select = Opened<VehiclePowerUpSelectDialog>();
            HeroUnitIcon[] icons = select.GetComponentsInChildren<HeroUnitIcon>().Where(i => !i.IsEmpty()).ToArray();
            Assert.Equal(2, icons.Length);

            // The second vehicle, whose parts are item 4002 (vehicle id - 1100 = Unicorn).
            HeroUnitIcon second = icons.First(i => ((HeroUnitIconData)i.Data).Data.ID == 1102);
            second.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Equal(Name(1102), TextOf(select, "infoPanel/Name"));
            select.OnClickPowerUp();
            VehiclePowerUpDialog vehicle = Opened<VehiclePowerUpDialog>();
            MasterVehicleLevelMagnificationTable levels = Master.GetMasterVehicleLevelMagnificationTable();
            MasterUnitRarityRecord stats = Master.GetMasterUnitRarityTable().FindByUnitIdRarity(1102, 1);
            int cost = levels.Find(1102, 1).cost;
            Assert.Equal(cost.ToString(), TextOf(vehicle, "HPCost"));
            Assert.Equal("400", TextOf(vehicle, "Kakera"));

            vehicle.OnClickUpgradeHP();
            Assert.True(TheStart.RunUntil(() => TextOf(vehicle, "HPLevel") == "2/60"));
            vehicle.OnClickUpgradeAttack();
            Assert.True(TheStart.RunUntil(() => TextOf(vehicle, "AttackLevel") == "2/60"));
            Assert.Equal(((int)(stats.max_hp * levels.Find(1102, 2).max_hp_mag)).ToString(), TextOf(vehicle, "HPValue"));
            Assert.Equal(((int)(stats.attack * levels.Find(1102, 2).attack_mag)).ToString(), TextOf(vehicle, "AttackValue"));
            Assert.Equal((400 - 2 * cost).ToString(), TextOf(vehicle, "Kakera"));
            Assert.Equal(new[] { 1102, 2, 2, 1 }, ServerPlayer().FindVehicle(1102));

            vehicle.OnClickClose();
            Assert.True(TheStart.RunUntil(() => vehicle == null));
            Assert.Equal("2/60", TextOf(select, "infoPanel/Life_Level"));
            Assert.Equal("2/60", TextOf(select, "infoPanel/Attack_Level"));
        }

        [Fact]
        public void PowerUpsRefuseAtTheTopLevelAndWithoutEnoughGoldOrParts()
        {
            MenuScene menu = BootToMenu(p =>
            {
                p.Money["gold"] = 50;
                p.Teddy[1] = 60;
                p.FindVehicle(1101)[1] = 60;
                p.Items[4001] = 100;
            });
            HeroTopDialog top = OpenHeroTop(menu);

            top.OnHeroPowerClick();
            HeroPowerUpDialog hero = Opened<HeroPowerUpDialog>();
            Assert.Equal("60/60", TextOf(hero, "InfoList0/levelText"));
            Assert.True(Shown(hero, "InfoList0/levelMax"));
            Assert.False(Shown(hero, "InfoList0/shortage"));
            Assert.False(hero.transform.Find("InfoList0/upgradeButton").GetComponent<Button>().enabled);
            Assert.True(Shown(hero, "InfoList1/shortage"));
            Assert.False(hero.transform.Find("InfoList1/upgradeButton").GetComponent<Button>().enabled);
            hero.OnClickBack();
            Assert.True(TheStart.RunUntil(() => hero == null));

            top.OnVehiclePowerClick();
            Opened<VehiclePowerUpSelectDialog>().OnClickPowerUp();
            VehiclePowerUpDialog vehicle = Opened<VehiclePowerUpDialog>();
            Assert.Equal("60/60", TextOf(vehicle, "HPLevel"));
            Assert.False(vehicle.transform.Find("HPUpGradeButton").GetComponent<Button>().enabled);
            Assert.True(Shown(vehicle, "AttackShortage"));
            Assert.False(vehicle.transform.Find("AttackUpGradeButton").GetComponent<Button>().enabled);
            Assert.Equal(new[] { 1101, 60, 1, 1 }, ServerPlayer().FindVehicle(1101));
        }
    }
}
