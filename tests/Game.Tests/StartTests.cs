using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: SceneManager's first scene and the game's singletons.</summary>
    public class StartTests
    {
        static GameObject SceneUnder(SceneManager manager, string name)
        {
            foreach (Transform child in manager.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }
            return null;
        }

        [Fact]
        public void SceneManagerKeepsTheStartSceneInactiveUntilItsPreloadEnds()
        {
            TheStart.Boot();
            // MenuScene preloads assets through the ApiConnector's queue before it may run.
            SceneManager.Instance.StartScenePath = "MenuScene";

            Assert.True(TheStart.RunUntil(() => SceneUnder(SceneManager.Instance, "MenuScene") != null));
            GameObject scene = SceneUnder(SceneManager.Instance, "MenuScene");
            Assert.False(scene.activeSelf);

            Assert.True(TheStart.RunUntil(() => scene.activeSelf));
            Assert.Same(scene.GetComponent<MenuScene>(), SceneBase.GetNowScene());
        }

        [Fact]
        public void ASecondSingletonDestroysItselfAndTheFirstStays()
        {
            TheStart.Boot();
            PlayerLoop.RunFrame();
            FadeManager first = FadeManager.Instance;
            Assert.NotNull(first);

            FadeManager second = new GameObject("FadeManager2").AddComponent<FadeManager>();
            PlayerLoop.RunFrame();

            Assert.True(second == null);
            Assert.Same(first, FadeManager.Instance);
        }
    }
}
