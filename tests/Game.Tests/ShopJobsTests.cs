using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shop, summons and in-app purchases from the start: the menu opens ShopDialog, a panel opens
    /// PurchaseConfirmDialog, and Buy goes to shopBuy on the server stand-in or to the billing stand-in. The
    /// paid purchase (the test's own call makes the store pay) is ServicesTests'.
    /// </summary>
    [Collection("PlayerLoop")]
    public class ShopJobsTests
    {
        /// <summary>The data file the server stand-in serves (the game's master data).</summary>
        static readonly GameServer.MasterData Data = GameServer.MasterData.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "MasterData.json"));


        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static string TextOf(Component owner, string child)
        {
            return owner.transform.Find(child).GetComponent<Text>().text;
        }

        /// <summary>A new phone, of a player past the tutorial, from the start to the menu and its news.</summary>
        static MenuScene BootToMenu()
        {
            TheStart.BootToTitle().GoToMenu();
            Assert.True(TheStart.RunUntil(() => Active<NewsDialog>() != null));
            return Active<MenuScene>();
        }

        static GameServer.PlayerState ServerPlayer()
        {
            return TheStart.Server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID());
        }

        static ShopDialog ReadyShop()
        {
            Assert.True(TheStart.RunUntil(() => Active<ShopDialog>() != null && Active<ShopDialog>().IsReady()));
            return Active<ShopDialog>();
        }

        static ShopItemPanel[] Panels(ShopDialog shop)
        {
            return shop.GetComponentsInChildren<ShopItemPanel>();
        }

        /// <summary>Taps a panel and Buy on its confirmation; the shop is refreshed once the dialog after it closes.</summary>
        static void Buy(ShopItemPanel panel)
        {
            panel.OnClickEvent();
            PurchaseConfirmDialog confirm = Active<PurchaseConfirmDialog>();
            TheStart.RunUntil(() => confirm.IsReady());
            confirm.OnClickBuy();
        }

        static void BuyAndClose(ShopItemPanel panel)
        {
            Buy(panel);
            Assert.True(TheStart.RunUntil(() => Active<PurchaseCompletionDialog>() != null));
            Active<PurchaseCompletionDialog>().OnClickBack();
            TheStart.RunUntil(() => Active<PurchaseCompletionDialog>() == null);
        }

        [Fact]
        public void TheShopSellsItemsForGoldAndGemsAndRefusesOneTheGoldDoesNotCover()
        {
            MenuScene menu = BootToMenu();
            menu.OnShopClick();
            ShopDialog shop = ReadyShop();
            UserItemData items = PlayerData.Instance.GetUserItemData();
            int gold = PlayerData.Instance.GetPlayer().GetHaveGold(), gems = PlayerData.Instance.GetPlayer().GetHaveGem();

            // The random shop's lineup, from MasterShopRandom: the 2nd is Piggi parts x3 for 300 gold.
            Assert.Equal(new[] { "Stamina candy", "Piggi parts", "Goblin Knight", "Summon ticket", "Wisp", "League token candy" },
                Panels(shop).Select(p => TextOf(p, "name")));
            BuyAndClose(Panels(shop)[1]);
            Assert.Equal(gold - 300, PlayerData.Instance.GetPlayer().GetHaveGold());
            Assert.Equal(3, items.GetItemCount(4001));
            Assert.Equal((gold - 300).ToString("#,0"), TextOf(shop, "goldText"));
            Assert.Equal("1/1", TextOf(Panels(shop)[1], "remaining"));

            // Goblin Knight costs 2,000 gold: refused before any request.
            Buy(Panels(shop)[2]);
            WarningDialog warning = Active<WarningDialog>();
            Assert.Equal("Not enough Gold.", TextOf(warning, "message"));
            Assert.Equal(1, ServerPlayer().Counters["shop"]);
            warning.OnClickOk();
            TheStart.RunUntil(() => Active<WarningDialog>() == null);

            // The gem shop's first item: Stamina candy for 10 gems.
            shop.OnClickTab((int)ShopType.Gem);
            PlayerLoop.RunFrame();
            Assert.Equal("Gem Shop", TextOf(shop, "ShopTitle"));
            BuyAndClose(Panels(shop)[0]);
            Assert.Equal(gems - 10, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Equal(1, items.GetItemCount(101));

            shop.OnClickClose();
            TheStart.RunUntil(() => Active<ShopDialog>() == null);
            Assert.Equal((gold - 300).ToString(), TextOf(menu, "m_HaveCoinText"));
            Assert.Equal((gems - 10).ToString(), TextOf(menu, "m_HaveGemText"));
        }

        [Fact]
        public void EachGachaDrawsFromItsOwnUnitsAndAgainBuysOnceMoreWhileATicketIsLeft()
        {
            MenuScene menu = BootToMenu();
            // The tickets the player holds: two normal, one premium, one 4-star (as bought in the gem shop).
            GameServer.PlayerState player = ServerPlayer();
            lock (TheStart.Server.Game)
            {
                player.Items[3001] = 2;
                player.Items[3002] = 1;
                player.Items[3004] = 1;
            }
            menu.OnGachaClick();
            ShopDialog shop = ReadyShop();
            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            Assert.Equal(master.GetMasterGachaTable().list.Select(g => master.GetMasterTextTable().GetText(g.text_id)),
                Panels(shop).Select(p => TextOf(p, "name")));

            var drawn = new List<KeyValuePair<int, UnitContainer>>();
            Func<GachaGetResultDialog> summon = () =>
            {
                GachaGetEffectDialog effect = null;
                Assert.True(TheStart.RunUntil(() => (effect = Active<GachaGetEffectDialog>()) != null));
                effect.OnGachaOpenClick();
                GachaGetResultDialog result = null;
                Assert.True(TheStart.RunUntil(() => (result = Active<GachaGetResultDialog>()) != null && result.IsReady()));
                return result;
            };
            Action<int, GachaGetResultDialog> drew = (gachaId, result) =>
            {
                UnitContainer unit = PlayerData.Instance.GetUserUnitManager().FindUnitBySerialID(player.Summons.Last().Serial);
                Assert.Equal(master.GetMasterTextTable().GetText(unit.MasterUnitRecord.text_id), TextOf(result, "name"));
                drawn.Add(new KeyValuePair<int, UnitContainer>(gachaId, unit));
            };

            int units = player.Summons.Count;
            for (int i = 0; i < 3; i++)
            {
                int gachaId = master.GetMasterGachaTable().list[i].gacha_id;
                Buy(Panels(shop)[i]);
                GachaGetResultDialog result = summon();
                drew(gachaId, result);
                if (i == 0)
                {
                    result.OnOnceMoreClick();
                    result = summon();
                    drew(gachaId, result);
                    // No normal ticket is left: "again" is refused.
                    result.OnOnceMoreClick();
                    Assert.Equal("Not enough Summon ticket.", TextOf(Active<WarningDialog>(), "message"));
                    Active<WarningDialog>().OnClickOk();
                }
                result.OnBackClick();
                TheStart.RunUntil(() => Active<GachaGetResultDialog>() == null);
            }

            Assert.Equal(units + 4, player.Summons.Count);
            // Each unit is one of its gacha's rows in MasterGachaItem (the data file the server serves).
            var gachaItems = Data.Rows("GachaItemMaster");
            foreach (var d in drawn)
            {
                Assert.Contains(gachaItems, g => GameServer.MasterData.I(g, "gacha_id") == d.Key
                    && GameServer.MasterData.I(g, "unit_master_id") == d.Value.MasterUnitRecord.unit_master_id
                    && GameServer.MasterData.I(g, "rarity") == d.Value.UnitStatus.Rarity);
            }
            Assert.Equal(new[] { "0", "0", "0" }, Panels(shop).Select(p => TextOf(p, "ticketText")));
        }

        [Fact]
        public void TheGemButtonListsTheAndroidProductsOnSaleAndAPackTheStoreDoesNotPayForEndsInTheFailureDialog()
        {
            MenuScene menu = BootToMenu();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            menu.OnGemClick();
            ShopDialog shop = ReadyShop();

            // MasterPayment's Android products within their open/close dates (the campaign pack has closed).
            Assert.Equal(new[] { "×100", "×550", "×1", "×1" }, Panels(shop).Select(p => TextOf(p, "amount")));

            Buy(Panels(shop)[0]);
            Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() != null));
            Assert.Equal("The purchase failed.", TextOf(Active<WarningDialog>(), "message"));
            Assert.Null(Active<PurchaseCompletionDialog>());
            Assert.Equal(gems, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Empty(ServerPlayer().Orders);

            Active<WarningDialog>().OnClickOk();
            Assert.True(TheStart.RunUntil(() => Active<PurchaseConfirmDialog>() == null));
        }

        [Fact]
        public void AMonthlyPassBoughtThisMonthIsRefusedBeforeTheStore()
        {
            MenuScene menu = BootToMenu();
            // The pass (item 1001) was bought: the server's monthly date says when it may be bought again.
            lock (TheStart.Server.Game)
            {
                ServerPlayer().Monthly[1001] = TheStart.Server.Game.Now().AddDays(30);
            }
            menu.OnGemClick();
            ShopDialog shop = ReadyShop();

            ShopItemPanel pass = Panels(shop).Single(p => TextOf(p, "name") == "Monthly gem pass");
            int failures = 0;
            Action<int, string> onFailed = (code, error) => failures++;
            OnePF.OpenIABEventManager.purchaseFailedEvent += onFailed;
            try
            {
                Buy(pass);
                TheStart.Frames(30);
            }
            finally
            {
                OnePF.OpenIABEventManager.purchaseFailedEvent -= onFailed;
            }

            Assert.Equal("The purchase limit has been reached.", TextOf(Active<WarningDialog>(), "message"));
            Assert.Equal(0, failures);
        }
    }
}
