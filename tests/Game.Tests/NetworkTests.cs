using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The JSON and network layer as ApiConnector joins it: the encrypted exchange and its player block.</summary>
    public class NetworkTests
    {
        [Fact]
        public void AReplyIsDecryptedItsPlayerLandsAndItsKeyEncryptsTheNextRequest()
        {
            TheStart.BootToTitle();
            string uuid = PlayerData.Instance.GetUserAccount().GetUUID();
            GameServer.PlayerState onServer = TheStart.Server.Game.Player(uuid);

            // The reply was decrypted: its `result.p` is on PlayerData's Player, and its key is the client's now.
            Assert.Equal(onServer.Stamina, PlayerData.Instance.GetPlayer().GetStamina());
            string key = ApiConnector.Instance.GetEncryptionKey();
            Assert.NotEqual(GameServer.Server.InitialKey, key);

            // The next request goes out with that key, and its reply hands over another.
            onServer.Stamina = 2;
            ((TitleScene)TheStart.Scene).GoToMenu();
            Assert.True(TheStart.RunUntil(() => PlayerData.Instance.GetPlayer().GetStamina() == 2));
            Assert.NotEqual(key, ApiConnector.Instance.GetEncryptionKey());
        }

        [Fact]
        public void BuildFromStringGivesNullForTextThatIsNotJson()
        {
            Assert.Null(PEJson.JsonUtil.BuildFromString<GameConfig>("{not json"));
            Assert.NotNull(PEJson.JsonUtil.BuildFromString<GameConfig>("{\"bgmVolume\": 0.5}"));
        }
    }
}
