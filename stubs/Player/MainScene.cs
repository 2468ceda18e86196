// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: the scene
// "Main" as the Unity editor would have saved it. It holds the objects that Boot expects and that
// Boot.Reboot tears down before Application.LoadLevel("Main") builds them again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PlayerHost
{
    public static class MainScene
    {
        /// <summary>One object of the scene: its path, its components by type name, and member=value settings.</summary>
        sealed class Row
        {
            public readonly string Path, Components;
            public readonly string[] Settings;
            public Row(string path, string components, params string[] settings) { Path = path; Components = components; Settings = settings; }
        }

        // A setting `member=value` sets a field or property (any access) of the first component of the row
        // that has it (`a.b`: member b of the [Serializable] object in its field a); `@path` is the object at
        // that path (or its component of the member's type, or for a list or array a comma-separated list of
        // such); `active=` and `tag=` apply to the object itself.
        // Every singleton has an object of its own, since RemoveInstance destroys the whole object.
        // Not here: TimeKeeper makes itself (root "/TimeKeeper", kept across loads) on first use, so a copy in
        // the scene would survive Reboot's LoadLevel next to the new one; the EventSystem and the scenes are
        // made by SceneManager.
        static readonly Row[] Layout =
        {
            //      object path                                   components                            settings
            new Row("Main Camera",                                "Camera ColorCorrectionCurves",       "tag=MainCamera"),
            new Row("Main Camera/NotImageEffectCamera",           "Camera"),
            new Row("Boot",                                       "Boot"),
            // GameSystem.Start finds AudioManager with GetComponentInChildren; the EventSystem is put under it.
            new Row("GameSystem",                                 "GameSystem"),
            new Row("GameSystem/AudioManager",                    "AudioManager"),
            // Its players, one for each id AudioPlayer.PlayBGM/PlaySe2D/PlayVoice2D names by default.
            new Row("GameSystem/AudioManager/BGM",                "AudioSource AudioPlayer",            "m_AudioPlayerType=BGM", "m_ID=BGM", "m_AudioSource=@GameSystem/AudioManager/BGM"),
            new Row("GameSystem/AudioManager/Se2D",               "AudioSource AudioPlayer",            "m_AudioPlayerType=Se2D", "m_ID=Se2D", "m_AudioSource=@GameSystem/AudioManager/Se2D"),
            new Row("GameSystem/AudioManager/Voice2D",            "AudioSource AudioPlayer",            "m_AudioPlayerType=Voice2D", "m_ID=Voice2D", "m_AudioSource=@GameSystem/AudioManager/Voice2D"),
            // The scene prefabs are put under the SceneManager's object.
            new Row("SceneManager",                               "SceneManager",                       "StartScenePath=BootScene"),
            new Row("FadeManager",                                "Canvas GraphicRaycaster FadeManager", "m_FadeImage=@FadeManager/FadeImage", "m_GraphicRaycaster=@FadeManager"),
            new Row("FadeManager/FadeImage",                      "Image"),
            new Row("ResourceLoader",                             "ResourceLoader"),
            new Row("AtlasManager",                               "AtlasManager"),
            new Row("AssetBundleManager",                         "AssetBundleManager"),
            new Row("AssetBundleLoader",                          "AssetBundleLoader"),
            // ApiConnector/HttpConnector.Initialize look for "Network", FacebookManager for "Facebook", by GameObject.Find.
            new Row("NetworkSystem",                              "NetworkSystem",                      "apiConnector=@NetworkSystem/Network", "httpConnector=@NetworkSystem/Network", "facebookManager=@NetworkSystem/Facebook"),
            new Row("NetworkSystem/Network",                      "ApiConnector HttpConnector"),
            new Row("NetworkSystem/Facebook",                     "FacebookManager"),
            new Row("NotificationObserver",                       "NotificationObserver"),
            new Row("StaminaManager",                             "StaminaManager"),
            new Row("BackplateManager",                           "BackplateManager",                   "m_BackplateImage=@BackplateManager/Backplate"),
            new Row("BackplateManager/Backplate",                 "Image"),
            new Row("CameraManager",                              "CameraManager",                      "m_MainCamera=@Main Camera", "m_MainCameraColorCorrectionCurves=@Main Camera", "m_NotImageEffectCamera=@Main Camera/NotImageEffectCamera"),
            // One effect object per ConnectionEffectType value except None, in the enum's order.
            new Row("ConnectionEffectManager",                    "Canvas ConnectionEffectManager",     "TouchController=@ConnectionEffectManager/TouchController",
                    "m_ConnectionEffectObjectList=@ConnectionEffectManager/NowLoadingText,@ConnectionEffectManager/Saving,@ConnectionEffectManager/Connecting,@ConnectionEffectManager/Effect_loading,@ConnectionEffectManager/Effect_loading_indicator"),
            new Row("ConnectionEffectManager/TouchController",    "Image",                              "active=false"),
            new Row("ConnectionEffectManager/NowLoadingText",     "Text",                               "active=false", "text=Now Loading"),
            new Row("ConnectionEffectManager/Saving",             "Text",                               "active=false", "text=Saving"),
            new Row("ConnectionEffectManager/Connecting",         "Text",                               "active=false", "text=Connecting"),
            new Row("ConnectionEffectManager/Effect_loading",     "Text",                               "active=false", "text=Loading"),
            new Row("ConnectionEffectManager/Effect_loading_indicator", "Text",                         "active=false", "text=Loading"),
            new Row("TutorialManager",                            "TutorialManager"),
            // Starts the ads service.
            new Row("ExternalCore",                               "DraneLin._ExternalCore"),
            new Row("DragonSummonerSystem",                       "DragonSummonerSystem"),
            new Row("ScreenShakeManager",                         "ScreenShakeManager"),
            new Row("UnitParametersManager",                      "UnitParametersManager"),
            // The passive skills' table (PassiveSkillValue), levels 1 to 4. Killers and the critical, attack and defense
            // boosts are full multipliers (1.0 no change); critical healing heals that share of a critical's damage and
            // hastings adds that many seconds to each skill gauge; the strikes' hit probabilities are percents (rolled 1 to
            // 99), their durations and the poison's interval seconds, its damage scale the share of the attack a tick deals.
            new Row("BattleStageInfoManager",                     "BattleStageInfoManager",
                    "_PassiveSkillValue.m_KillerLv1=1.25", "_PassiveSkillValue.m_KillerLv2=1.5", "_PassiveSkillValue.m_KillerLv3=1.75", "_PassiveSkillValue.m_KillerLv4=2",
                    "_PassiveSkillValue.m_CriticalHealingLv1=0.1", "_PassiveSkillValue.m_CriticalHealingLv2=0.2", "_PassiveSkillValue.m_CriticalHealingLv3=0.3", "_PassiveSkillValue.m_CriticalHealingLv4=0.4",
                    "_PassiveSkillValue.m_CriticalHastingsStrikeLv1=1", "_PassiveSkillValue.m_CriticalHastingsStrikeLv2=2", "_PassiveSkillValue.m_CriticalHastingsStrikeLv3=3", "_PassiveSkillValue.m_CriticalHastingsStrikeLv4=4",
                    "_PassiveSkillValue.m_CriticalBoostLv1=1.1", "_PassiveSkillValue.m_CriticalBoostLv2=1.2", "_PassiveSkillValue.m_CriticalBoostLv3=1.3", "_PassiveSkillValue.m_CriticalBoostLv4=1.4",
                    "_PassiveSkillValue.m_AttackBoostLv1=1.1", "_PassiveSkillValue.m_AttackBoostLv2=1.2", "_PassiveSkillValue.m_AttackBoostLv3=1.3", "_PassiveSkillValue.m_AttackBoostLv4=1.4",
                    "_PassiveSkillValue.m_DefenseBoostLv1=1.1", "_PassiveSkillValue.m_DefenseBoostLv2=1.2", "_PassiveSkillValue.m_DefenseBoostLv3=1.3", "_PassiveSkillValue.m_DefenseBoostLv4=1.4",
                    "_PassiveSkillValue.m_HitProbabilityPoisonStrikeLv1=10", "_PassiveSkillValue.m_HitProbabilityPoisonStrikeLv2=20", "_PassiveSkillValue.m_HitProbabilityPoisonStrikeLv3=30", "_PassiveSkillValue.m_HitProbabilityPoisonStrikeLv4=40",
                    "_PassiveSkillValue.m_HitProbabilityFreezeStrikeLv1=10", "_PassiveSkillValue.m_HitProbabilityFreezeStrikeLv2=20", "_PassiveSkillValue.m_HitProbabilityFreezeStrikeLv3=30", "_PassiveSkillValue.m_HitProbabilityFreezeStrikeLv4=40",
                    "_PassiveSkillValue.m_HitProbabilityWeakStrikeLv1=10", "_PassiveSkillValue.m_HitProbabilityWeakStrikeLv2=20", "_PassiveSkillValue.m_HitProbabilityWeakStrikeLv3=30", "_PassiveSkillValue.m_HitProbabilityWeakStrikeLv4=40",
                    "_PassiveSkillValue.m_HitProbabilityKnockbackStrikeLv1=10", "_PassiveSkillValue.m_HitProbabilityKnockbackStrikeLv2=20", "_PassiveSkillValue.m_HitProbabilityKnockbackStrikeLv3=30", "_PassiveSkillValue.m_HitProbabilityKnockbackStrikeLv4=40",
                    "_PassiveSkillValue.m_DurationPoisonStrikeLv1=2", "_PassiveSkillValue.m_DurationPoisonStrikeLv2=3", "_PassiveSkillValue.m_DurationPoisonStrikeLv3=4", "_PassiveSkillValue.m_DurationPoisonStrikeLv4=5",
                    "_PassiveSkillValue.m_DurationFreezeStrikeLv1=2", "_PassiveSkillValue.m_DurationFreezeStrikeLv2=3", "_PassiveSkillValue.m_DurationFreezeStrikeLv3=4", "_PassiveSkillValue.m_DurationFreezeStrikeLv4=5",
                    "_PassiveSkillValue.m_DurationWeakStrikeLv1=2", "_PassiveSkillValue.m_DurationWeakStrikeLv2=3", "_PassiveSkillValue.m_DurationWeakStrikeLv3=4", "_PassiveSkillValue.m_DurationWeakStrikeLv4=5",
                    "_PassiveSkillValue.m_DamageIntervalPoisonStrikeLv1=1", "_PassiveSkillValue.m_DamageIntervalPoisonStrikeLv2=1", "_PassiveSkillValue.m_DamageIntervalPoisonStrikeLv3=1", "_PassiveSkillValue.m_DamageIntervalPoisonStrikeLv4=1",
                    "_PassiveSkillValue.m_DamageScalePoisonStrikeLv1=0.1", "_PassiveSkillValue.m_DamageScalePoisonStrikeLv2=0.2", "_PassiveSkillValue.m_DamageScalePoisonStrikeLv3=0.3", "_PassiveSkillValue.m_DamageScalePoisonStrikeLv4=0.4"),
            new Row("SystemUICanvas",                             "Canvas SystemUICanvasManager",       "systemUICanvas=@SystemUICanvas", "commonParent=@SystemUICanvas/Common", "systemDialogParent=@SystemUICanvas/SystemDialog"),
            new Row("SystemUICanvas/Common",                      ""),
            new Row("SystemUICanvas/SystemDialog",                ""),
        };

        /// <summary>
        /// A development build (`--debug`): Boot's inspector list also makes the debug overlay and the
        /// operators' information panel, as the game's development scene lists them.
        /// </summary>
        public static bool DevelopmentBuild;
        static readonly string[] DevelopmentPrefabs = { "Prefabs/Debug/DebugSystem", "Prefabs/Debug/DevelopmentInfo" };

        static Assembly game;
        static bool gameLoaded;

        /// <summary>The game's assembly, by name: many of its classes are not in the build yet.</summary>
        public static Assembly GameAssembly
        {
            get
            {
                if (!gameLoaded)
                {
                    gameLoaded = true;
                    try { game = Assembly.Load("Game"); } catch (Exception e) { Console.WriteLine("Main: assembly Game not loaded: " + e.Message); }
                }
                return game;
            }
        }

        public static Type GameType(string name)
        {
            return GameAssembly == null ? null : GameAssembly.GetType(name);
        }

        /// <summary>A component type by simple name: the game's own first, then the engine stand-in's.</summary>
        static Type ComponentType(string name)
        {
            Type type = GameType(name) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsPublic);
            return type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
        }

        /// <summary>Builds "Main": components go on inactive objects; activating the roots at the end runs Awake.</summary>
        public static void Build()
        {
            var objects = new Dictionary<string, GameObject>();
            var components = new Dictionary<string, List<Component>>();
            var incomplete = new HashSet<string>();
            var reported = new HashSet<string>();
            foreach (Row row in Layout)
            {
                int slash = row.Path.LastIndexOf('/');
                var go = new GameObject(row.Path.Substring(slash + 1));
                if (slash < 0) go.SetActive(false);
                else go.transform.SetParent(objects[row.Path.Substring(0, slash)].transform, false);
                objects[row.Path] = go;
                components[row.Path] = new List<Component>();
                foreach (string name in row.Components.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = ComponentType(name);
                    if (type == null)
                    {
                        if (reported.Add(name)) Console.WriteLine("Main: " + name + " is not in the build");
                        incomplete.Add(row.Path);
                        continue;
                    }
                    Component c = Reflect.AddComponent(go, type);
                    if (type.Assembly == GameAssembly) SerializerDefaults(c);
                    components[row.Path].Add(c);
                }
            }
            foreach (Row row in Layout)
                foreach (string setting in row.Settings)
                {
                    try { Apply(objects[row.Path], components[row.Path], setting, objects, !incomplete.Contains(row.Path)); }
                    catch (Exception e) { Console.WriteLine("Main: " + row.Path + " " + setting + ": " + Reflect.Describe(e)); }
                }
            if (DevelopmentBuild)
                foreach (Component boot in components["Boot"])
                {
                    Type type;
                    Action<object> set = Reflect.Setter(boot, "m_CreateGameObjectFullPathList", out type);
                    if (set != null) set(new List<string>(DevelopmentPrefabs));
                }
            foreach (Row row in Layout)
                if (row.Path.IndexOf('/') < 0) objects[row.Path].SetActive(true);
        }

        /// <summary>
        /// What Unity's serializer gives a component's serialized fields that the scene leaves empty: an empty
        /// list or array, an empty string, a new instance of a [Serializable] class. References stay null.
        /// </summary>
        static void SerializerDefaults(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft)
                             && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        static void Apply(GameObject go, List<Component> components, string setting, Dictionary<string, GameObject> objects, bool complete)
        {
            int eq = setting.IndexOf('=');
            string member = setting.Substring(0, eq), value = setting.Substring(eq + 1);
            if (member == "active") { go.SetActive(bool.Parse(value)); return; }
            if (member == "tag")
            {
                PropertyInfo tag = typeof(GameObject).GetProperty("tag");
                if (tag != null && tag.CanWrite) tag.SetValue(go, value);
                return;
            }
            foreach (Component c in components)
            {
                Type type;
                Action<object> set = Reflect.Setter(c, member, out type);
                if (set == null) continue;
                set(value.StartsWith("@") ? Resolve(value, type, objects) : Reflect.Convert(value, type));
                return;
            }
            if (complete) Console.WriteLine("Main: no member " + member + " on " + go.name);
        }

        /// <summary>"@a,@b" as the member type: a GameObject, a component on it, or a list/array of those.</summary>
        static object Resolve(string value, Type type, Dictionary<string, GameObject> objects)
        {
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            var items = value.Split(',').Select(p => ResolveOne(objects[p.Trim().Substring(1)], element ?? type)).ToList();
            if (element == null) return items[0];
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items) list.Add(item);
            return list;
        }

        static object ResolveOne(GameObject go, Type type)
        {
            if (type.IsInstanceOfType(go)) return go;
            if (type.IsInstanceOfType(go.transform)) return go.transform;
            return Reflect.GetComponent(go, type); // null when that type is not in the build: left unwired
        }
    }
}
