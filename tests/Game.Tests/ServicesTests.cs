using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using NetworkHelper;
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
    public class ServicesTests : IDisposable
    {
        const string GemPack = "com.example.game.gem100";

        readonly GameServer.Server server;
        readonly string persistent;
        Transform canvas;

        public ServicesTests()
        {
            persistent = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            server = GameServer.Server.Start();
            PlayerLoop.Paced = false;
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>Runs frames until done; the requests to the server take real time, so the limit is a time.</summary>
        static void RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                PlayerLoop.RunFrame();
                Thread.Sleep(1);
            }
            Assert.True(done(), "not reached within 20 s");
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame();
            }
        }

        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// The objects of the scene "Main" that the shop runs on (as stubs/Player/MainScene.cs lays them out), the
        /// client pointed at the server stand-in, and gameInit sent as the title sends it.
        /// </summary>
        void StartGame()
        {
            PlayerLoop.Initialize(AppContext.BaseDirectory, persistent);
            PlayerData.Destroy();
            DialogBase.RemoveInstance();
            ApiConnector.apiBaseURL = server.ApiUrl;

            new GameObject("AudioManager").AddComponent<AudioManager>();
            new GameObject("TimeKeeper").AddComponent<TimeKeeper>();
            new GameObject("UnitParametersManager").AddComponent<UnitParametersManager>();
            new GameObject("ResourceLoader").AddComponent<ResourceLoader>();
            GameObject network = new GameObject("NetworkSystem");
            network.AddComponent<NetworkSystem>();
            GameObject connectors = new GameObject("Network");
            connectors.transform.SetParent(network.transform, false);
            connectors.AddComponent<ApiConnector>();
            connectors.AddComponent<HttpConnector>();
            GameObject facebook = new GameObject("Facebook");
            facebook.transform.SetParent(network.transform, false);
            facebook.AddComponent<FacebookManager>();

            // One effect object per ConnectionEffectType value except None, set before its Awake.
            GameObject effects = new GameObject("ConnectionEffectManager");
            effects.SetActive(false);
            ConnectionEffectManager manager = effects.AddComponent<ConnectionEffectManager>();
            GameObject touch = new GameObject("TouchController");
            touch.transform.SetParent(effects.transform, false);
            touch.SetActive(false);
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < Enum.GetNames(typeof(ConnectionEffectType)).Length - 1; i++)
            {
                GameObject effect = new GameObject("Effect" + i);
                effect.transform.SetParent(effects.transform, false);
                effect.SetActive(false);
                list.Add(effect);
            }
            SetField(manager, "TouchController", touch);
            SetField(manager, "m_ConnectionEffectObjectList", list);
            effects.SetActive(true);

            canvas = new GameObject("Canvas").transform;
            Frames(2);

            PlayerData player = PlayerData.Instance;
            player.LoadAccount();
            UserAccountData account = player.GetUserAccount();
            if (!account.IsValid())
            {
                account.CreateNewUUID();
                UserAccountData.Save(account);
            }
            AssetBundleUtility.ASyncTask init = ApiConnector.Instance.AddConnection(new GameInitConnection(result => { }, canvas));
            RunUntil(() => init.IsDone && ApiConnector.Instance.GetRequestCount() == 0);
        }

        GameServer.PlayerState ServerPlayer()
        {
            return server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID());
        }

        /// <summary>
        /// What the shop does for a gem pack on its premium tab: it waits for the store (ShopDialog.Initialize), lists
        /// the pack from the payment table (ShopDialog.SetShopItem) and opens its confirmation, where Buy is pressed.
        /// </summary>
        void BuyGemPack()
        {
            SolranoPurchase.Instance.WaitInit(canvas);
            RunUntil(() => SolranoPurchase.Instance.Initialized);

            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            MasterPaymentRecord record = master.GetMasterPaymentTable().FindByProductIdEnable(GemPack);
            ShopItemPanelData pack = new ShopItemPanelData(ShopType.Premium, ShopItemType.Item, record.payment_master_id,
                master.GetMasterItemTable().Find(record.item_id).name, 0, 1, record.amount, 0, GemPack);
            PurchaseConfirmDialog.ShowDialog(canvas, null, new PurchaseConfirmDialog.Args(pack));
            PurchaseConfirmDialog confirm = DialogBase.GetInstance<PurchaseConfirmDialog>();
            RunUntil(() => confirm.IsReady());
            confirm.OnClickBuy();
        }

        [Fact]
        public void AGemPackTheStoreDoesNotPayForEndsUnpaidWithNoPaymentBuy()
        {
            StartGame();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            List<int> failures = new List<int>();
            Action<int, string> onFailed = (code, error) => failures.Add(code);
            OpenIABEventManager.purchaseFailedEvent += onFailed;
            try
            {
                BuyGemPack();
                RunUntil(() => DialogBase.GetInstance<WarningDialog>() != null);
            }
            finally
            {
                OpenIABEventManager.purchaseFailedEvent -= onFailed;
            }

            Assert.Equal(new[] { OpenIAB.PURCHASE_CANCELLED }, failures);
            Assert.Null(DialogBase.GetInstance<PurchaseCompletionDialog>());
            Assert.Equal(gems, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Empty(ServerPlayer().Orders);
            Assert.False(ServerPlayer().Counters.ContainsKey("payment"));
        }

        [Fact]
        public void AGemPackTheStorePaysForIsReportedByPaymentBuyAndItsGemsAreAdded()
        {
            StartGame();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            int amount = PlayerData.Instance.GetMasterDataManager().GetMasterPaymentTable().FindByProductIdEnable(GemPack).amount;
            Purchase bought = null;
            Action<Purchase> onBought = p => bought = p;
            OpenIABEventManager.purchaseSucceededEvent += onBought;
            try
            {
                OpenIAB.TestHookPayNextPurchase();
                BuyGemPack();
                RunUntil(() => DialogBase.GetInstance<PurchaseCompletionDialog>() != null);
            }
            finally
            {
                OpenIABEventManager.purchaseSucceededEvent -= onBought;
            }

            Assert.Equal(GemPack, bought.Sku);
            // The server stand-in keeps the order id it read from paymentBuy's data, the store's OriginalJson.
            string orderId = (string)(PLMiniJSON.Json.Deserialize(bought.OriginalJson) as Dictionary<string, object>)["orderId"];
            Assert.Equal(new[] { orderId }, ServerPlayer().Orders);
            Assert.Equal(gems + amount, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Null(DialogBase.GetInstance<WarningDialog>());
        }

        [Fact]
        public void APurchasePaidWhileTheServerCannotBeReachedIsReportedAtTheNextStart()
        {
            StartGame();
            int gems = PlayerData.Instance.GetPlayer().GetHaveGem();
            int amount = PlayerData.Instance.GetMasterDataManager().GetMasterPaymentTable().FindByProductIdEnable(GemPack).amount;
            Purchase bought = null;
            Action<Purchase> onBought = p => bought = p;
            OpenIABEventManager.purchaseSucceededEvent += onBought;
            try
            {
                OpenIAB.TestHookPayNextPurchase();
                ApiConnector.apiBaseURL = "http://127.0.0.1:1/";
                BuyGemPack();
                RunUntil(() => bought != null);
                Frames(30);
            }
            finally
            {
                OpenIABEventManager.purchaseSucceededEvent -= onBought;
            }
            Assert.Empty(ServerPlayer().Orders);

            // The next start: the store still lists the purchase as not consumed; the game reports it, then consumes it.
            StartGame();
            Purchase consumed = null;
            Action<Purchase> onConsumed = p => consumed = p;
            OpenIABEventManager.consumePurchaseSucceededEvent += onConsumed;
            try
            {
                SolranoPurchase.Instance.WaitInit(canvas);
                RunUntil(() => SolranoPurchase.Instance.Initialized && consumed != null);
            }
            finally
            {
                OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumed;
            }

            string orderId = (string)(PLMiniJSON.Json.Deserialize(bought.OriginalJson) as Dictionary<string, object>)["orderId"];
            Assert.Equal(new[] { orderId }, ServerPlayer().Orders);
            Assert.Equal(gems + amount, PlayerData.Instance.GetPlayer().GetHaveGem());
            Assert.Equal(bought.OriginalJson, consumed.OriginalJson);
        }

        [Fact]
        public void AFacebookLoginFromTheTitleLeavesThePlayerLoggedOutAndTheTitleUsable()
        {
            TheStart.Boot(persistent);
            RunUntil(() =>
            {
                TitleScene title = SceneBase.GetInstance<TitleScene>();
                return title != null && title.transform.Find("m_GoToMenuButton").gameObject.activeSelf;
            });
            TitleScene scene = SceneBase.GetInstance<TitleScene>();
            GameObject loginButton = scene.transform.Find("m_FBLoginButton").gameObject;
            Assert.True(loginButton.activeSelf);

            scene.OnFacebookLogin();
            RunUntil(() => FacebookManager.Instance.IsEnd);

            Assert.False(FacebookManager.Instance.IsLogined);
            Assert.False(FacebookManager.Instance.IsLoginCompleted);
            Assert.Null(FacebookManager.Instance.OnCallback);
            Assert.Null(FacebookManager.Instance.MyInfo);
            Assert.False(ConnectionEffectManager.Instance.IsConnectionEffectActive(ConnectionEffectType.Effect_loading));
            Assert.True(loginButton.activeSelf);

            scene.GoToMenu();
            RunUntil(() => SceneBase.GetInstance<MenuScene>() != null);
        }
    }
}
