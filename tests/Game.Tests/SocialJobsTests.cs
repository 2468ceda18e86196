using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NetworkHelper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs from the start: presents, achievements, friends and the account transfer, each driven from the
    /// menu through the game's dialogs with the in-process server stand-in.
    /// </summary>
    [Collection("PlayerLoop")]
    public class SocialJobsTests
    {
        /// <summary>
        /// Item ids as the server counts them through PlayerState.Item and Items; the tests compare
        /// held counts, not names.
        /// </summary>
        const int StartDashGift = 1003, StaminaCandy = 101;

        /// <summary>
        /// Read anew on each call, so a wait sees the scene that is current on that frame.
        /// </summary>
        static SceneBase Scene { get { return TheStart.Scene; } }

        static T Dialog<T>() where T : DialogBase
        {
            // Null while no dialog of that type is open; the waits below poll it each frame, so
            // null counts as closed.
            return DialogBase.GetInstance<T>();
        }

        static string TextOf(Component root, string path)
        {
            // A path that is not under root makes Find return null, and the test then fails with
            // an exception rather than an assertion.
            return root.transform.Find(path).GetComponent<Text>().text;
        }

        static string Uuid()
        {
            // The server keys its players by this UUID.
            return PlayerData.Instance.GetUserAccount().GetUUID();
        }

        static GameServer.PlayerState ServerPlayer()
        {
            // The server's own state for this phone's account, not the phone's copy; the two are
            // compared to show a request reached the server.
            return TheStart.Server.Game.Player(Uuid());
        }

        /// <summary>
        /// A new phone, whose account the server makes past the tutorial, from the start to the menu, past the
        /// news and the day's login bonus.
        /// </summary>
        static MenuScene BootToMenu()
        {
            TheStart.BootToTitle().GoToMenu();
            // The news is waited for with at least one row, so closing it cannot come before its
            // list is filled.
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy
                && Dialog<NewsDialog>() != null && Dialog<NewsDialog>().GetComponentsInChildren<NewsNode>().Length > 0));
            Dialog<NewsDialog>().OnClickBack();
            // Both dialogs are awaited before either is closed, so neither opens after the closes
            // below.
            Assert.True(TheStart.RunUntil(() => Dialog<LoginBonusDialog>() != null && Dialog<WarningDialog>() != null));
            Dialog<WarningDialog>().OnClickOk();
            Dialog<LoginBonusDialog>().OnClickClose();
            // An empty dialog stack leaves nothing over the menu for the test's first click to
            // land on.
            Assert.True(TheStart.RunUntil(() => Dialog<LoginBonusDialog>() == null && DialogBase.DialogStack.Count == 0));
            return (MenuScene)Scene;
        }

        static PresentNode[] Presents(ReceiveBoxDialog box)
        {
            // The list view keeps row objects with no present in them; these are left out so the
            // counts are of presents only.
            return box.GetComponentsInChildren<PresentNode>().Where(n => !n.IsEmpty()).ToArray();
        }

        static ReceiveBoxDialog OpenPresents(MenuScene menu, int count)
        {
            menu.OnMailClick();
            ReceiveBoxDialog box = null;
            // Waits for exactly count rows, so an earlier, shorter draw of the list does not
            // satisfy the wait.
            Assert.True(TheStart.RunUntil(() => (box = Dialog<ReceiveBoxDialog>()) != null && Presents(box).Length == count));
            return box;
        }

        static void Press(Component root, string path)
        {
            // Invoking onClick directly ignores the button's interactable state, so a refusal is
            // checked by reading that state instead.
            root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
        }

        static string Warning()
        {
            WarningDialog warning = null;
            Assert.True(TheStart.RunUntil(() => (warning = Dialog<WarningDialog>()) != null));
            // Fails the test if no warning opens within the wait.
            return TextOf(warning, "message");
        }

        static void CloseWarning()
        {
            // Precondition: a warning is open; with none, the next line throws.
            WarningDialog warning = Dialog<WarningDialog>();
            warning.OnClickOk();
            // Unity's == makes the kept reference compare equal to null once the dialog is
            // destroyed, so this waits for the close.
            Assert.True(TheStart.RunUntil(() => warning == null));
        }

        [Fact]
        public void PresentsTheServerGrantsAreReceivedOneThenAllAndTheBadgeClears()
        {
            MenuScene menu = BootToMenu();
            // The badge is on before the box is opened and, below, clears only after it closes.
            Assert.True(TheStart.RunUntil(() => menu.transform.Find("mailPresentBox").gameObject.activeSelf));
            // Taken before any receive, so the rise below is only what the presents add.
            int gold = PlayerData.Instance.GetPlayer().GetHaveGold();

            // The start-dash pack a new player finds, and the day's login bonus (1000 gold).
            ReceiveBoxDialog box = OpenPresents(menu, 2);
            Assert.Equal("2/200", TextOf(box, "ReceiveCountText"));
            Assert.Equal("A gift from the team", TextOf(Presents(box)[0], "messageText"));
            Assert.StartsWith("Start dash pack x 1", TextOf(Presents(box)[0], "rewardText"));
            Assert.StartsWith("Gold x 1000", TextOf(Presents(box)[1], "rewardText"));

            // Receiving one shows its reward in a warning before the list reloads.
            Press(Presents(box)[0], "button_Receive");
            Assert.StartsWith("Start dash pack x 1", Warning());
            CloseWarning();
            // The reload lists the one left, in place of the rows drawn before.
            Assert.True(TheStart.RunUntil(() => box.GetComponentsInChildren<PresentNode>(true).Length == 5 && Presents(box).Length == 1));
            // The pack reached the server, not only the phone's list.
            Assert.Equal(1, ServerPlayer().Item(StartDashGift));

            box.OnClickAllReceive();
            // The count is of the presents received by this press, here only the gold left.
            Assert.Equal("1 item(s) received.", Warning());
            CloseWarning();
            Assert.True(TheStart.RunUntil(() => box.transform.Find("NoPresent").gameObject.activeSelf));
            Assert.Equal("Your inbox is empty.", TextOf(box, "NoPresent/Text"));
            // With nothing left, receive-all is turned off.
            Assert.False(box.transform.Find("AllReceiveBtn").GetComponent<Button>().interactable);

            box.OnClickClose();
            Assert.True(TheStart.RunUntil(() => box == null && !menu.transform.Find("mailPresentBox").gameObject.activeSelf));
            // Only the 1000 gold of the bonus lands; the pack adds no gold.
            Assert.Equal(gold + 1000, PlayerData.Instance.GetPlayer().GetHaveGold());
            // The menu's coin text follows the new total once the box closes.
            Assert.Equal((gold + 1000).ToString(), menu.m_HaveCoinText.text);
        }

        [Fact]
        public void APresentOverItsLimitStaysAndTheReplysNIsShown()
        {
            MenuScene menu = BootToMenu();
            // The player already holds a start-dash pack, whose hard limit is 1.
            lock (TheStart.Server.Game)
            {
                ServerPlayer().Items[StartDashGift] = 1;
            }

            ReceiveBoxDialog box = OpenPresents(menu, 2);
            Press(Presents(box)[0], "button_Receive");
            Assert.Equal("Start dash pack x 1\n could not be received: it is over the limit.", Warning());
            CloseWarning();
            // A refused receive leaves both presents listed.
            Assert.True(TheStart.RunUntil(() => Presents(box).Length == 2));

            box.OnClickAllReceive();
            // Receive-all still takes what fits and names the ones left behind.
            Assert.Equal("1 item(s) received. Those over the limit stay in the inbox.", Warning());
            CloseWarning();
            Assert.True(TheStart.RunUntil(() => Presents(box).Length == 1));
            Assert.Equal("A gift from the team", TextOf(Presents(box)[0], "messageText"));
            // Still 1: the refused pack did not raise the count to 2.
            Assert.Equal(1, ServerPlayer().Item(StartDashGift));
        }

        [Fact]
        public void ReachedAchievementsAreReceivedWithTheirItemsetAndTheOthersShowProgress()
        {
            MenuScene menu = BootToMenu();
            // Receiving both presents reaches "Receive 2 presents today"; entering the menu reached "Log in today".
            ReceiveBoxDialog box = OpenPresents(menu, 2);
            box.OnClickAllReceive();
            Warning();
            CloseWarning();
            box.OnClickClose();
            Assert.True(TheStart.RunUntil(() => box == null && menu.transform.Find("achievementPresentBox").gameObject.activeSelf));

            menu.OnMissionClick();
            AchievementDialog missions = null;
            // Empty row objects are left out, as for the presents.
            Func<AchievementNode[]> rows = () => missions.GetComponentsInChildren<AchievementNode>().Where(n => !n.IsEmpty()).ToArray();
            Assert.True(TheStart.RunUntil(() => (missions = Dialog<AchievementDialog>()) != null && rows().Length == 4));
            Assert.Equal(new[] { "Log in today", "Receive 2 presents today", "Clear 3 quests today", "Level up a unit 1 time today" },
                rows().Select(n => TextOf(n, "Text")));
            Assert.True(missions.transform.Find("Effect0").gameObject.activeSelf);
            // A mission not reached yet shows its progress on its button in place of a receive.
            Assert.Equal("0/3", TextOf(rows()[2], "NoReceive/Button/Text"));

            // A mission not reached yet shows its progress; pressing that does nothing.
            Press(rows()[2], "NoReceive/Button");
            // Gives a warning enough frames to appear if the press had sent anything.
            TheStart.Frames(30);
            Assert.Null(Dialog<WarningDialog>());

            int candy = ServerPlayer().Item(StaminaCandy);
            Press(rows()[0], "Receive/Button");
            Assert.Equal("Stamina candy x 1\n received.", Warning());
            // Checked before the warning closes: the server has already answered by the time the
            // warning shows.
            Assert.Equal(candy + 1, ServerPlayer().Item(StaminaCandy));
            CloseWarning();
            // The received mission leaves the list while the view keeps its 5 row objects.
            Assert.True(TheStart.RunUntil(() => rows().Length == 3 && missions.GetComponentsInChildren<AchievementNode>(true).Length == 5));
            Assert.Equal("Receive 2 presents today", TextOf(rows()[0], "Text"));

            // The tab of the achievements that open features lists them with their progress.
            missions.OnClickTab(1);
            // Tab 1 holds four rows of its own, so the wait is for that list, not the first tab's.
            Assert.True(TheStart.RunUntil(() => rows().Length == 4));
            Assert.Equal("Level-up fusion", TextOf(rows()[0], "Reward/Text"));
            Assert.Equal("0/1", TextOf(rows()[0], "NoReceive/Button/Text"));
        }

        [Fact]
        public void TheFriendListWithoutASignInShowsTheLoginNoticeAndARefusedLoginSendsNothing()
        {
            MenuScene menu = BootToMenu();
            menu.OnSocialClick();
            FriendListDialog friends = null;
            // Without a sign-in only the login notice shows; the friend actions, search and list
            // stay hidden.
            Assert.True(TheStart.RunUntil(() => (friends = Dialog<FriendListDialog>()) != null && friends.transform.Find("noLoginObj").gameObject.activeSelf));
            Assert.False(friends.transform.Find("friendActionObj").gameObject.activeSelf);
            Assert.False(friends.transform.Find("searchObj").gameObject.activeSelf);
            Assert.False(friends.transform.Find("listView").gameObject.activeSelf);

            friends.OnFacebookLoginClick();
            // An empty request queue once the login ends shows that a refused login sent nothing.
            Assert.True(TheStart.RunUntil(() => FacebookManager.Instance.IsEnd && ApiConnector.Instance.GetRequestCount() == 0));
            Assert.False(FacebookManager.Instance.IsLogined);
            // The server keeps no Facebook id for this account.
            Assert.Equal("", ServerPlayer().FacebookId);
            Assert.True(friends.transform.Find("noLoginObj").gameObject.activeSelf);
        }

        [Fact]
        public void AFacebookIdOfAnotherPlayerAnswers521AndTheInheritingDialogKeepsTheDeviceData()
        {
            MenuScene menu = BootToMenu();
            // Another phone linked this Facebook account first.
            const string fb = "fb-socialjobs";
            // A new id each run, so the other account is always a fresh player on the shared
            // server.
            string other = "other-" + Guid.NewGuid().ToString("N");
            lock (TheStart.Server.Game)
            {
                // Links fb to the other account directly on the server, as that phone's own
                // request would.
                TheStart.Server.Game.Call("facebookSet", other, new Dictionary<string, object>(),
                    new Dictionary<string, object> { { "f", fb }, { "s", 0L }, { "t", "" } }, TheStart.Server.Game.Now());
            }

            // The sign-in stand-in never logs in: the test stands in for the one that did, then sends what
            // FriendListDialog.OnFacebookLoginCallback sends after a login (facebookSet, s 0).
            typeof(FacebookManager).GetField("myInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(FacebookManager.Instance, new FacebookInfo { Id = fb });
            // Set only once the first request's callback runs, which the 521 holds back until the
            // choice is made.
            bool linked = false;
            // fb already belongs to the other account, so the server answers this with 521.
            ApiConnector.Instance.AddConnection(new FacebookSetConnection(menu.m_UI_Canvas.transform, result => linked = true, fb, 0, FacebookManager.Instance.UserAccessToken));

            // 521: the dialog asks facebookGet and shows both accounts.
            InheritingDialog inheriting = null;
            // A filled fbUserId means facebookGet has answered.
            Assert.True(TheStart.RunUntil(() => (inheriting = Dialog<InheritingDialog>()) != null && TextOf(inheriting, "fbUserId") != ""));
            Assert.Equal(TheStart.Server.Game.Player(other).UserId.ToString(), TextOf(inheriting, "fbUserId"));
            Assert.Equal(ServerPlayer().UserId.ToString(), TextOf(inheriting, "nowUserId"));
            // The other account's progress is shown too, not only its id.
            Assert.NotEqual("", TextOf(inheriting, "facebookQuestStageText"));

            // Keep the device data; "return" on the confirmation sends nothing and leaves the choice open.
            inheriting.OnClickTerminalData();
            Assert.Equal("The data linked to Facebook will be replaced.", Warning());
            // Cancel closes only the confirmation; the choosing dialog stays open.
            Dialog<WarningDialog>().OnClickCancel();
            Assert.True(TheStart.RunUntil(() => Dialog<WarningDialog>() == null));
            // Nothing was sent: the link is still with the other account.
            Assert.Equal(fb, TheStart.Server.Game.Player(other).FacebookId);

            inheriting.OnClickTerminalData();
            Warning();
            // OK this time confirms the replacement.
            CloseWarning();
            // facebookSet with s 1 moves the link to this phone; the first request's callback then runs.
            Assert.True(TheStart.RunUntil(() => inheriting == null && linked));
            Assert.Equal(fb, ServerPlayer().FacebookId);
            // The link is moved, not copied: the other account no longer holds fb.
            Assert.Equal("", TheStart.Server.Game.Player(other).FacebookId);
        }
    }
}
