using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    [Collection("PlayerLoop")]
    public class ShopJobsTests
    {
        readonly ITestOutputHelper output;
        public ShopJobsTests(ITestOutputHelper output) { this.output = output; }

        MenuScene BootToMenu()
        {
            TheStart.Boot();
            Application.RegisterLogCallback((c, s, t) => { if (t == LogType.Exception || t == LogType.Error) output.WriteLine(t + ": " + c + "\n" + s); });
            Assert.True(TheStart.RunUntil(() => SceneBase.GetNowScene() is TitleScene && SceneBase.GetNowScene().gameObject.activeInHierarchy, 3000));
            TheStart.RunUntil(() => false, 300);
            ((TitleScene)SceneBase.GetNowScene()).GoToMenu();
            Assert.True(TheStart.RunUntil(() => SceneBase.GetNowScene() is MenuScene && SceneBase.GetNowScene().gameObject.activeInHierarchy, 3000));
            TheStart.RunUntil(() => false, 300);
            return (MenuScene)SceneBase.GetNowScene();
        }

        [Fact]
        public void Explore()
        {
            MenuScene menu = BootToMenu();
            output.WriteLine("tutorial " + TutorialManager.IsPlayingTutorial + " t_state " + PlayerData.Instance.GetTutorialState());
            menu.OnShopClick();
            TheStart.RunUntil(() => false, 300);
            ShopDialog shop = DialogBase.GetInstance<ShopDialog>();
            output.WriteLine("shop " + (shop != null) + " ready " + (shop != null && shop.IsReady()));
        }
    }
}
