using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    [Collection("PlayerLoop")]
    public class PvPJobsTests
    {
        readonly ITestOutputHelper output;
        readonly List<string> errors = new List<string>();
        public PvPJobsTests(ITestOutputHelper output) { this.output = output; }

        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        void Dump(GameObject go, int depth)
        {
            var line = new string(' ', depth * 2) + go.name;
            var components = go.GetComponents<Component>().Where(c => c != null && !(c is Transform)).ToArray();
            if (components.Length > 0) line += " [" + string.Join(", ", components.Select(c => c.GetType().Name)) + "]";
            foreach (Text text in components.OfType<Text>()) line += " \"" + text.text + "\"";
            output.WriteLine(line);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) Dump(child.gameObject, depth + 1);
        }

        [Fact]
        public void Explore()
        {
            TheStart.Boot();
            Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack); });
            Assert.True(TheStart.RunUntil(() => Active<TitleScene>() != null && Active<TitleScene>().gameObject.activeSelf, 2000));
            TheStart.RunUntil(() => false, 300);
            Active<TitleScene>().GoToMenu();
            Assert.True(TheStart.RunUntil(() => Active<MenuScene>() != null, 2000));
            TheStart.RunUntil(() => false, 300);
            Active<MenuScene>().OnQuestClick();
            Assert.True(TheStart.RunUntil(() => Active<QuestTopDialog>() != null, 500));
            TheStart.RunUntil(() => false, 60);
            Active<QuestTopDialog>().OnPvPClick();
            bool ok = TheStart.RunUntil(() => Active<PvPScene>() != null, 1000);
            TheStart.RunUntil(() => false, 300);
            foreach (var e in errors.Select(e => string.Join("\n", e.Split('\n').Take(4))).Distinct()) output.WriteLine(e);
            output.WriteLine("pvp scene: " + ok);
            Active<PvPScene>().OnClickPvPInfo();
            TheStart.RunUntil(() => false, 60);
            Report();
            Dump(Active<PvPScene>().gameObject, 0);
            Active<PvPInformationDialog>().OnHideClick();
            TheStart.RunUntil(() => false, 60);
            Active<PvPScene>().OnClickAdmission();
            TheStart.RunUntil(() => false, 60);
            Report();
            Dump(Active<PvPScene>().gameObject, 0);
            Active<PvPPrepareDialog>().OnStartBattleStageClick("BattleStageScene");
            TheStart.RunUntil(() => false, 400);
            Report();
            Dump(Active<SceneManager>().gameObject, 0);
        }

        void Report()
        {
            foreach (var e in errors.Select(e => string.Join("\n", e.Split('\n').Take(4))).Distinct()) output.WriteLine(e);
            errors.Clear();
        }
    }
}
