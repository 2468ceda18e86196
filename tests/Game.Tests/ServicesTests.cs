using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OnePF;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The outside services through the game's code: a gem pack bought in the shop goes through SolranoPurchase and
    /// PLPurchase to the billing stand-in (OnePF) and, once paid, to paymentBuy on the game-server stand-in; a
    /// Facebook login from the title goes through FacebookManager to the sign-in stand-in (Facebook.Unity).
    /// </summary>
    [Collection("PlayerLoop")]
    public class ServicesTests
    {
        const string GemPack = "com.example.game.gem100";

        /// <summary>The program's start, on the phone whose storage is the folder given, up to the title's buttons.</summary>
        static TitleScene BootToTitle(string persistent = null)
        {
            // PlayerData is process-wide: a start is a new process, so the last test's player goes.
            PlayerData.Destroy();
            TheStart.Boot(persistent);
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is TitleScene
                && TheStart.Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            return (TitleScene)TheStart.Scene;
        }

        /// <summary>From the title to the menu, where the shop is.</summary>
        static string BootToMenu()
        {
            string persistent = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            BootToTitle(persistent).GoToMenu();
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is MenuScene && TheStart.Scene.gameObject.activeInHierarchy));
            return persistent;
        }

        /// <summary>The store orders the server stand-in has granted to this player.</summary>
        static string[] ServerOrders()
        {
            return TheStart.Server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID()).Orders.ToArray();
        }

        static int GemPackAmount()
        {
            return PlayerData.Instance.GetMasterDataManager().GetMasterPaymentTable().FindByProductIdEnable(GemPack).amount;
        }

        static string OrderId(Purchase purchase)
        {
            return (string)(PLMiniJSON.Json.Deserialize(purchase.OriginalJson) as Dictionary<string, object>)["orderId"];
        }

        /// <summary>
        /// What the shop does for a gem pack on its premium tab: it waits for the store (ShopDialog.Initialize), lists
        /// the pack from the payment table (ShopDialog.SetShopItem) and opens its confirmation, where Buy is pressed.
        /// (The shop dialog itself does not open yet: its prefab's nested views, such as RandomShopView.goldText, are
        /// not filled, so the confirmation opens on the menu.)
        /// </summary>
        static void BuyGemPack()
        {
            Transform parent = TheStart.Scene.transform;
            SolranoPurchase.Instance.WaitInit(parent);
            Assert.True(TheStart.RunUntil(() => SolranoPurchase.Instance.Initialized));

            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            MasterPaymentRecord record = master.GetMasterPaymentTable().FindByProductIdEnable(GemPack);
            ShopItemPanelData pack = new ShopItemPanelData(ShopType.Premium, ShopItemType.Item, record.payment_master_id,
                master.GetMasterItemTable().Find(record.item_id).name, 0, 1, record.amount, 0, GemPack);
            PurchaseConfirmDialog.ShowDialog(parent, null, new PurchaseConfirmDialog.Args(pack));
            PurchaseConfirmDialog confirm = DialogBase.GetInstance<PurchaseConfirmDialog>();
            Assert.True(TheStart.RunUntil(() => confirm.IsReady()));
            confirm.OnClickBuy();
        }

        [Fact]
        public void AGemPackTheStoreDoesNotPayForEndsUnpaidWithNoPaymentBuy()
        {
            BootToMenu();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            string[] orders = ServerOrders();
            List<int> failures = new List<int>();
            Action<int, string> onFailed = (code, error) => failures.Add(code);
            OpenIABEventManager.purchaseFailedEvent += onFailed;
            try
            {
                BuyGemPack();
                Assert.True(TheStart.RunUntil(() => DialogBase.GetInstance<WarningDialog>() != null));
            }
            finally
            {
                OpenIABEventManager.purchaseFailedEvent -= onFailed;
            }

            Assert.Equal(new[] { OpenIAB.PURCHASE_CANCELLED }, failures);
            Assert.Null(DialogBase.GetInstance<PurchaseCompletionDialog>());
            Assert.Equal(gems, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Equal(orders, ServerOrders());
        }

        [Fact]
        public void AGemPackTheStorePaysForIsReportedByPaymentBuyAndItsGemsAreAdded()
        {
            BootToMenu();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            string[] orders = ServerOrders();
            Purchase bought = null;
            Action<Purchase> onBought = p => bought = p;
            OpenIABEventManager.purchaseSucceededEvent += onBought;
            try
            {
                OpenIAB.TestHookPayNextPurchase();
                BuyGemPack();
                Assert.True(TheStart.RunUntil(() => DialogBase.GetInstance<PurchaseCompletionDialog>() != null));
            }
            finally
            {
                OpenIABEventManager.purchaseSucceededEvent -= onBought;
            }

            Assert.Equal(GemPack, bought.Sku);
            // The server stand-in keeps the order id it read from paymentBuy's data, the store's OriginalJson.
            Assert.Equal(orders.Concat(new[] { OrderId(bought) }), ServerOrders());
            Assert.Equal(gems + GemPackAmount(), PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Null(DialogBase.GetInstance<WarningDialog>());
        }

        [Fact]
        public void APurchasePaidWhileTheServerCannotBeReachedIsReportedAtTheNextStart()
        {
            string phone = BootToMenu();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            string[] orders = ServerOrders();
            Purchase bought = null;
            Action<Purchase> onBought = p => bought = p;
            OpenIABEventManager.purchaseSucceededEvent += onBought;
            try
            {
                OpenIAB.TestHookPayNextPurchase();
                ApiConnector.apiBaseURL = "http://127.0.0.1:1/";
                BuyGemPack();
                Assert.True(TheStart.RunUntil(() => bought != null));
                TheStart.Frames(30);
            }
            finally
            {
                OpenIABEventManager.purchaseSucceededEvent -= onBought;
            }
            Assert.Equal(orders, ServerOrders());

            // The next start on the same phone: the store still lists the purchase as not consumed; the title's wait
            // for the store reports it, then consumes it.
            Purchase consumed = null;
            Action<Purchase> onConsumed = p => consumed = p;
            OpenIABEventManager.consumePurchaseSucceededEvent += onConsumed;
            try
            {
                BootToTitle(phone);
                Assert.True(TheStart.RunUntil(() => consumed != null));
            }
            finally
            {
                OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumed;
            }

            Assert.Equal(orders.Concat(new[] { OrderId(bought) }), ServerOrders());
            Assert.Equal(gems + GemPackAmount(), PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Equal(bought.OriginalJson, consumed.OriginalJson);
        }

        [Fact]
        public void AFacebookLoginFromTheTitleLeavesThePlayerLoggedOutAndTheTitleUsable()
        {
            TitleScene scene = BootToTitle();
            GameObject loginButton = scene.transform.Find("m_FBLoginButton").gameObject;
            Assert.True(loginButton.activeSelf);

            scene.OnFacebookLogin();
            Assert.True(TheStart.RunUntil(() => FacebookManager.Instance.IsEnd));

            Assert.False(FacebookManager.Instance.IsLogined);
            Assert.False(FacebookManager.Instance.IsLoginCompleted);
            Assert.Null(FacebookManager.Instance.OnCallback);
            Assert.Null(FacebookManager.Instance.MyInfo);
            Assert.False(ConnectionEffectManager.Instance.IsConnectionEffectActive(ConnectionEffectType.Effect_loading));
            Assert.True(loginButton.activeSelf);

            scene.GoToMenu();
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is MenuScene));
        }
    }
}
