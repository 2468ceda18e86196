/*
 * Runs one battle stage. On start it reads the selected stage and quest type, then builds both
 * platoons, the spawn drop tables, the background, the two summoners and a mission-specific UI,
 * and finally sizes the world-space canvases to the camera. A status field drives play: the
 * mission intro moves it to Play, and Update runs base updates only while it is Play. A nested
 * pause manager combines user, system and debug flags to freeze unit animations and effects.
 * Static helpers send the battle result to the server, using per-side counters kept here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class BattleStageScene : SceneBase
{
	/// <summary>
	/// Current phase of the stage. Only SetStatus writes it, and IsSelectStatus compares against
	/// it. Update, pausing, summoner movement and summoner creation all branch on it.
	/// </summary>
	[SerializeField]
	private BattleStageSceneStatus m_BattleStageSceneStatus = BattleStageSceneStatus.None;
	
	/// <summary>
	/// Filled in StageSetting, outside PvP, with the passive skill types of the units in both
	/// platoons. Other code reads it through GetPassiveSkillTeamOrganizedData.
	/// </summary>
	[SerializeField]
	private PassiveSkillTeamOrganizedData m_PassiveSkillTeamOrganizedData = new PassiveSkillTeamOrganizedData();
	
	/// <summary>
	/// Ratio from canvas units to world units. It stays 1 until CanvasSetting computes it at the
	/// end of PostStart, so summoner creation and anything else that runs earlier sees 1.
	/// </summary>
	private float m_WorldSpaceCanvasScale = 1.0f;

	#region << 制御GameObject >>
	[SerializeField]
	private BattleStageMissionBehaviour m_BattleStageMissionBehaviour = null;
	[SerializeField]
	private BattleStageJudgmentBehaviour m_BattleStageJudgmentBehaviour = null;
	#endregion
	
	#region << UI GameObject >>
	[SerializeField]
	private Transform m_TopUI_Transform = null;
	[SerializeField]
	private Transform m_CenterUI_Transform = null;
	[SerializeField]
	private Transform m_BottomUI_Transform = null;
	[SerializeField]
	private Transform m_MiddleUI_Transform = null;
	[SerializeField]
	private Transform m_FrontUI_Transform = null;
	[SerializeField]
	private Transform m_PauseUI_Transform = null;
	#endregion
	
	[SerializeField]
	private GameObject m_HeroHPLowEffect = null;


	#region << ユニット生成用情報 >>
	/// <summary>
	/// Set in SetStageInformation from the user's unit manager for the current quest type; the
	/// enemy platoon below comes from the loaded stage info.
	/// </summary>
	[SerializeField]
	private UnitPlatoon m_PlayerUnitPlatoon = null;
	[SerializeField]
	private UnitPlatoon m_EnemyUnitPlatoon = null;
	#endregion
	
	[SerializeField]
	private BattleStageInfoContainer m_BattleStageInfoContainer = null;
	
	/// <summary>
	/// Stage-clear drops copied from the quest-start result. Stays null when that result or its
	/// stageDrop array is missing, and CreateSummonerUnit then attaches nothing.
	/// </summary>
	[SerializeField]
	private List<api_json.drop_item> stageDropItemList = null;
	/// <summary>
	/// One slot per spawn number, sized to the enemy unit count plus one; SetDropItemInfo decides
	/// which slots get a list.
	/// </summary>
	[SerializeField]
	private List<List<api_json.drop_item>> spawnDropItemListList;
	
	/// <summary>
	/// Taken from the parameterless GetBattleStageNum, not from the per-quest-type count that
	/// SetStageInformation uses as a list capacity.
	/// </summary>
	[SerializeField]
	private int m_BattleStageMaxNumber = 0;
	
	[SerializeField]
	private BattleUnit m_BossUnit = null;

	/// <summary>
	/// Assigned in Awake. The static ConnectResult, CallPvPResult and CallQuestResult read all
	/// scene data through it, so they need a live scene.
	/// </summary>
	public static BattleStageScene BattleStageSceneInstance = null;
	
	public BattleStageSceneStatus BattleStageSceneStatus
	{
		get { return m_BattleStageSceneStatus; }
	}
	
	public BattleStageSceneMissionType BattleStageSceneMissionType
	{
		get
		{
			// The container is null until SetStageInformation runs, so the mission type reads as
			// None before then.
			if (m_BattleStageInfoContainer == null) return BattleStageSceneMissionType.None;
			
			return m_BattleStageInfoContainer.MissionType;
		}
	}

	#region << ミニマップ関連 >>
	private List<Slider> EnemyBossPoint
	{
		// Like the other singleton shortcuts below, this reads the singleton's current value on
		// every access and keeps nothing here.
		get { return SingletonMonoBehaviour<BattleStageMiniMapBehaviour>.Instance.EnemyBossPoint; }
	}
	private Slider EnemySummonedGauge
	{
		get { return SingletonMonoBehaviour<BattleStageMiniMapBehaviour>.Instance.EnemySummonedGauge; }
	}
	#endregion

	private Transform InCanvasMainCameraTransform
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.InCanvasMainCameraTransform; }
	}
	private Transform UnitTrackingTransform
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitTrackingTransform; }
	}
	
	#region << カメラ移動制限Transform >>
	/// <summary>
	/// The camera limits are read live from the background singleton, and MainCameraMove compares
	/// only their local x before clamping to them.
	/// </summary>
	private Transform MainCameraLeftMoveLimit
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.MainCameraLeftMoveLimit; }
	}
	private Transform MainCameraRightMoveLimit
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.MainCameraRightMoveLimit; }
	}
	#endregion

	#region << ユニット移動制限Transform >>
	private Transform UnitLeftMoveLimit
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit; }
	}
	private Transform UnitRightMoveLimit
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitRightMoveLimit; }
	}
	#endregion

	private Transform PlayerSummonerStartTransform
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.PlayerSummonerStartTransform; }
	}
	private Transform EnemySummonerStartTransform
	{
		get { return SingletonMonoBehaviour<BattleStageBackground>.Instance.EnemySummonerStartTransform; }
	}
	
	public float WorldSpaceCanvasScale
	{
		get { return m_WorldSpaceCanvasScale; }
	}
	
	/// <summary>
	/// Reads the timer singleton; StageSetting sets the initial value and ToContinue adds to it
	/// through the same singleton.
	/// </summary>
	public float TimeLeft
	{
		get { return SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance.TimeLeft; }
	}
	
	#region << CanvasUI関連 >>
	public Transform TopUI_Transform
	{
		get { return m_TopUI_Transform; }
	}

	public Transform CenterUI_Transform
	{
		get { return m_CenterUI_Transform; }
	}
	
	public Transform BottomUI_Transform
	{
		get { return m_BottomUI_Transform; }
	}

	public Transform FrontUI_Transform
	{
		get { return m_FrontUI_Transform; }
	}

	public Transform PauseUI_Transform
	{
		get { return m_PauseUI_Transform; }
	}
	#endregion

	public GameObject HeroHPLowEffect
	{
		get
		{
			return m_HeroHPLowEffect;
		}
	}
	
	public string PlayerSummonerUnitName
	{
		get
		{
			// When the stage info gives no override name (null or empty), the name falls back to
			// the prefab of the platoon's own summoner.
			if (string.IsNullOrEmpty((m_BattleStageInfoContainer.PlayerPrefabName))) {
				return m_PlayerUnitPlatoon.SummonerUnitContainer.UnitBaseRecord._UnitPrefabName;
			}

			return m_BattleStageInfoContainer.PlayerPrefabName;
		}
	}
	
	public string EnemySummonerUnitName
	{
		get
		{
			if (string.IsNullOrEmpty((m_BattleStageInfoContainer.EnemyPrefabName))) {
				return m_EnemyUnitPlatoon.SummonerUnitContainer.UnitBaseRecord._UnitPrefabName;
			}

			return m_BattleStageInfoContainer.EnemyPrefabName;
		}
	}
	
	public UnitContainer PlayerSummonerUnitContainer
	{
		get
		{
			return m_PlayerUnitPlatoon.SummonerUnitContainer;
		}
	}
	
	public UnitContainer[] PlayerSpawnUnitContainerArray
	{
		get
		{
			return m_PlayerUnitPlatoon.BattleUnitContainerArray;
		}
	}
	
	public UnitContainer EnemySummonerUnitContainer
	{
		get
		{
			return m_EnemyUnitPlatoon.SummonerUnitContainer;
		}
	}
	
	public UnitContainer[] EnemySpawnUnitContainerArray
	{
		get
		{
			return m_EnemyUnitPlatoon.BattleUnitContainerArray;
		}
	}

	public BattleStageInfoContainer BattleStageInfoContainer
	{
		get
		{
			return m_BattleStageInfoContainer;
		}
	}
	
	public List<api_json.drop_item> StageDropItemList
	{
		get { return stageDropItemList; }
	}

	public List<List<api_json.drop_item>> SpawnDropItemListList
	{
		get { return spawnDropItemListList; }
	}

	public int BattleStageMaxNumber
	{
		get
		{
			return m_BattleStageMaxNumber;
		}
	}
	
	public BattleUnit BossUnit
	{
		get
		{
			return m_BossUnit;
		}
	}
	public bool IsTutorialMode
	{
		get { return BattleStageSceneMissionType.MissionTutorial == BattleStageSceneMissionType; }
	}
	public bool IsPvPMode
	{
		// PvP is recognised either by quest type or by the ReadyBattle mission, so a ReadyBattle
		// stage counts as PvP whatever its quest type.
		get { return CurrentQuestType == QuestType.PvP || BattleStageSceneMissionType.MissionReadyBattle == BattleStageSceneMissionType; }
	}
	public bool IsBossKnockDownMode
	{
		// Tutorial counts as a boss knock-down mission too, so SetBossUnit also wires the boss HP
		// gauge there.
		get { return BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefeatBoss || BattleStageSceneMissionType.MissionTutorial == BattleStageSceneMissionType; }
	}
	
	public bool IsDropItemEnable
	{
		// Drops are off in tutorial and in anything IsPvPMode treats as PvP.
		get { return (!IsTutorialMode && !IsPvPMode); }
	}

	// 自動化モードを起動中か
	public bool IsAutoPlay
	{
		// False when no auto-control UI instance exists.
		get { return SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance != null && SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.IsAutoContorl(); }
	}

	/// <summary>
	/// This and the next three timing values, apart from the continue time, are passed unchanged to
	/// ShowJudgmentObjectUI, both at stage start and on continue.
	/// </summary>
	[SerializeField]
	private float m_SlowIntervalTime = 0.0f;
	
	/// <summary>
	/// Seconds added to the remaining time by ToContinue.
	/// </summary>
	[SerializeField]
	private float m_ContinueAddTimeLeft = 0.0f;
	
	[SerializeField]
	private float m_SlowTimeScale = 0.0f;
	
	[SerializeField]
	private float m_ReturnTimeScaleIntervalTime = 0.0f;
		
	[SerializeField]
	private float m_WaitIntervalTime = 0.0f;
	
	[SerializeField]
	private float m_UnitTopHPGaugeShowTime = 2.0f;
	public float UnitTopHPGaugeShowTime
	{
		get { return m_UnitTopHPGaugeShowTime; }
	}
	#region << ミッションクリア時に使用する変数 >>
	/// <summary>
	/// Where CreateSummonerUnit puts the recreated player summoner when the status is Continue; it
	/// has to be set before that call.
	/// </summary>
	public Vector3 ContinuePosition
	{
		get;
		set;
	}
	#endregion
	
	#region << プレイヤー入力に関する変数群 >>
	/// <summary>
	/// Last movement request. Only InputPlayerSummonerUnitMove writes it, and nothing in this class
	/// clears it. PlayerSummonerUnitMove therefore repeats the same move every frame until a
	/// different value, such as None, is passed in.
	/// </summary>
	private InputPlayerMoveControlType m_InputPlayerMoveControlType = InputPlayerMoveControlType.None;
	#endregion

	[SerializeField]
	private Vector3 m_CameraMoveValue = Vector3.zero;
	/// <summary>
	/// Reading consumes the value. The getter returns the camera step from the latest
	/// MainCameraMove and zeros it, so a second read before the next move gets Vector3.zero.
	/// </summary>
	public Vector3 CameraMoveValue
	{
		get
		{
			Vector3 ret = m_CameraMoveValue;
			m_CameraMoveValue = Vector3.zero;

			return ret;
		}
	}
	
	public float PlayerSummonerUnitScreenX
	{
		get
		{
			if (null == m_MainCamera) return 0.0f;
			if (null == PlayerSummonerUnit) return 0.0f;
			
			// Scales the canvas-local position by the canvas scale, the same space MainCameraMove
			// places the camera in, before projecting it to screen x.
			return m_MainCamera.WorldToScreenPoint(PlayerSummonerUnit.transform.localPosition * m_WorldSpaceCanvasScale).x;
		}
	}
	
	// 現在のステージID
	private int currentStageID = 0;
	public int CurrentStageID{get{ return currentStageID; } private set{ currentStageID = value; }}
	
	// 現在のクエストタイプ
	private QuestType currentQuestType = QuestType.NormalQuest;
	public QuestType CurrentQuestType{get{ return currentQuestType; } private set{ currentQuestType = value; }}

	#region << プレイ中の許可状態保管用の変数群 >>
	private bool isReady = false;
	public bool IsReady{get{ return isReady; } private set{ isReady = value; }}

	public bool PermitContinue
	{
		get
		{
			// Continuing is offered only for NormalQuest and Advent quests.
			return (QuestType.NormalQuest == CurrentQuestType || QuestType.Advent == CurrentQuestType);
		}
	}
	
	private bool permitPlayerMove = true;
	/// <summary>
	/// Each permit flag is ANDed with IsPause, so any user, system or debug pause blocks it without
	/// changing the stored flag. Soft pause does not clear IsPause.
	/// </summary>
	public bool PermitPlayerMove{get{ return (permitPlayerMove && (false == IsPause)); } set{ permitPlayerMove = value; }}
	
	private bool permitEnemyMove = true;
	public bool PermitEnemyMove{get{ return (permitEnemyMove && (false == IsPause)); } set{ permitEnemyMove = value; }}
	
	private bool permitAttack = true;
	public bool PermitAttack{get{ return (permitAttack && (false == IsPause)); } set{ permitAttack = value; }}
	
	private bool permitSkillGaugeCharge = true;
	public bool PermitSkillGaugeCharge { get { return (permitSkillGaugeCharge && (false == IsPause)); } set { permitSkillGaugeCharge = value; } }

	private bool permitAutoSummon = true;
	public bool PermitAutoSummon { get { return (permitAutoSummon && (false == IsPause)); } set { permitAutoSummon = value; } }
	#endregion

	/// <summary>
	/// Per-side counters, with index 0 for Player and 1 for Enemy. The Increment methods fill them
	/// and CallQuestResult sends the enemy deaths, enemy boss deaths and player summons.
	/// </summary>
	private int[] totalSummonedCount = new int[2];
	private int[] totalDiedCount = new int[2];
	private int[] totalBossDiedCount = new int[2];
	/// <summary>
	/// Only ever counted for the player side.
	/// </summary>
	private int totalVehicleActiveSkillUseCount = 0;

	[SerializeField]
	/// <summary>
	/// Canvas制御用
	/// </summary>
	private CanvasControlData m_CanvasControlData = new CanvasControlData();

	/// <summary>
	/// Canvases wired in the inspector. CanvasSetting checks six of them and configures the
	/// world-space ones; UI_Canvas and FrontUI_Canvas are only exposed through properties.
	/// </summary>
	[System.Serializable]
	/// <summary>
	/// キャンバス制御用
	/// </summary>
	private class CanvasControlData
	{
		public Canvas m_UnitCanvas        = null;
		public Canvas m_BackgroundCanvas  = null;
		public Canvas m_ScreenEffectCanvas = null;
		public Canvas m_HP_GaugeCanvas    = null;
		public Canvas m_NumberEffectCanvas = null;
		public Canvas m_UI_Canvas         = null;
		public Canvas m_FrontUI_Canvas    = null;
		public Canvas m_NotImageEffectCanvas = null;
	}
	public Canvas UnitCanvas
	{
		get { return m_CanvasControlData.m_UnitCanvas; }
		private set { m_CanvasControlData.m_UnitCanvas = value; }
	}

	public Canvas BackgroundCanvas
	{
		get { return m_CanvasControlData.m_BackgroundCanvas; }
		private set { m_CanvasControlData.m_BackgroundCanvas = value; }
	}

	public Canvas ScreenEffectCanvas
	{
		get { return m_CanvasControlData.m_ScreenEffectCanvas; }
		private set { m_CanvasControlData.m_ScreenEffectCanvas = value; }
	}

	public Canvas HP_GaugeCanvas
	{
		get { return m_CanvasControlData.m_HP_GaugeCanvas; }
		private set { m_CanvasControlData.m_HP_GaugeCanvas = value; }
	}

	public Canvas NumberEffectCanvas
	{
		get { return m_CanvasControlData.m_NumberEffectCanvas; }
		private set { m_CanvasControlData.m_NumberEffectCanvas = value; }
	}

	public Canvas UI_Canvas
	{
		get { return m_CanvasControlData.m_UI_Canvas; }
		private set { m_CanvasControlData.m_UI_Canvas = value; }
	}

	public Canvas FrontUI_Canvas
	{
		get { return m_CanvasControlData.m_FrontUI_Canvas; }
		private set { m_CanvasControlData.m_FrontUI_Canvas = value; }
	}
	
	public Canvas NotImageEffectCanvas
	{
		get { return m_CanvasControlData.m_NotImageEffectCanvas; }
		private set { m_CanvasControlData.m_NotImageEffectCanvas = value; }
	}
	/// <summary>
	/// ToContinue passes these three values to PlayerSummonerUnit.Invincible in field order.
	/// </summary>
	[System.Serializable]
	/// <summary>
	/// コンテニュー時の無敵エフェクトのパラメータ
	/// </summary>
	public class ContinueInvincibleEffectParameter
	{
		public float m_Time = 2.0f;
		public int m_DivisionNumber = 24;
		public float m_flashingValue = 0.15f;
	}

	/// <summary>
	/// Pairs a spawned guide circle with the callback given at creation. The UnitInformation
	/// reference is the key RemoveGuideCircle searches by.
	/// </summary>
	private class GuideCircleInfo
	{
		public UnitInformation guideCircleUnitInformation;
		public System.Action<UnitInformation,bool> touchCallback;
		public bool isTouch;
		
		public GuideCircleInfo(UnitInformation guideCircleUnitInformation, System.Action<UnitInformation,bool> touchCallback)
		{
			this.guideCircleUnitInformation = guideCircleUnitInformation;
			this.touchCallback = touchCallback;
		}
	}

	/// <summary>
	/// ゲーム内オーバーレイのガイドサークルの情報リスト
	/// </summary>
	private List<GuideCircleInfo> m_GuideCircleInfoList = new List<GuideCircleInfo>();

	[SerializeField]
	/// <summary>
	/// コンテニュー時の無敵エフェクトのパラメータ
	/// </summary>
	private ContinueInvincibleEffectParameter m_ContinueInvincibleEffectParameter = new ContinueInvincibleEffectParameter();

	/// <summary>
	/// Pause制御用
	/// </summary>
	private PauseManager pauseManager = null;

	/// <summary>
	/// Every setter stores its flag and then recomputes through CorePause. The order in which flags
	/// change therefore does not matter; only the final combination decides whether units and
	/// effects are frozen.
	/// </summary>
	[System.Serializable]
	private class PauseManager
	{
		private BattleStageScene battleStageScene;
		private bool softPauseEnabled = false;
		private bool userPause = false;
		private bool systemPause = false;
		private bool debugPause = false;

		public PauseManager(BattleStageScene battleStageScene)
		{
			this.battleStageScene = battleStageScene;
		}

		public bool SoftPauseEnabled
		{
			get
			{
				return softPauseEnabled;
			}
			set
			{
				softPauseEnabled = value;
				CorePause();
			}
		}
		public bool UserPause
		{
			get
			{
				return userPause;
			}
			set
			{
				userPause = value;
				CorePause();
			}
		}
		public bool SystemPause
		{
			get
			{
				return systemPause;
			}
			set
			{
				systemPause = value;
				CorePause();
			}
		}
		public bool DebugPause
		{
			get
			{
				return debugPause;
			}
			set
			{
				debugPause = value;
				CorePause();
			}
		}

		/// <summary>
		/// Each Switch method flips its flag through the property, so CorePause runs, and returns
		/// the new value.
		/// </summary>
		public bool SwitchUserPause()
		{
			UserPause = !UserPause;
			return UserPause;
		}
		public bool SwitchSystemPause()
		{
			SystemPause = !SystemPause;
			return SystemPause;
		}
		public bool SwitchDebugPause()
		{
			DebugPause = !DebugPause;
			return DebugPause;
		}

		private void CorePause()
		{
			// Soft pause overrides the other three flags. For example, UserPause true with
			// SoftPauseEnabled true gives isPause false, so nothing freezes even though the user
			// pause flag stays set.
			bool isPause = (SystemPause || UserPause || DebugPause) && (SoftPauseEnabled == false);

			UnitAnimationPause(isPause);
			EffectBehaviour.EffectPause(isPause);
		}

		private void UnitAnimationPause(bool isPause)
		{
			// Covers both summoners and every unit in their SummonedBattleUnitList. Both summoner
			// references must exist by the time any pause flag changes.
			battleStageScene.PlayerSummonerUnit.AnimationPause(isPause);
			
			for (int i = 0 ; i < battleStageScene.PlayerSummonerUnit.SummonedBattleUnitList.Count ; i ++)
			{
				battleStageScene.PlayerSummonerUnit.SummonedBattleUnitList[i].AnimationPause(isPause);
			}

			battleStageScene.EnemySummonerUnit.AnimationPause(isPause);
			for(int i = 0 ; i < battleStageScene.EnemySummonerUnit.SummonedBattleUnitList.Count ; i ++)
			{
				battleStageScene.EnemySummonerUnit.SummonedBattleUnitList[i].AnimationPause(isPause);
			}
		}
	}
	
	
	[System.Serializable]
	public class ResultData
	{
		/// <summary>
		/// Two per-unit lists kept at equal length; CreateSummonerUnit sizes them to the player's
		/// spawn unit count plus one.
		/// </summary>
		public List<int> m_AttackDamageList = new List<int> ();//ダメージ数
		public List<int> m_DamageList       = new List<int> ();//attackHit
		
		/// <summary>
		/// Resizes both lists to num, judged by m_DamageList's count. With 3 entries, num 5 appends
		/// two zeros to each list, num 2 removes the last entry of each, and num 3 returns at once.
		/// </summary>
		public void ResizeDamageList(int num)
		{
			if (m_DamageList.Count == num)
			{
				return;
			}
			
			if (num < m_DamageList.Count)
			{
				m_AttackDamageList.RemoveRange(num, m_AttackDamageList.Count - num);
				m_DamageList.RemoveRange(num, m_DamageList.Count - num);
			}
			else
			{
				for (int i = m_DamageList.Count; i < num; ++i)
				{
					m_AttackDamageList.Add(0);
					m_DamageList.Add(0);
				}
			}
		}
	}
	
	[SerializeField]
	private ResultData m_ResultData = new ResultData ();
	public ResultData RefResultData
	{
		get { return m_ResultData; }
		private set { m_ResultData = value; }
	}
	
	#region << プレイヤー/敵召喚士に関する情報群 >>
	/// <summary>
	/// CreateSummonerUnit loads these prefabs and creates the summoner components; the player pair
	/// is replaced on every call, including continues.
	/// </summary>
	[System.Serializable]
	private class SummonerData
	{
		public UnityEngine.Object m_PlayerSummonerPrefab = null;
		public SummonerUnit m_PlayerSummonerUnit = null;
		
		public UnityEngine.Object m_EnemySummonerPrefab = null;
		public SummonerUnit m_EnemySummonerUnit = null;
	}
	
	[SerializeField]
	private SummonerData m_SummonerData = new SummonerData();
	
	public UnityEngine.Object PlayerSummonerPrefab
	{
		get { return m_SummonerData.m_PlayerSummonerPrefab; }
		private set { m_SummonerData.m_PlayerSummonerPrefab = value; }
	}
	public SummonerUnit PlayerSummonerUnit
	{
		get { return m_SummonerData.m_PlayerSummonerUnit; }
		private set { m_SummonerData.m_PlayerSummonerUnit = value; }
	}

	public UnityEngine.Object EnemySummonerPrefab
	{
		get { return m_SummonerData.m_EnemySummonerPrefab; }
		private set { m_SummonerData.m_EnemySummonerPrefab = value; }
	}
	public SummonerUnit EnemySummonerUnit
	{
		get { return m_SummonerData.m_EnemySummonerUnit; }
		private set { m_SummonerData.m_EnemySummonerUnit = value; }
	}
	#endregion
	
	/// <summary>
	/// Creates the pause manager before anything can pause, publishes this instance, marks the
	/// scene type, stops the BGM channel and turns multi-touch on.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		RefPauseManager = new PauseManager(this);
		
		BattleStageSceneInstance = this;
		SceneBase.m_SceneType = SceneType.BattleStage;
		
		AudioPlayer.StopBGM("BGM");
		
		if (false == Input.multiTouchEnabled)
		{
			Input.multiTouchEnabled = true;
		}
	}

	/// <summary>
	/// SetStageInformation has to run first, because the preload list and StageSetting read the
	/// platoons and stage info it fills. CanvasSetting runs last, so the canvas scale is still 1
	/// while the summoners are created.
	/// </summary>
	protected override void PostStart()
	{
		base.PostStart();
		
		SetStageInformation();
		OneSceneInMemoryLoadSetting();
		StageSetting();

		if(SingletonMonoBehaviour<BattleStageBackground>.Instance == null)
		{
			Debug.LogError("BattleStageBackground.Instance = null;");
		}
		
		CameraControlTransformCheck();
		
		// Canvas
		CanvasSetting();
	}
	
	/// <summary>
	/// Queues one prefab path per distinct unit prefab name, in the order player summoner, player
	/// units, enemy summoner, enemy units, skipping names already queued. Example: player summoner
	/// A with units A, B and B, plus enemy summoner B with unit C, queues A, B and C.
	/// </summary>
	private void OneSceneInMemoryLoadSetting()
	{
		List<string> summonerList = new List<string>(); // 重複チェック用
		summonerList.Add(PlayerSummonerUnitName);
		m_OneSceneInMemoryLoadFullPathList.Add("Prefabs/Unit/" + summonerList[summonerList.Count-1]); // プレイヤー本体召喚士
		for (int i = 0; i < m_PlayerUnitPlatoon.BattleUnitContainerArray.Length; i++) {
			if (summonerList.Contains(m_PlayerUnitPlatoon.BattleUnitContainerArray[i].UnitBaseRecord._UnitPrefabName)) continue;

			summonerList.Add(m_PlayerUnitPlatoon.BattleUnitContainerArray[i].UnitBaseRecord._UnitPrefabName);
			m_OneSceneInMemoryLoadFullPathList.Add("Prefabs/Unit/" + summonerList[summonerList.Count-1]); // プレイヤー召喚獣
		}
		if (summonerList.Contains(EnemySummonerUnitName) == false) {
			summonerList.Add(EnemySummonerUnitName);
			m_OneSceneInMemoryLoadFullPathList.Add("Prefabs/Unit/" + summonerList[summonerList.Count-1]); // 敵本体召喚士
		}
		for (int i = 0; i < m_EnemyUnitPlatoon.BattleUnitContainerArray.Length; i++) {
			if (summonerList.Contains(m_EnemyUnitPlatoon.BattleUnitContainerArray[i].UnitBaseRecord._UnitPrefabName)) continue;
			
			summonerList.Add(m_EnemyUnitPlatoon.BattleUnitContainerArray[i].UnitBaseRecord._UnitPrefabName);
			m_OneSceneInMemoryLoadFullPathList.Add("Prefabs/Unit/" + summonerList[summonerList.Count-1]); // 敵召喚獣
		}
	}
	
	/// <summary>
	/// Recreates the player summoner, then rebinds the unit factory, skill controller and
	/// auto-control UI to it, so creation has to come first. The status must already be Continue on
	/// entry; only then does CreateSummonerUnit stop after the player side and use
	/// ContinuePosition. Play is set only at the end.
	/// </summary>
	public void ToContinue()
	{
		// コンテニュー時召喚士生成
		CreateSummonerUnit();
		
		// 召喚獣生成機の再生成
		SingletonMonoBehaviour<UnitFactoryController>.Instance.Rebuild(PlayerSummonerUnit);
		
		// 召喚獣スキルの再生成
		SingletonMonoBehaviour<PlayerSkillController>.Instance.Rebuild(PlayerSummonerUnit);

		// 自動化の再生成
		SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.Rebuild();
		
		// 召喚士を無敵に
		PlayerSummonerUnit.Invincible(m_ContinueInvincibleEffectParameter.m_Time
									  ,m_ContinueInvincibleEffectParameter.m_DivisionNumber
		                              ,m_ContinueInvincibleEffectParameter.m_flashingValue);

		// 残り時間を足す
		SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance.TimeLeft += m_ContinueAddTimeLeft;
		
		// Restarts the judgment UI with the same timing values used at stage start.
		StartCoroutine(m_BattleStageJudgmentBehaviour.ShowJudgmentObjectUI(
			BattleStageSceneMissionType
			, m_SlowIntervalTime
			, m_SlowTimeScale
			, m_ReturnTimeScaleIntervalTime
			, m_WaitIntervalTime));
		
		// スキルゲージMAX
		SkillGaugeFull();
		
		AudioPlayer.Restart("BGM");
		// プレイ中へステータス変更
		SetStatus(BattleStageSceneStatus.Play);
	}

	#region << スキルゲージ増やす >>
	public void SkillGaugeFull()
	{
		StartCoroutine(SkillGaugeFullCoroutine());
	}
	/// <summary>
	/// Fills the active skill gauges of both the player skill controller and the unit factory, one
	/// frame after the call.
	/// </summary>
	private IEnumerator SkillGaugeFullCoroutine()
	{
		yield return null;//enableまわし

		SingletonMonoBehaviour<PlayerSkillController>.Instance.ActiveSkillGaugeFull();
		SingletonMonoBehaviour<UnitFactoryController>.Instance.ActiveSkillGaugeFull();
	}
	#endregion
	
	public void Giveup()
	{
		// ゲームオーバーへステータス変更
		SetStatus(BattleStageSceneStatus.GameOver);
	}

	/// <summary>
	/// Multi-touch is turned off before the dialog is shown on the canvas that has no image
	/// effects.
	/// </summary>
	public void ShowContinueDialog()
	{
		if(Input.multiTouchEnabled){
			Input.multiTouchEnabled = false;
		}
		ContinueDialog.ShowDialog(this.NotImageEffectCanvas.transform, null);
	}

	#region << ステージ設定 >>
	/// <summary>
	/// Stage IDs are one-based while the info manager is indexed from zero, so selected stage 1
	/// loads index 0.
	/// </summary>
	private void SetStageInformation()
	{
		currentStageID = PlayerData.Instance.GetTemporaryVariables().GetSelectedStageID();
		currentQuestType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();

		Debug.Log((currentStageID - 1) + "番目のステージデータを読み込みます。");
		m_BattleStageInfoContainer = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetBattleStageInfoContainer(currentStageID - 1, currentQuestType);

		m_PlayerUnitPlatoon = PlayerData.Instance.GetUserUnitManager().GetPlatoon(CurrentQuestType);
		m_EnemyUnitPlatoon = m_BattleStageInfoContainer.GetEnemyUnitPlatoon();
		
		m_BattleStageMaxNumber = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetBattleStageNum();
		// The progress lists are matched against the loaded container's StageID, not against the
		// selected ID.
		int stageID = BattleStageInfoContainer.StageID;
		int battleStageNum = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetBattleStageNum(currentQuestType);
		//現在 プレイ中のQuestTypeのクリアとオープンを更新する。

		if(currentQuestType == QuestType.NormalQuest ||
			currentQuestType == QuestType.Advent ||
			currentQuestType == QuestType.DefensiveBattle ||
			currentQuestType == QuestType.ChallengerOfTower
			) {
			// Before the battle starts, the entry equal to this stageID is moved from stageInfo.n
			// into stageInfo.s and stageInfo.s is re-sorted. For example, s {2}, n {3,5} and stageID 3
			// give s {2,3} and n {5}. Ids that are not in n are left as they are.
			api_json.stage_info stageInfo = PlayerData.Instance.GetPlayer().GetStageInfoByQuestType(currentQuestType);
			// battleStageNum serves only as the initial list capacity.
			List<int> cleared = new List<int>(battleStageNum);
			for(int i = 0; i < stageInfo.s.Length; ++i) {
				cleared.Add( stageInfo.s[i] );
			}
			List<int> stays = new List<int>(battleStageNum);
			for(int i = 0; i < stageInfo.n.Length; ++i) {
				if(stageID == stageInfo.n[i]) {
					cleared.Add(stageID);
				}
				else{
					stays.Add(stageInfo.n[i]);
				}
			}
			cleared.Sort();
			stageInfo.n = stays.ToArray();
			stageInfo.s = cleared.ToArray();
		}
	}

	private void StageCheck()
	{
	}
	
	/// <summary>
	/// Returns without touching either drop list when no quest-start result is stored, which leaves
	/// both null.
	/// </summary>
	private void SetDropItemInfo()
	{
		NetworkHelper.QuestStart.Result result = PlayerData.Instance.GetTemporaryVariables().GetQuestStartResult();
		if (result == null){
			return;
		}
		
		if (result.stageDrop != null) {
			int stageDropListNum = result.stageDrop.Length;
			stageDropItemList = new List<api_json.drop_item>(stageDropListNum);
			for (int i = 0; i < stageDropListNum; i++) {
				stageDropItemList.Add(result.stageDrop[i]);
			}
		}

		spawnDropItemListList= new List<List<api_json.drop_item>>();
		// Slots are indexed by spawn number. With 3 enemy units there are 4 slots: spawn numbers 1
		// to 3 go to slots 1 to 3, while 0 and anything from 4 up are logged and skipped, so slot
		// 0 stays null.
		int spawnDropItemListListNum = m_EnemyUnitPlatoon.BattleUnitContainerArray.Length + 1;
		for(int i = 0; i < spawnDropItemListListNum; ++i) {
			spawnDropItemListList.Add(null);
		}
		if (result.enemyDrop != null) {
			int enemyDropListNum = result.enemyDrop.Length;
			for (int i = 0; i < enemyDropListNum; i++) {
				api_json.drop_item_enemy drop_item = result.enemyDrop[i];
				int drop_spawn_no = (int)drop_item.spawn_no;
				if(drop_spawn_no == 0) {
					Debug.LogError("SpawnNo:" + drop_spawn_no + " のドロップアイテムの取り扱いが現時点で不明です！[MasterID:"
					               + drop_item.master_id + "/ItemType:" +  drop_item.DropItemType.ToString() + "]");
				}
				else if(spawnDropItemListListNum <= drop_spawn_no) {
					Debug.LogError("召喚獣+召喚士数=" + spawnDropItemListListNum + " に対してSpawnNo:" + drop_spawn_no + "が指定されました！[MasterID:"
					               + drop_item.master_id + "/ItemType:" +  drop_item.DropItemType.ToString() + "]");
				}
				else {
					// Each slot's list is created on first use, so slots without drops stay null
					// rather than empty.
					if(spawnDropItemListList[drop_spawn_no] == null) {
						spawnDropItemListList[drop_spawn_no] = new List<api_json.drop_item>();
					}
					spawnDropItemListList[drop_spawn_no].Add( drop_item );
				}
			}
		}
	}

	/// <summary>
	/// SetDropItemInfo runs before CreateSummonerUnit, which reads stageDropItemList.
	/// CreateSummonerUnit in turn runs before SetUI, which registers HP gauges on both summoners.
	/// </summary>
	private void StageSetting()
	{
		// ミッションタイプと設定に不備が無いかチェックする
		StageCheck();
		SetDropItemInfo();
		
		GameObject __BackgroundPrefab = Instantiate(ResourceLoader.Load("Prefabs/Background/" + m_BattleStageInfoContainer.BGPrefabName)) as GameObject;
		GameUtility.InitTransform(BackgroundCanvas.transform, __BackgroundPrefab);
		
		// Gathers passive skills from the player's summoner and spawn units and from the enemy's
		// spawn units, but not the enemy summoner; PvP skips this step.
		if (false == IsPvPMode) {
			// 各ユニットが持っているパッシブスキルを中継管理クラスに設定しておく
			m_PassiveSkillTeamOrganizedData.SetPassiveSkillTeam(Friend_or_Foe.Player, m_PlayerUnitPlatoon.SummonerUnitContainer.UnitStatus.PassiveSkillType);
			for(int i = 0 ; i < m_PlayerUnitPlatoon.BattleUnitContainerArray.Length ; i ++)
			{
				m_PassiveSkillTeamOrganizedData.SetPassiveSkillTeam(Friend_or_Foe.Player, m_PlayerUnitPlatoon.BattleUnitContainerArray[i].UnitStatus.PassiveSkillType);
			}
			
			for(int i = 0 ; i < m_EnemyUnitPlatoon.BattleUnitContainerArray.Length ; i ++)
			{
				m_PassiveSkillTeamOrganizedData.SetPassiveSkillTeam(Friend_or_Foe.Enemy, m_EnemyUnitPlatoon.BattleUnitContainerArray[i].UnitStatus.PassiveSkillType);
			}
		}
		CreateSummonerUnit();
		SetUI();
		
		//残り時間の初期設定
		SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance.TimeLeft = m_BattleStageInfoContainer.LimitTime;
		
		// ミッション表示中へステータス変更
		SetStatus(BattleStageSceneStatus.MissionEffect);
		
		// ミッション表示作成
		StartCoroutine(m_BattleStageMissionBehaviour.ShowMissionObjectUI(BattleStageSceneMissionType, this, () => {
			// プレイ中へステータス変更
			SetStatus(BattleStageSceneStatus.Play);
		}));
		// Runs alongside the mission intro coroutine, while the status stays MissionEffect until
		// the intro calls back.
		StartCoroutine(m_BattleStageJudgmentBehaviour.ShowJudgmentObjectUI(
			BattleStageSceneMissionType
			, m_SlowIntervalTime
			, m_SlowTimeScale
			, m_ReturnTimeScaleIntervalTime
			, m_WaitIntervalTime));
	}
	#endregion
	
	#region << 各ステージで使用するパッシブスキル管理クラスの情報 >>
	public PassiveSkillTeamOrganizedData GetPassiveSkillTeamOrganizedData()
	{
		return m_PassiveSkillTeamOrganizedData;
	}
	#endregion

	/// <summary>
	/// The boss is always stored, but it gets the HP gauge only in boss knock-down modes and only
	/// when the gauge UI exists.
	/// </summary>
	public void SetBossUnit(BattleUnit bossUnit)
	{
		m_BossUnit = bossUnit;
		if (IsBossKnockDownMode == false) return;
		
		if (null != SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance)
		{
			m_BossUnit.RegistHPGauge(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.HP_Gauge, true, HPGaugeDestroyType.None);
			SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.ActiveAll();
		}
	}

	#region << UI Set関連 >>
	private void SetTopUISet_1()
	{
		GameObject __TopUI_Set_1 = Instantiate(ResourceLoader.Load("Prefabs/UI/TopUI_Set_1")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, __TopUI_Set_1);
	}

	private void SetTopUISet_2()
	{
		GameObject __TopUI_Set_2 = Instantiate(ResourceLoader.Load("Prefabs/UI/TopUI_Set_2")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, __TopUI_Set_2);

		// The PvP top UI singleton is expected to come from the prefab just created; if it is
		// missing, only an error is logged.
		if (null != SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance)
		{
			if(FacebookManager.Instance.IsLogined)
			{
				SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance.EnemyFaceBookIconImage.sprite = FacebookManager.Instance.MyInfo.Picture;
			}
		}
		else
		{
			Debug.LogError("BattleStagePvP_TopUIが無いのはおかしい！実装・prefabを見直して！");
		}
	}
	
	private void SetMiniMap()
	{
		GameObject __BattleStageMiniMap = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageMiniMap")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, __BattleStageMiniMap);

		// Offsets the minimap 10 units down under the top UI before it is initialised.
		__BattleStageMiniMap.transform.localPosition = new Vector3(0,-10,0);
		SingletonMonoBehaviour<BattleStageMiniMapBehaviour>.Instance.SetMiniMap();
	}
	
	private void SetTopHP_GaugeUI()
	{
		GameObject BattleStageHP_GaugeUI = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageHP_GaugeUI")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, BattleStageHP_GaugeUI);
		
		// If the gauge UI singleton did not come up, no icons are added.
		if (null == SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance)
		{
			Debug.LogError("BattleStageHP_GaugeUIが生成出来ませんでした。");
			return;
		}
		
		GameObject __TopIcon       = null;
		GameObject __DistanceIcon  = null;
		
		// Boss and tutorial missions get the boss icons and portal missions get the summon-rock
		// icons; any other mission type leaves both icon slots empty.
		switch (BattleStageSceneMissionType)
		{
		case BattleStageSceneMissionType.MissionDefeatBoss:
		case BattleStageSceneMissionType.MissionTutorial:
			__TopIcon = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageHP_GaugeUI_TopIcon_Boss")) as GameObject;
			GameUtility.InitTransform(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.HP_Icon_Transform, __TopIcon);

			__DistanceIcon = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageHP_GaugeUI_Distance_Boss")) as GameObject;
			GameUtility.InitTransform(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.Distance_Transform, __DistanceIcon);
			break;
		case BattleStageSceneMissionType.MissionDefeatPortal:
			__TopIcon = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageHP_GaugeUI_TopIcon_SummonRock")) as GameObject;
			GameUtility.InitTransform(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.HP_Icon_Transform, __TopIcon);

			__DistanceIcon = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageHP_GaugeUI_Distance_SummonRock")) as GameObject;
			GameUtility.InitTransform(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.Distance_Transform, __DistanceIcon);
			break;
		}
	}
	
	private void SetRemainingEnemyUI()
	{
		GameObject BattleStageRemainingEnemyUI = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageRemainingEnemyUI")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, BattleStageRemainingEnemyUI);
	
		BattleStageRemainingEnemyUI.transform.localPosition = new Vector3(0,-10,0);
		
		if (null == SingletonMonoBehaviour<BattleStageRemainingEnemyUI>.Instance)
		{
			Debug.LogError("BattleStageRemainingEnemyUIが生成出来ませんでした。");
			return;
		}
	}
	
	private void SetTimeGaugeUI()
	{
		GameObject BattleStageTimeGaugeUI = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageTimeGaugeUI")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, BattleStageTimeGaugeUI);
		
		BattleStageTimeGaugeUI.transform.localPosition = new Vector3(0,-10,0);
		SingletonMonoBehaviour<BattleStageTimeGaugeUI>.Instance.SetTimeGauge();
	}
	
	private void SetScoreUI()
	{
		GameObject BattleStageScoreUI = Instantiate(ResourceLoader.Load("Prefabs/UI/BattleStageScoreUI")) as GameObject;
		GameUtility.InitTransform(m_TopUI_Transform, BattleStageScoreUI);
		
		BattleStageScoreUI.transform.localPosition = new Vector3(0,-10,0);
		SingletonMonoBehaviour<BattleStageScoreUI>.Instance.SetScoreUI();
	}
	
	private void SetBottomUISet_1()
	{
		GameObject BottomUIPlayerControllers = Instantiate(ResourceLoader.Load("Prefabs/UI/BottomUIPlayerControllers")) as GameObject;
		BottomUIPlayerControllers.transform.SetParent(m_BottomUI_Transform, false);

		// Either child may be missing, and each one is moved only if found. Passing false to
		// SetParent keeps local position, rotation and scale, so the child keeps its prefab layout
		// in the target transform.
		Transform WorldSpaceMiddleUI = BottomUIPlayerControllers.transform.FindChild("Anchor/MiddleUI");
		if (null != WorldSpaceMiddleUI)
		{
			WorldSpaceMiddleUI.transform.SetParent(m_MiddleUI_Transform, false);
		}

		Transform WorldSpaceFrontUI = BottomUIPlayerControllers.transform.FindChild("Anchor/FrontUI");
		if (null != WorldSpaceFrontUI)
		{
			WorldSpaceFrontUI.transform.SetParent(m_FrontUI_Transform, false);
		}
	}

	private void SetBottomUISet_2()
	{
		GameObject BottomPvPUI = Instantiate(ResourceLoader.Load("Prefabs/UI/BottomPvPUI")) as GameObject;
		GameUtility.InitTransform(m_BottomUI_Transform, BottomPvPUI);
	}
	
	private void SetUISet_1()
	{
		SetTopUISet_1();
		SetBottomUISet_1();
	}
	
	private void SetUISet_2()
	{
		SetTopUISet_2();
		SetBottomUISet_2();
	}
	
	/// <summary>
	/// Every mission except ReadyBattle uses UI set 1 plus one mission widget, while ReadyBattle
	/// uses the PvP set. The pause UI is added for every mission except ReadyBattle and Tutorial,
	/// and a mission type not listed gets no UI at all.
	/// </summary>
	private void SetUI()
	{
		switch (BattleStageSceneMissionType)
		{
		case BattleStageSceneMissionType.MissionDefeatBoss:
		case BattleStageSceneMissionType.MissionDefeatPortal:
			SetUISet_1();
			SetTopHP_GaugeUI();
			SetPauseUI();
			break;
		case BattleStageSceneMissionType.MissionDefeatEnemies:
			SetUISet_1();
			SetRemainingEnemyUI();
			SetPauseUI();
			break;
		case BattleStageSceneMissionType.MissionSurviveTime:
			SetUISet_1();
			SetTimeGaugeUI();
			SetPauseUI();
			break;
		case BattleStageSceneMissionType.MissionDefendCastle:
			SetUISet_1();
			SetScoreUI();
			SetPauseUI();
			break;
		case BattleStageSceneMissionType.MissionReadyBattle:
			SetUISet_2();
			break;
		case BattleStageSceneMissionType.MissionTutorial:
			SetUISet_1();
			SetTopHP_GaugeUI();
			break;
		}

		// In this class only SetTopHP_GaugeUI instantiates this gauge UI, that is for boss, portal
		// and tutorial missions; it then tracks the enemy summoner's HP.
		if (null != SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance)
		{
			EnemySummonerUnit.RegistHPGauge(SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.HP_Gauge, true, HPGaugeDestroyType.None);
			SingletonMonoBehaviour<BattleStageHP_GaugeUI>.Instance.ActiveAll();
		}

		if (null != SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance)
		{
			EnemySummonerUnit.RegistHPGauge(SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance.EnemyHP_Gauge, true, HPGaugeDestroyType.None);
			PlayerSummonerUnit.RegistHPGauge(SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance.PlayerHP_Gauge, true, HPGaugeDestroyType.None);
		}

		// Tutorial hides the timer, the speed control and auto play by disabling both the
		// component and its GameObject.
		if (IsTutorialMode)
		{
			if (null != SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance)
			{
				SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance.enabled = false;
				SingletonMonoBehaviour<BattleStageTimeLeftBehaivour>.Instance.gameObject.SetActive(false);
			}
			
			if (null != SingletonMonoBehaviour<TimeScaleControlUI>.Instance)
			{
				SingletonMonoBehaviour<TimeScaleControlUI>.Instance.enabled = false;
				SingletonMonoBehaviour<TimeScaleControlUI>.Instance.gameObject.SetActive(false);
			}

			if (null != SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance)
			{
				SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.enabled = false;
				SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.gameObject.SetActive(false);
			}
		}
	}

	private void SetPauseUI()
	{
		GameObject BattleStagePause = Instantiate(ResourceLoader.Load("Prefabs/UI/PauseUI")) as GameObject;
		GameUtility.InitTransform(m_PauseUI_Transform, BattleStagePause);
	}
	#endregion
	
	#region << ミニマップ用 >>
	/// <summary>
	/// Raises the enemy summoned gauge by one; without a minimap instance it does nothing.
	/// </summary>
	public void MiniMapGaugeValueIncrement()
	{
		if (SingletonMonoBehaviour<BattleStageMiniMapBehaviour>.Instance == null)
		{
			return;
		}
		
		SingletonMonoBehaviour<BattleStageMiniMapBehaviour>.Instance.EnemySummonedGauge.value ++;
	}
	#endregion
	
	/// <summary>
	/// Stops at the first missing canvas among the six it checks, logging it and leaving the canvas
	/// scale at 1.
	/// </summary>
	private void CanvasSetting()
	{
		#region << エラーチェック >>
		if (UnitCanvas == null)
		{
			Debug.LogError("ユニットキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		if (BackgroundCanvas == null)
		{
			Debug.LogError("バックグランドキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		if (ScreenEffectCanvas == null)
		{
			Debug.LogError("スクリーンエフェクトキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		if (NumberEffectCanvas == null)
		{
			Debug.LogError("数値エフェクトキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		if (HP_GaugeCanvas == null)
		{
			Debug.LogError("HPゲージキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		if (NotImageEffectCanvas == null)
		{
			Debug.LogError("NotImageEffectキャンバスが設定されていません。\u3000インスペクター設定をして下さい。");
			return;
		}
		#endregion
		
		// 戦闘ステージのユニット表示用のキャンバス
		UnitCanvas.renderMode = RenderMode.WorldSpace;
		// 戦闘ステージの背景表示用のキャンバス
		BackgroundCanvas.renderMode = RenderMode.WorldSpace;
		// ダメージ数値表示用のキャンバスエフェクト
		NumberEffectCanvas.renderMode = RenderMode.WorldSpace;
		// ユニットのHP情報を表示するキャンバス
		HP_GaugeCanvas.renderMode = RenderMode.WorldSpace;
		
		// SortingOrderとカメラの絡みで一番奥に置いたほうが吉
		UnitCanvas.transform.localPosition       = Vector3.forward * 100f;
		BackgroundCanvas.transform.localPosition = Vector3.forward * 100f;
		ScreenEffectCanvas.transform.localPosition = Vector3.forward * 100f;
		NumberEffectCanvas.transform.localPosition = Vector3.forward * 100f;
		HP_GaugeCanvas.transform.localPosition = Vector3.forward * 100f;
		

		CanvasScaler canvasScler = UnitCanvas.GetComponent<CanvasScaler>();
		#region << Canvas自体の設定 >>
		float refResX = canvasScler.referenceResolution.x;
		float refResY = canvasScler.referenceResolution.y;

		// tate is the screen height in reference-width units: a 1920x1080 screen with reference
		// width 1280 gives 1080 / 1.5 = 720. scale maps that height onto the camera's view height,
		// so orthographicSize 5 gives scale = 10 / 720 ≈ 0.0139.
		float tate = UnityEngine.Screen.height / (UnityEngine.Screen.width / refResX);
		float scale = m_MainCamera.orthographicSize * 2.0f / tate;
		
		// The four world-space canvases get the reference width and that height. After scaling,
		// 1280 by 720 becomes about 17.8 by 10 world units, exactly the view of a 16:9 camera with
		// orthographicSize 5.
		UnitCanvas.GetComponent<RectTransform>().sizeDelta
			= new Vector2(refResX, tate);
		
		BackgroundCanvas.GetComponent<RectTransform>().sizeDelta
			= new Vector2(refResX, tate);
		
		NumberEffectCanvas.GetComponent<RectTransform>().sizeDelta
			= new Vector2(refResX, tate);
		
		HP_GaugeCanvas.GetComponent<RectTransform>().sizeDelta
			= new Vector2(refResX, tate);
		
		//Canvasのサイズをキャメラにメートル単位で表示する
		UnitCanvas.transform.localScale       = new Vector3(scale, scale, scale);
		BackgroundCanvas.transform.localScale = new Vector3(scale, scale, scale);
		NumberEffectCanvas.transform.localScale = new Vector3(scale, scale, scale);
		HP_GaugeCanvas.transform.localScale = new Vector3(scale, scale, scale);
		
		// Stored for MainCameraMove and PlayerSummonerUnitScreenX, which both convert canvas
		// positions with it.
		m_WorldSpaceCanvasScale = scale;
		#endregion
		
		// This canvas renders through the separate camera supplied by CameraManager.
		NotImageEffectCanvas.worldCamera = SingletonMonoBehaviour<CameraManager>.Instance.NotImageEffectCamera;
	}
	
	#region << プレイヤー入力操作処理群 >>
	/// <summary>
	/// Keyboard movement is ignored in PvP and during auto play. Left wins when both arrows are
	/// held, and releasing the keys does not reset the stored request.
	/// </summary>
	private void InputMove()
	{
		if (IsPvPMode) return;
		if (IsAutoPlay) return;
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			InputPlayerSummonerUnitMove(InputPlayerMoveControlType.LeftMove);
		}
		else if (Input.GetKey(KeyCode.RightArrow))
		{
			InputPlayerSummonerUnitMove(InputPlayerMoveControlType.RightMove);
		}
	}
	
	/// <summary>
	/// Space toggles pause only during Play and never in tutorial; Pause itself also accepts
	/// MissionEffect from other callers.
	/// </summary>
	private void InputPause()
	{
		if (IsTutorialMode) {
			return;
		}
		if (IsSelectStatus(BattleStageSceneStatus.Play) && Input.GetKeyDown(KeyCode.Space))
		{
			Pause();
		}
	}
	
	/// <summary>
	/// Keys 1 and 2 fire the player summoner's skills 0 and 1 while it is alive. Keys 3 to 7 fire
	/// the summoned unit skills for slots 0 to 4 and press the matching summon button. Unlike
	/// InputMove, these are not blocked by auto play.
	/// </summary>
	private void InputAction()
	{
		if (IsPvPMode) return;
		
		// 召喚士スキルのデバッグ用アクション
		if (Input.GetKeyDown(KeyCode.Alpha1) && PlayerSummonerUnit != null && PlayerSummonerUnit.UnitActionType != UnitActionType.Die)
		{
			SingletonMonoBehaviour<PlayerSkillController>.Instance.PlayerSummonerSkillAction(0);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha2) && PlayerSummonerUnit != null && PlayerSummonerUnit.UnitActionType != UnitActionType.Die)
		{
			SingletonMonoBehaviour<PlayerSkillController>.Instance.PlayerSummonerSkillAction(1);
		}
		
		// 召喚獣のスキルのデバッグ用アクション
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonedUnitSkillAction(0);
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonsButton(0);//画像回転処理
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonedUnitSkillAction(1);
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonsButton(1);//画像回転処理
		}
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonedUnitSkillAction(2);
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonsButton(2);//画像回転処理
		}
		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonedUnitSkillAction(3);
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonsButton(3);//画像回転処理
		}
		if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonedUnitSkillAction(4);
			SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonsButton(4);//画像回転処理
		}
	}
	#endregion
	
	#region << Update/Saving/Save関連 >>
	/// <summary>
	/// IsReady becomes true on the first Update and stays true. Input and summoner movement run in
	/// every status, because movement checks the status itself; base.Update runs only in Play.
	/// </summary>
	protected override void Update()
	{
		IsReady = true;
	    
		InputMove();
		InputPause();
		InputAction();
		
		PlayerSummonerUnitMove();

		if (null != m_HeroHPLowEffect)
		{
			if (false == IsSelectStatus(BattleStageSceneStatus.Play))
			{
				m_HeroHPLowEffect.SetActive(false);
			}
			else
			{
				// Shows the low-HP effect while HP is below half of max: with MaxHP 1000, HP 499
				// shows it and HP 500 hides it.
				m_HeroHPLowEffect.SetActive((PlayerSummonerUnit.UnitStatus.MaxHP * 0.5f) > PlayerSummonerUnit.UnitStatus.HP);
			}
		}
		if (false == IsSelectStatus(BattleStageSceneStatus.Play))
		{
			return;
		}

		base.Update();
	}
	#endregion

	#region << ゲーム内オーバーレイ >>
	
	/// <summary>
	/// Returns the circle's UnitInformation as the handle for RemoveGuideCircle. It returns null
	/// when the prefab or the component is missing, and nothing is recorded in that case.
	/// </summary>
	public UnitInformation CreateGuideCircle(float positionX, System.Action<UnitInformation, bool> touchCallback)
	{
		GameObject guideCircle = Instantiate(ResourceLoader.Load("Prefabs/Unit/GuideCircle")) as GameObject;
		if(null == guideCircle)
		{
			Debug.LogError("GuideCircleないやん");
			return null;
		}
		UnitInformation unitInformation = guideCircle.GetComponent<UnitInformation>();
		if(null == unitInformation)
		{
			Debug.LogError("GuideCircleにUnitInformationがついてないやん");
			Destroy(guideCircle);
			return null;
		}
		
		// The circle sits on the unit canvas at the given x and the player summoner's current y
		// and z, so the summoner must already exist.
		guideCircle.transform.parent = UnitCanvas.transform;
		guideCircle.transform.localPosition = new Vector3
			(positionX,
			 PlayerSummonerUnit.transform.localPosition.y,
			 PlayerSummonerUnit.transform.localPosition.z);
		guideCircle.transform.localScale = Vector3.one;
		
		GameUtility.SetSortingLayer(guideCircle, SortingLayerType.Background);
		
		m_GuideCircleInfoList.Add( new GuideCircleInfo(unitInformation, touchCallback) );
		
		return unitInformation;
	}
	
	/// <summary>
	/// An unknown or already-removed handle is ignored.
	/// </summary>
	public void RemoveGuideCircle(UnitInformation guideCircleUnitInformation)
	{
		GuideCircleInfo info = m_GuideCircleInfoList.Find(m => m.guideCircleUnitInformation == guideCircleUnitInformation);
		
		if(null == info)
		{
			return;
		}
		
		Destroy(info.guideCircleUnitInformation.gameObject);
		m_GuideCircleInfoList.Remove(info);
	}
	
	/// <summary>
	/// Destroys every recorded circle and empties the list, so handles still held by callers refer
	/// to destroyed objects.
	/// </summary>
	public void ResetGuideCircleAll()
	{
		int count = m_GuideCircleInfoList.Count;
		
		for(int i = 0; i < count; ++i)
		{
			Destroy(m_GuideCircleInfoList[i].guideCircleUnitInformation.gameObject);
		}
		m_GuideCircleInfoList.Clear();
	}
	
	#endregion

	#region ユニットの制御
	#region << Pause/GamePause状態処理 >>

	/// <summary>
	/// Ignores soft pause, unlike CorePause. With soft pause on, units keep animating, but the
	/// Permit properties still report false while any pause flag is set.
	/// </summary>
	public bool IsPause
	{
		get { return ( RefPauseManager.UserPause || RefPauseManager.SystemPause || RefPauseManager.DebugPause ); } 
	}

	/// <summary>
	/// Only Play and MissionEffect toggle the user pause; any other status just logs and returns.
	/// </summary>
	public void Pause()
	{
		if (BattleStageSceneStatus == BattleStageSceneStatus.Play
			|| BattleStageSceneStatus == BattleStageSceneStatus.MissionEffect
			)
		{
			RefPauseManager.SwitchUserPause();
		}
		else
		{
			Debug.Log("ミッション表示・プレイ状態以外からポーズ処理を行ったのでポーズ処理は行われませんでした。\u3000現在のステージ状態は" + BattleStageSceneStatus + "です。");
			return;
		}

		if (null != SingletonMonoBehaviour<BattleStagePauseBehaivour>.Instance)
		{
			// Flips multi-touch on each toggle while the pause UI exists, so starting from on it
			// turns off when pausing and back on when resuming.
			Input.multiTouchEnabled = !Input.multiTouchEnabled;
			SingletonMonoBehaviour<BattleStagePauseBehaivour>.Instance.ShowPauseUI(RefPauseManager.UserPause);
		}
	}

	/// <summary>
	/// Toggles the system flag; SetSystemPause sets it to a given value instead.
	/// </summary>
	public void SystemPause()
	{
		RefPauseManager.SwitchSystemPause();
	}

	public void SetSystemPause(bool enable){
		RefPauseManager.SystemPause = enable;
	}

	public void DebugPause()
	{
		RefPauseManager.SwitchDebugPause();
	}

	/// <summary>
	/// Soft pause leaves the pause flags as they are and only stops CorePause from freezing
	/// animations and effects.
	/// </summary>
	public void SetSoftPauseMode(bool enable){
		RefPauseManager.SoftPauseEnabled = enable;
	}
	
	public bool GetSoftPauseMode()
	{
		return RefPauseManager.SoftPauseEnabled;
	}
	private PauseManager RefPauseManager
	{
		get { return pauseManager; }
		set { pauseManager = value; }
	}
	#endregion
	#endregion

	#region << シーン遷移 関連 >>
	/// <summary>
	/// Saves the speed and auto-play settings and the game config, then fades out for one second to
	/// the scene for the quest type. NormalQuest and Advent both go to MenuScene, and quest types
	/// not listed cause no transition.
	/// </summary>
	private void GoToQuestmapScene()
	{
		float fadeInterval = 1.0f;

		if (null != SingletonMonoBehaviour<TimeScaleControlUI>.Instance)
		{
			SingletonMonoBehaviour<TimeScaleControlUI>.Instance.Saving();
		}

		if (null != SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance)
		{
			SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.Saving();
		}
		GameConfig.Save(PlayerData.Instance.GetConfig());

		// 自身が画面上から消えるなどしたときは、ステージ一覧へ戻る
		switch(CurrentQuestType)
		{
		case QuestType.NormalQuest:// ノーマルステージ クエスト遷移画面(クエストタイプ)へ
			SceneManager.Instance.FadeChangeScene ("MenuScene", fadeInterval, Color.black);
			break;
				
		case QuestType.Advent:// アドベント(アドベントクエスト)ステージには選択したクエストタイプ(アドベント)でクエスト選択画面へ戻る。
			SceneManager.Instance.FadeChangeScene ("MenuScene", fadeInterval, Color.black);
			break;
		case QuestType.ChallengerOfTower:
			SceneManager.Instance.FadeChangeScene ("ChallengerOfTowerScene", fadeInterval, Color.black);
			break;
		case QuestType.DefensiveBattle:
			SceneManager.Instance.FadeChangeScene ("DefensiveBattleScene", fadeInterval, Color.black);
			break;
		case QuestType.PvP:
			SceneManager.Instance.FadeChangeScene ("PvPScene", fadeInterval, Color.black);
			break;
		}
	}

	/// <summary>
	/// Each of these entry points sets QuestTopDialog.transitionType before leaving; only GoToMap
	/// plays the button sound.
	/// </summary>
	public void GoToMap()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		QuestTopDialog.transitionType = QuestTopDialog.TransitionType.Map;
		GoToQuestmapScene();
	}
	
	public void Again()
	{
		QuestTopDialog.transitionType = QuestTopDialog.TransitionType.CurrentStage;
		GoToQuestmapScene();
	}
	
	public void NextStageScene()
	{
		QuestTopDialog.transitionType = QuestTopDialog.TransitionType.NextStage;
		GoToQuestmapScene();
	}
 	#endregion
	
	#region << Facebookシェア関連 >>
	/// <summary>
	/// Builds the caption from a fixed text key and the description from the current stage record's
	/// text ID, then starts the share coroutine. Once that coroutine calls back, a feed request is
	/// queued with ApiConnector.
	/// </summary>
	public void FacebookShare()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		
		FacebookManager.OnCallbackDelegate OnCallback = () => {	
			ApiConnector.Instance.AddConnection(
				new NetworkHelper.FacebookFeedConnection(
					BattleStageSceneInstance.transform,
					(NetworkHelper.ResponseRoot.Result result) => {	
						Debug.Log("Share Finish!!");
					}));
		};
		string caption = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_FACEBOOKFEEDQUEST");
        QuestType questType =  BattleStageSceneInstance.BattleStageInfoContainer.QuestType;
		int stage_id = BattleStageSceneInstance.BattleStageInfoContainer.StageID;
		int text_id = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetMasterQuestStageRecord(questType, stage_id).text_id;
		string description = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(text_id);
		StartCoroutine(FacebookManager.Instance.ShareLink(caption , description , OnCallback));
	}
	#endregion
	
	#region << ごみclass >>
	public bool IsSelectStatus(BattleStageSceneStatus selectStatus)
	{
		return BattleStageSceneStatus == selectStatus;
	}
	
	/// <summary>
	/// No transition checks are made: any status can follow any other.
	/// </summary>
	public void SetStatus(BattleStageSceneStatus status)
	{
		m_BattleStageSceneStatus = status;
	}
	#endregion
	
	#region << プレイヤー召喚士移動処理群 >>
	/// <summary>
	/// Only stores the request; PlayerSummonerUnitMove acts on it during each Update.
	/// </summary>
	public void InputPlayerSummonerUnitMove(InputPlayerMoveControlType moveControlType)
	{
		m_InputPlayerMoveControlType = moveControlType;
	}
	
	/// <summary>
	/// Moves only in MissionEffect, Play or GetDropItemTime and never in PvP. The unit moves first,
	/// so the camera step is judged against the new position.
	/// </summary>
	private void PlayerSummonerUnitMove()
	{
		if (InputPlayerMoveControlType.None == m_InputPlayerMoveControlType) return;
		if (IsPvPMode) return;
		
		if (!IsSelectStatus(BattleStageSceneStatus.MissionEffect)
			&& !IsSelectStatus(BattleStageSceneStatus.Play)
			&& !IsSelectStatus(BattleStageSceneStatus.GetDropItemTime)
			) return;
		
		if (null == PlayerSummonerUnit) return;
		
		switch (m_InputPlayerMoveControlType)
		{
		case InputPlayerMoveControlType.LeftMove:
			PlayerSummonerUnit.Move(false, UnitLeftMoveLimit, UnitRightMoveLimit);
			MainCameraMove(false);
			break;
		case InputPlayerMoveControlType.RightMove:
			PlayerSummonerUnit.Move(true, UnitLeftMoveLimit, UnitRightMoveLimit);
			MainCameraMove(true);
			break;
		}
	}
	
	/// <summary>
	/// Works in canvas space on InCanvasMainCameraTransform, then places the real camera at that
	/// position times the canvas scale. The camera advances by the summoner's MoveSpeed, scaled by
	/// both the game speed and Time.timeScale, only once the summoner passes the tracking offset,
	/// and it is clamped to the limit transform.
	/// </summary>
	private void MainCameraMove(bool isRight)
	{
		if (null == m_MainCamera)
		{
			Debug.LogWarning(this.gameObject.name + ".MainCamera = null;");
			return;
		}
		
		if (PlayerSummonerUnit == null)
		{
			return;
		}

		if (null == InCanvasMainCameraTransform)
		{
			Debug.LogWarning(this.gameObject.name + ".InCanvasMainCameraTransform = null;");
			return;
		}

		m_CameraMoveValue = Vector3.zero;

		if (isRight)
		{
			if (InCanvasMainCameraTransform.localPosition.x < MainCameraRightMoveLimit.localPosition.x)
			{
				// Example: camera x 0, tracking offset 10 and right limit 50. A summoner at x 12
				// moves the camera one step right, while a summoner at x 8 does not.
				if (PlayerSummonerUnit.transform.localPosition.x > UnitTrackingTransform.localPosition.x + InCanvasMainCameraTransform.localPosition.x)
				{
					m_CameraMoveValue = PlayerSummonerUnit.MoveSpeed * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
					InCanvasMainCameraTransform.localPosition += PlayerSummonerUnit.MoveSpeed * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale
						* Time.timeScale;
				}
			}
			
			// Clamping copies the limit's full local position, so y and z also snap to the limit,
			// and the reported step is zeroed.
			if (InCanvasMainCameraTransform.localPosition.x > MainCameraRightMoveLimit.localPosition.x)
			{
				InCanvasMainCameraTransform.localPosition = MainCameraRightMoveLimit.localPosition;

				m_CameraMoveValue = Vector3.zero;
			}

			// With scale 0.0139, a canvas x of 100 puts the camera at local x 1.39.
			m_MainCamera.transform.localPosition = InCanvasMainCameraTransform.localPosition * m_WorldSpaceCanvasScale;
		}
		else
		{
			if (InCanvasMainCameraTransform.localPosition.x > MainCameraLeftMoveLimit.localPosition.x)
			{
				if (PlayerSummonerUnit.transform.localPosition.x < UnitTrackingTransform.localPosition.x + InCanvasMainCameraTransform.localPosition.x)
				{
					m_CameraMoveValue = -(PlayerSummonerUnit.MoveSpeed * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale) * Time.timeScale;
					InCanvasMainCameraTransform.localPosition -= PlayerSummonerUnit.MoveSpeed * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale
						* Time.timeScale;
				}
			}

			if (InCanvasMainCameraTransform.localPosition.x < MainCameraLeftMoveLimit.localPosition.x)
			{
				m_CameraMoveValue = Vector3.zero;
				InCanvasMainCameraTransform.localPosition = MainCameraLeftMoveLimit.localPosition;
			}

			m_MainCamera.transform.localPosition = InCanvasMainCameraTransform.localPosition * m_WorldSpaceCanvasScale;
		}
	}
	#endregion
	
	/// <summary>
	/// Returns the camera to the origin and resets the status to None before the base teardown
	/// runs.
	/// </summary>
	protected override void OnDestroy()
	{
		m_PlayerUnitPlatoon = null;
	
		m_MainCamera.transform.localPosition = Vector3.zero;
	
		SetStatus(BattleStageSceneStatus.None);

		base.OnDestroy();
	}
	
	#region << 召喚士召喚処理 >>
	/// <summary>
	/// Loads both summoner prefabs, then creates the player summoner under the unit canvas at its
	/// start transform, with its platoon status, the Player side, summon number 0 and its spawnable
	/// unit prefabs. In Continue status it stops there at ContinuePosition, leaving the enemy
	/// summoner, the drops and the damage lists untouched. Otherwise it builds the enemy summoner
	/// the same way, attaches stage drops and sizes the damage lists.
	/// </summary>
	public void CreateSummonerUnit()
	{
		PlayerSummonerPrefab = ResourceLoader.Load("Prefabs/Unit/" + PlayerSummonerUnitName);
		if (null == PlayerSummonerPrefab)
		{
			Debug.LogError(this.name + " : プレイヤー召喚士プレハブが読み込めていません。" + "Prefabs/Unit/" + m_PlayerUnitPlatoon.SummonerUnitContainer.UnitBaseRecord._UnitPrefabName);
		}
		
		EnemySummonerPrefab = ResourceLoader.Load("Prefabs/Unit/" + EnemySummonerUnitName);
		if (null == EnemySummonerPrefab)
		{
			Debug.LogError(this.name + " : 敵召喚士プレハブが読み込めていません。" + "Prefabs/Unit/" + m_EnemyUnitPlatoon.SummonerUnitContainer.UnitBaseRecord._UnitPrefabName);
		}

		#region << プレイヤー召喚士召喚処理 >>
		Debug.Log("プレイヤー召喚士の生成処理を開始します。");
		GameObject __SummonerGameObject = Instantiate(PlayerSummonerPrefab) as GameObject;
		
		if (null == __SummonerGameObject)
		{
			Debug.LogError("生成したプレイヤー召喚士ユニットのSummonerPrefabの読み込みに取得に失敗しました。");
			return;
		}

		PlayerSummonerUnit = __SummonerGameObject.GetComponent<SummonerUnit>();
		if (null == PlayerSummonerUnit)
		{
			Debug.LogError("生成したプレイヤー召喚士ユニットのUnitTypeはSummonerUnit以外の設定になっていないでしょうか？\u3000取得出来ません。");
			return;
		}
		PlayerSummonerUnit.SetUnitStatus (m_PlayerUnitPlatoon.SummonerUnitContainer.UnitStatus);
		__SummonerGameObject.transform.parent        = UnitCanvas.gameObject.transform;
		__SummonerGameObject.transform.localPosition = PlayerSummonerStartTransform.localPosition;
		__SummonerGameObject.transform.localScale    = Vector3.one;
		PlayerSummonerUnit.Friend_or_Foe             = Friend_or_Foe.Player;
		PlayerSummonerUnit.SummonNumber              = 0;
		
		// During StageSetting this runs before SetUI, which registers the same gauge for the first
		// summoner; this branch lets a recreated player summoner take over the PvP gauge.
		if (null != SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance)
		{
			PlayerSummonerUnit.RegistHPGauge(SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance.PlayerHP_Gauge, true, HPGaugeDestroyType.None);
		}

		for (int i = 0; i < PlayerSpawnUnitContainerArray.Length; i++)
		{
			PlayerSummonerUnit.AddBattleUnitPrefab(
				PlayerSpawnUnitContainerArray[i].UnitBaseRecord._UnitPrefabName);
		}
		
		Debug.Log(this.gameObject.name + "プレイヤー召喚士の召喚処理が完了しました。");
		
		if(IsSelectStatus(BattleStageSceneStatus.Continue))
		{
			__SummonerGameObject.transform.localPosition = ContinuePosition;
			return;
		}
		#endregion

		#region << 敵召喚士召喚処理 >>
		Debug.Log("敵召喚士の生成処理を開始します。");
		__SummonerGameObject = Instantiate(EnemySummonerPrefab) as GameObject;
		if (null == __SummonerGameObject)
		{
			Debug.LogError("生成した敵召喚士ユニットのSummonerPrefabの読み込みに失敗しました。");
			return;
		}
		
		EnemySummonerUnit = __SummonerGameObject.GetComponent<SummonerUnit>();
		if (null == EnemySummonerUnit)
		{
			Debug.LogError("生成した敵召喚士ユニットのUnitTypeはSummonerUnit以外の設定になっていないでしょうか？\u3000取得出来ません。");
			return;
		}
		EnemySummonerUnit.SetUnitStatus (m_EnemyUnitPlatoon.SummonerUnitContainer.UnitStatus);
		__SummonerGameObject.transform.parent        = UnitCanvas.gameObject.transform;
		__SummonerGameObject.transform.localPosition = EnemySummonerStartTransform.localPosition;
		__SummonerGameObject.transform.localScale    = Vector3.one;
		EnemySummonerUnit.Friend_or_Foe              = Friend_or_Foe.Enemy;

		for (int i = 0; i < EnemySpawnUnitContainerArray.Length; i++)
		{
			EnemySummonerUnit.AddBattleUnitPrefab(
				EnemySpawnUnitContainerArray[i].UnitBaseRecord._UnitPrefabName);
		}
		
		Debug.Log(this.gameObject.name + "敵召喚士の召喚処理が完了しました。");
		// ステージドロップアイテムのセットを行います。
		if(null != stageDropItemList) {
			// Stage drops are attached to the enemy summoner object only in portal missions; in
			// any other mission a non-null drop list only logs an error.
			switch(this.BattleStageSceneMissionType) {
			case BattleStageSceneMissionType.MissionDefeatPortal:
				GenerateDropItem(__SummonerGameObject, stageDropItemList);
				break;
				
			default:
				Debug.LogError(this.name + " : BattleStageSceneMissionType" + this.BattleStageSceneMissionType + "にクリア時のアイテム設定は仕様外です。\u3000設定しないで下さい。");
				break;
			}
		}
		
		#endregion

		// One damage slot per player spawn unit plus one, so 5 spawn units give both lists 6
		// entries.
		RefResultData.ResizeDamageList(PlayerSpawnUnitContainerArray.Length + 1);
	}

	/// <summary>
	/// Adds one BattleStageDropItem component per drop to the parent, so several drops mean several
	/// components on the same GameObject; an empty list adds none.
	/// </summary>
	public static void GenerateDropItem(GameObject parent, List<api_json.drop_item> dropItemList)
	{
		for(int i = 0; i < dropItemList.Count; ++i) {
			api_json.drop_item drop_item = dropItemList[i];
			BattleStageDropItem item = parent.AddComponent<BattleStageDropItem>();
			item.SetItem(drop_item);
		}
	}
	#endregion
	
	private void CameraControlTransformCheck()
	{
		
	}

	#region << データ処理 >>

	/// <summary>
	/// Chooses the request by the current quest type: PvP sends only win or lose, and every other
	/// quest type sends the full quest result. The returned connection has already been queued.
	/// </summary>
	public static NetworkHelper.ApiConnection ConnectResult(BattleStageResultState resultState, int attackDamage, NetworkHelper.ApiConnection.OnCompleteDelegate onSubComplete)
	{
		NetworkHelper.ApiConnection resultApiConnection = null;
		QuestType questType =  BattleStageSceneInstance.CurrentQuestType;
		switch (questType) {
		case QuestType.PvP:
			resultApiConnection = CallPvPResult(resultState, onSubComplete);
			break;
		default:
			resultApiConnection = CallQuestResult(resultState, attackDamage, onSubComplete);
			break;
		}
		return resultApiConnection;
	}

	private static NetworkHelper.ApiConnection CallPvPResult(BattleStageResultState resultState, NetworkHelper.ApiConnection.OnCompleteDelegate onSubComplete)
	{
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete =
			(NetworkHelper.ResponseRoot.Result result) => 
		{
			onSubComplete(result);
		};

		// Clear is sent as 1, and every other result state as 0.
		NetworkHelper.ApiConnection resultApiConnection = new NetworkHelper.PvPResultConnection(
			BattleStageScene.BattleStageSceneInstance.transform
			, onComplete
			, resultState == BattleStageResultState.Clear ? 1 : 0);

		ApiConnector.Instance.AddConnection(resultApiConnection);
		return resultApiConnection;
	}


	/// <summary>
	/// Collects the unique IDs of the coin drops, plus the treasure chest drops only on a clear.
	/// These go out with the battle ID from quest start, the result state as an int, the attack
	/// damage and the battle counters.
	/// </summary>
	private static NetworkHelper.ApiConnection CallQuestResult(BattleStageResultState resultState, int attackDamage, NetworkHelper.ApiConnection.OnCompleteDelegate onSubComplete)
	{
		BattleStageScene sceneInstance = BattleStageScene.BattleStageSceneInstance;
		
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete =
			(NetworkHelper.ResponseRoot.Result result) =>
		{
			// The completion handler first updates local progress on a clear, then passes the
			// result on, possibly after a warning dialog.
			NetworkHelper.QuestResult.Result responce = result as NetworkHelper.QuestResult.Result;
			
			// ステージ進行状況をローカルで変更する。
			int stageID = sceneInstance.BattleStageInfoContainer.StageID;
			int battleStageNum = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetBattleStageNum(sceneInstance.CurrentQuestType);
			if (resultState == BattleStageResultState.Clear)
			{
				if(sceneInstance.CurrentQuestType == QuestType.NormalQuest ||
					sceneInstance.CurrentQuestType == QuestType.Advent ||
					sceneInstance.CurrentQuestType == QuestType.DefensiveBattle ||
					sceneInstance.CurrentQuestType == QuestType.ChallengerOfTower
					) {
					// On a clear, the entry equal to stageID is moved from stageInfo.s into stageInfo.c
					// and stageInfo.c is re-sorted. For example, c {1,2}, s {3,4} and stageID 3 give
					// c {1,2,3} and s {4}. This edits the local player record, not a copy.
					api_json.stage_info stageInfo = PlayerData.Instance.GetPlayer().GetStageInfoByQuestType(sceneInstance.CurrentQuestType);
					List<int> cleared = new List<int>(battleStageNum);
					for(int i = 0; i < stageInfo.c.Length; ++i) {
						cleared.Add( stageInfo.c[i] );
					}
					List<int> stays = new List<int>(battleStageNum);
					for(int i = 0; i < stageInfo.s.Length; ++i) {
						if(stageID == stageInfo.s[i]) {
							cleared.Add(stageID);
						}
						else{
							stays.Add(stageInfo.s[i]);
						}
					}
					cleared.Sort();
					stageInfo.c = cleared.ToArray();
					stageInfo.s = stays.ToArray();
				}
			}
			// onSubComplete runs once in either branch, directly or from the dialog's hide
			// callback.
			if(responce.overflow != 0) {
				//送信数を超過した時のみ、warningを出す。
				//OKが押された時にダイアログが消えてから、結果画面に進む。
				DialogBase.OnDialogHide HandleHide =
				(DialogBase.DialogResult dialogResult) =>
				{
					onSubComplete(result);
				};
				WarningDialog.Args warningArgs = new WarningDialog.Args( PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"),
				                                                        string.Empty,
				                                                        PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_SENDUPPERLIMITITEMS"),
				                                                        false);
				WarningDialog.ShowDialog(sceneInstance.NotImageEffectCanvas.transform, HandleHide, warningArgs);
			}
			else{
				onSubComplete(result);
			}
		};
		
		List<ulong> dropItemIdList = new List<ulong>();
		int coinDropItemListCount = SingletonMonoBehaviour<BattleStageCoinBehaivour>.Instance.GetDropItemDataList.Count;
		for(int i = 0; i < coinDropItemListCount; ++i) {
			dropItemIdList.Add( SingletonMonoBehaviour<BattleStageCoinBehaivour>.Instance.GetDropItemDataList[i].DropItem.unique_id );
		}
		
		// The chest count stays 0 unless the stage is cleared, and it is sent separately from the
		// ID list.
		int treaseChestDropItemListCount = 0;
		if(resultState == BattleStageResultState.Clear) {
			treaseChestDropItemListCount = SingletonMonoBehaviour<BattleStageSceneTreasureChestBehaivour>.Instance.GetDropItemDataList.Count;
			for(int i = 0; i < treaseChestDropItemListCount; ++i) {
				dropItemIdList.Add( SingletonMonoBehaviour<BattleStageSceneTreasureChestBehaivour>.Instance.GetDropItemDataList[i].DropItem.unique_id );
			}
		}
		
		NetworkHelper.ApiConnection resultApiConnection = new NetworkHelper.QuestResultConnection(
			BattleStageScene.BattleStageSceneInstance.NotImageEffectCanvas.transform
			, onComplete
			, PlayerData.Instance.GetTemporaryVariables().GetQuestStartResult().battle_id
			, (int)resultState
			, dropItemIdList.ToArray()
			, attackDamage
			, sceneInstance.GetTotalDiedCount(Friend_or_Foe.Enemy)
			, sceneInstance.GetTotalBossDiedCount(Friend_or_Foe.Enemy)
			, treaseChestDropItemListCount
			, sceneInstance.GetTotalVehicleActiveSkillUseCount(Friend_or_Foe.Player)
			, sceneInstance.GetTotalSummonedCount(Friend_or_Foe.Player));



		ApiConnector.Instance.AddConnection(resultApiConnection);
		return resultApiConnection;
	}

	/// <summary>
	/// Player goes to index 0 and Enemy to index 1; any other side value is ignored, and the
	/// matching getter returns 0 for it.
	/// </summary>
	public void IncrementTotalSummonedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			totalSummonedCount[0]++;
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			totalSummonedCount[1]++;
		}
	}

	public int GetTotalSummonedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			return totalSummonedCount[0];
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			return totalSummonedCount[1];
		}
		return 0;
	}

	public void IncrementTotalDiedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			totalDiedCount[0]++;
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			totalDiedCount[1]++;
		}
	}

	public int GetTotalDiedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			return totalDiedCount[0];
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			return totalDiedCount[1];
		}
		return 0;
	}

	public void IncrementTotalBossDiedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			totalBossDiedCount[0]++;
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			totalBossDiedCount[1]++;
		}
	}

	public int GetTotalBossDiedCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			return totalBossDiedCount[0];
		}
		else if(friendOrFoe == Friend_or_Foe.Enemy)
		{
			return totalBossDiedCount[1];
		}
		return 0;
	}

	/// <summary>
	/// Only the player side is counted; the getter returns 0 for any other side.
	/// </summary>
	public void IncrementTotalVehicleActiveSkillUseCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			totalVehicleActiveSkillUseCount++;
		}
	}

	public int GetTotalVehicleActiveSkillUseCount(Friend_or_Foe friendOrFoe)
	{
		if(friendOrFoe == Friend_or_Foe.Player)
		{
			return totalVehicleActiveSkillUseCount;
		}
		return 0;
	}
	#endregion
}
