using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The master tables through MasterDataManager, fed with the data file the server stand-in
    /// serves as gameInit's "mst" (stubs/GameServer/MasterData.json).
    /// </summary>
    [Collection("PlayerLoop")]
    public class MasterDataTests
    {
        readonly string persistent;

        public MasterDataTests()
        {
            // A new empty folder per test; LoadWithoutALocalCopyLoadsNothing depends on nothing
            // being saved in it.
            persistent = Path.Combine(Path.GetTempPath(), "master-tests-" + Guid.NewGuid().ToString("N"));
            PlayerLoop.Initialize(AppContext.BaseDirectory, persistent);
            // Later tests use PlayerData.Instance, so the instance left by an earlier test is
            // dropped first.
            PlayerData.Destroy();
        }

        static Dictionary<string, object> ReadMst()
        {
            // The server stand-in's master data, copied beside the tests with it.
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MasterData.json"));
            Dictionary<string, object> mst = PLMiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
            Assert.NotNull(mst);
            return mst;
        }

        static void Run(IEnumerator coroutine)
        {
            // Drains the coroutine on this thread without running engine frames; yielded values
            // are ignored.
            while (coroutine.MoveNext())
            {
            }
        }

        static MasterDataManager Loaded(Dictionary<string, object> mst)
        {
            MasterDataManager manager = new MasterDataManager();
            Run(manager.MasterDataLoad(mst));
            return manager;
        }

        /// <summary>Every GetMaster...Table() of the manager with the table it returns.</summary>
        static Dictionary<string, object> Tables(MasterDataManager manager)
        {
            // Found by reflection, so a new public parameterless GetMaster...Table() is checked
            // without changing the tests; keys are method names.
            return typeof(MasterDataManager).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name.StartsWith("GetMaster") && m.Name.EndsWith("Table") && m.GetParameters().Length == 0)
                .ToDictionary(m => m.Name, m => m.Invoke(manager, null));
        }

        static int Count(object table)
        {
            // Assumes each table has a public field "list" that is an ICollection; GetField gives
            // null otherwise and this line throws.
            object list = table.GetType().GetField("list").GetValue(table);
            return ((ICollection)list).Count;
        }

        [Fact]
        public void MasterDataLoadFillsEveryTable()
        {
            MasterDataManager manager = Loaded(ReadMst());
            Assert.True(manager.IsLoaded);

            Dictionary<string, object> tables = Tables(manager);
            // A floor on the count catches a rename that makes the name filter match few getters.
            Assert.True(tables.Count >= 40);
            foreach (KeyValuePair<string, object> table in tables)
            {
                Assert.True(table.Value != null, table.Key + " is null");
                Assert.True(Count(table.Value) > 0, table.Key + " is empty");
            }

            MasterUnitRecord unit = manager.GetMasterUnitTable().Find(101);
            Assert.Equal(UnitClassType.SummonBeast, unit.UnitClassType);
            Assert.Same(unit, manager.GetMasterUnitTable().FindByName(unit.name));
            List<MasterUnitRarityRecord> rarities = manager.GetMasterUnitRarityTable().FindAllByUnitId(101);
            // Sorted so the row order in the data file does not matter; unit 101 has rarities 1 to
            // 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, rarities.Select(r => r.rarity).OrderBy(r => r));
            Assert.True(rarities[0].move_speed > 0f);

            MasterTextTable text = manager.GetMasterTextTable();
            Assert.Equal("OK", text.GetText("BUTTON_OK"));
            Assert.Equal("Gems", text.GetText(MasterText.CURRENCY_GEM));
            Assert.False(string.IsNullOrEmpty(text.GetText(unit.text_id)));

            // FindAll is typed to the base record; the IsType below proves advent rows are built
            // as MasterAdventStageRecord.
            MasterQuestStageRecord advent = manager.GetMasterAdventStageTable().FindAll(QuestType.Advent)[0];
            Assert.Equal(1, Assert.IsType<MasterAdventStageRecord>(advent).advent_id);
            Assert.Equal(4, manager.GetMasterQuestStageInfoTable().FindAll(1).Count);
            Assert.Equal(1.0f, manager.GetMasterBeastLevelMaxHPMagnificationTable().Find(1).r1);
            Assert.NotNull(manager.GetMasterDefenseTable().Find(20));
        }

        [Fact]
        public void UnitParametersComeFromTheLoadedTables()
        {
            PlayerData.Instance.SetMasterData(Loaded(ReadMst()));

            UnitParametersRecord beast = UnitParametersContainer.CreateInstance(101).getParametersRecord(3, 10);
            Assert.IsType<BeastParametersRecord>(beast);
            Assert.Equal(3, beast._Rarity);
            Assert.Equal(10, beast._Level);
            Assert.True(beast._MaxHP > 0);

            UnitParametersRecord hero = UnitParametersContainer.CreateInstance("Summoner00").getParametersRecord(1, 1);
            Assert.IsType<HeroParametersRecord>(hero);
            Assert.Equal(1, hero._Level);
        }

        [Fact]
        public void SaveThenLoadGivesTheSameTables()
        {
            MasterDataManager saved = Loaded(ReadMst());
            PlayerData.Instance.SetMasterData(saved);
            // The version passed to Save is what the player's version then reports.
            MasterDataManager.Save(7);
            Assert.Equal(7, PlayerData.Instance.GetVersion().GetMasterVersion());

            // An empty manager is put in first, so the tables below can only come from the saved
            // copy; NotSame proves Load built a new one.
            PlayerData.Instance.SetMasterData(new MasterDataManager());
            Run(MasterDataManager.Load());
            MasterDataManager loaded = PlayerData.Instance.GetMasterDataManager();
            Assert.NotSame(saved, loaded);
            Assert.True(loaded.IsLoaded);

            Dictionary<string, object> before = Tables(saved);
            Dictionary<string, object> after = Tables(loaded);
            foreach (string name in before.Keys)
            {
                Assert.Equal(Count(before[name]), Count(after[name]));
            }
            Assert.Equal(saved.GetMasterTextTable().GetText("BUTTON_OK"), loaded.GetMasterTextTable().GetText("BUTTON_OK"));
            MasterUnitRarityRecord a = saved.GetMasterUnitRarityTable().FindByUnitIdRarity(102, 4);
            MasterUnitRarityRecord b = loaded.GetMasterUnitRarityTable().FindByUnitIdRarity(102, 4);
            Assert.Equal(a.max_hp, b.max_hp);
            Assert.Equal(a.critical, b.critical);
            Assert.Equal(saved.GetMasterPaymentTable().Find(1).product_id, loaded.GetMasterPaymentTable().Find(1).product_id);
        }

        [Fact]
        public void LoadWithoutALocalCopyLoadsNothing()
        {
            // No Save ran and the folder is new, so there is no local copy to read.
            Run(MasterDataManager.Load());
            Assert.False(PlayerData.Instance.GetMasterDataManager().IsLoaded);
        }

        [Fact]
        public void ATableWhoseKeyIsMissingIsNull()
        {
            Dictionary<string, object> mst = ReadMst();
            // Removing a table's key makes its Load return null instead of throwing.
            mst.Remove(MasterAchievementTable.JSON_KEY);
            mst.Remove("AdventStageMaster");
            Assert.Null(MasterUnitTable.Load(new Dictionary<string, object>()));
            Assert.Null(MasterAchievementTable.Load(mst));
            Assert.Null(MasterQuestStageTable.Load(QuestType.Advent, mst));
            Assert.Null(MasterBeastLevelMagnificationTable.Load("NoSuchMaster", mst));

            // The manager still counts as loaded with those tables null, and tables whose keys
            // remain load as usual.
            MasterDataManager manager = Loaded(mst);
            Assert.True(manager.IsLoaded);
            Assert.Null(manager.GetMasterAchievementTable());
            Assert.Null(manager.GetMasterAdventStageTable());
            Assert.NotNull(manager.GetMasterQuestStageTable());

            // Key names with an empty value list give a table with no rows, not null.
            Dictionary<string, object> empty = new Dictionary<string, object>
            {
                { MasterTextTable.JSON_KEY, new Dictionary<string, object>
                    {
                        { MasterTable.KEY_NAME, new List<object> { "text_master_id", "name" } },
                        { MasterTable<MasterTextRecord>.VALUE_NAME, new List<object>() },
                    }
                },
            };
            Assert.Empty(MasterTextTable.Load(empty).list);
            // Two key names but only one value: the row is rejected and null is returned.
            Assert.Null(MasterTable<MasterTextRecord>.ConvertFakeJson(new List<object> { "a", "b" }, new List<object> { 1L }));
        }
    }
}
