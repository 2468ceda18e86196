/*
 * Runs the player summoner's skill buttons. Each frame Update fills every skill gauge by TimeScale
 * divided by the target frame rate, so a gauge whose maxValue is in seconds fills in that many
 * seconds. A full gauge hides its fill and shows its available object. Manual and auto presses
 * share one chain of checks, fire the skill and reset the gauge through
 * DisableSkillsAvailableEffect. Rebuild binds a summoner, sets up its gauges and icons, and
 * reveals the icon buttons that Awake hid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerSkillController : SingletonMonoBehaviour<PlayerSkillController>
{
	[SerializeField]
	private SummonerUnit m_PlayerSummonerUnit;

	[SerializeField]
	private GameObject[] m_IconButtonArray;

	[SerializeField]
	private Image m_PlayerSummonerIcon;

	[SerializeField]
	private Slider m_PlayerSummonerHPGauge;

	[SerializeField]
	private List<Image> m_PlayerSummonerSkillIconList;

	/// <summary>
	/// Indexed like m_SkillsAvailableList and the skill number; PlayerAutoContorlUI also reads this
	/// list.
	/// </summary>
	[SerializeField]
	private List<Slider> m_SkillGaugeList;
	public List<Slider> SkillGaugeList
	{
		get
		{
			return this.m_SkillGaugeList;
		}
	}

	[SerializeField]
	private List<GameObject> m_SkillsAvailableList = new List<GameObject>();
	public List<GameObject> SkillAvailableList
	{
		get
		{
			return this.m_SkillsAvailableList;
		}
	}

	[SerializeField]
	private List<GameObject> m_GuideAnchorList;
	/// <summary>
	/// Created on first enable, one per anchor, and indexed by skill number.
	/// </summary>
	private List<GameObject> m_GuideArrowlist = new List<GameObject>();

	private bool guideArrowEnabled = false;

	public bool GuideArrowEnabled
	{
		get
		{
			return this.guideArrowEnabled;
		}
		set
		{
			this.guideArrowEnabled = value;
			if(!this.guideArrowEnabled)
			{
				for(int i = 0;i < this.m_GuideArrowlist.Count;++i)
				{
					if(null == this.m_GuideArrowlist[i])
					{
						continue;
					}
					this.m_GuideArrowlist[i].SetActive(false);
				}
			}
			else
			{
				// Arrows are built only once; later enables reuse them.
				if(this.m_GuideArrowlist.Count == 0)
				{
					for(int i = 0,listNum = this.m_GuideAnchorList.Count;i < listNum;++i)
					{
						UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(ResourceLoader.Load("Prefabs/UI/TutorialGuideArrow")) as UnityEngine.GameObject;
						GameUtility.InitTransform(this.m_GuideAnchorList[i].transform, gameObject);
						GameUtility.SetSortingLayer(gameObject, SortingLayerType.UI, 2);
						gameObject.SetActive(false);
						this.m_GuideArrowlist.Add(gameObject);
					}
				}

				// Needs at least as many arrows, and so anchors, as available objects; it shows
				// arrows only for skills already available.
				for(int i = 0;i < this.m_SkillsAvailableList.Count;++i)
				{
					if(null == this.m_GuideArrowlist[i])
					{
						continue;
					}

					if(!this.m_SkillsAvailableList[i].activeSelf)
					{
						continue;
					}

					this.m_GuideArrowlist[i].SetActive(true);
				}
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		// Icon buttons stay hidden until Rebuild has a summoner to show.
		for(int i = 0; i< this.m_IconButtonArray.Length;++i)
		{
			this.m_IconButtonArray[i].SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Gauges and available objects are matched by index, so a count mismatch is logged.
		if(this.SkillGaugeList.Count != this.m_SkillsAvailableList.Count)
		{
			Debug.LogError(string.Format("SkillGaugeList={0}でSkillsAvailableList={1}！一緒の数じゃないとだめ！",this.SkillGaugeList.Count,this.m_SkillsAvailableList.Count));
		}

		for(int i = 0;i < this.m_SkillsAvailableList.Count;++i)
		{
			var canvas = this.m_PlayerSummonerSkillIconList[i].canvas;

			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_skill_button_full")) as UnityEngine.GameObject;
			GameUtility.InitTransform(this.m_SkillsAvailableList[i].transform, gameObject);
			// One sorting order above the icon's canvas, so the full effect draws over the icon.
			GameUtility.SetSortingLayer(gameObject, canvas.sortingLayerID, canvas.sortingOrder + 1);
		}

		this.Rebuild(BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit);
	}

	private void Update()
	{
		this.SkillGaugeUpdate();
	}

	public void Rebuild(SummonerUnit summonerUnit)
	{
		this.m_PlayerSummonerUnit = summonerUnit;

		this.m_PlayerSummonerIcon.sprite = this.m_PlayerSummonerUnit.UnitIcon;

		this.m_PlayerSummonerUnit.RegistHPGauge(this.m_PlayerSummonerHPGauge, true, HPGaugeDestroyType.None);

		this.SetSkillButton();

		for(int i = 0; i< this.m_IconButtonArray.Length;++i)
		{
			this.m_IconButtonArray[i].SetActive(true);
		}
	}

	private void SetSkillButton()
	{
		int skillNum = this.m_PlayerSummonerUnit.GetActiveSkillNum();
		for(int index = 0;index < skillNum;++index)
		{
			// The gauge's max is the skill's interval time and it starts empty; gauges past the
			// active skill count are left as they are.
			float intervalTime = this.m_PlayerSummonerUnit.UnitStatus.SkillActionIntervalTimeList[index];
			this.SkillGaugeList[index].maxValue = intervalTime;
			this.SkillGaugeList[index].value = 0f;
			this.SkillGaugeList[index].gameObject.SetActive(true);
			this.m_PlayerSummonerUnit.AddSkillGauge(this.SkillGaugeList[index]);
			this.m_PlayerSummonerSkillIconList[index].sprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetSkillIconAtlas().GetSprite(this.m_PlayerSummonerUnit.GetActiveSkill(index).icon_name);
		}
	}

	public void PlayerSummonerSkillAction(int skillNumber)
	{
		this.CommonSkillAction(skillNumber);
	}

	public void PlayerSummonerAutoSkillAction(int skillNumber)
	{
		this.CommonSkillAction(skillNumber);
	}

	/// <summary>
	/// Guards run in order and return silently, except Freeze, Weak or KnockBack, which play the
	/// button sound as feedback. Outside PvP the skill also waits for the gray-scale fade-in to
	/// finish and then starts its fade-out.
	/// </summary>
	private void CommonSkillAction(int skillNumber)
	{
		// 所持チェック
		if(!this.m_PlayerSummonerUnit.SkillsHoldingsCheck(skillNumber))
		{
			return;
		}
		
		if(this.m_PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
		{
			return;
		}
		
		if(!BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play))
		{
			return;
		}
		
		if(BattleStageScene.BattleStageSceneInstance.IsPause)
		{
			return;
		}
		
		if(!this.m_SkillsAvailableList[skillNumber].activeSelf)
		{
			return;
		}
		
		if(this.m_PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
		{
			return;
		}
		
		if(this.m_PlayerSummonerUnit.UnitActionType == UnitActionType.SpecialAttack)
		{
			return;
		}

		// デバフ1：凍結＆衝撃
		if(this.m_PlayerSummonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze) ||
		   this.m_PlayerSummonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak) ||
		   this.m_PlayerSummonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack))
		{
			AudioPlayer.PlaySe2D("SFX_button_push","Se2D");
			return;
		}

		if(!BattleStageScene.BattleStageSceneInstance.IsPvPMode)
		{
			if(!SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.IsFadeInEnd())
			{
				return;
			}

			SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.FadeOut();
		}

		this.m_PlayerSummonerUnit.SkillAction(skillNumber);
		// Resets the gauge to zero and hides the available object; the activeSelf guard above
		// ensures this takes effect.
		this.DisableSkillsAvailableEffect(skillNumber);
	}

	private void SkillGaugeUpdate()
	{
		if(null == this.m_PlayerSummonerUnit)
		{
			return;
		}
		
		// Gauges stop filling while not playing, while paused, or when charging is not permitted.
		// If the summoner died meanwhile, all available effects are cleared, which zeroes the full
		// gauges.
		if(!BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play) ||
		   BattleStageScene.BattleStageSceneInstance.IsPause || !BattleStageScene.BattleStageSceneInstance.PermitSkillGaugeCharge)
		{
			if(this.m_PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
			{
				for(int i = 0;i < this.SkillGaugeList.Count;++i)
				{
					this.DisableSkillsAvailableEffect(i);
				}
			}
			return;
		}
		
		if(this.m_PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
		{
			return;
		}

		for(int i = 0;i < this.SkillGaugeList.Count;++i)
		{
			var slider = this.SkillGaugeList[i];
			if(null == this.m_PlayerSummonerUnit)
			{
				this.DisableSkillsAvailableEffect(i);
				if(slider.value != 0f && slider.value != slider.maxValue)
				{
					slider.value = 0f;
				}
			}
			else if(slider.value == slider.maxValue)
			{
				this.EnableSkillsAvailableEffect(i);
			}
			else
			{
				// The maxValue terms cancel, so each frame adds TimeScale / targetFrameRate; at 60
				// and TimeScale 1, a 3-second gauge fills in 180 frames. The Slider clamps at
				// maxValue, which lets the full check above use equality.
				slider.value += slider.maxValue / (Application.targetFrameRate * slider.maxValue) * GameSystem.Instance.TimeScale;
			}
		}
	}

	/// <summary>
	/// Only sets values; the next Update sees full gauges and shows the available effects.
	/// </summary>
	public void ActiveSkillGaugeFull()
	{
		for(int i = 0;i < this.SkillGaugeList.Count;++i)
		{
			this.SkillGaugeList[i].value = this.SkillGaugeList[i].maxValue;
		}
	}

	public void PlayerDamageEffect()
	{
		// Parented under the HP gauge at zero offset and unit scale.
		UnityEngine.GameObject PlayerDamageEffect = UnityEngine.Object.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_hero_hp_damage")) as UnityEngine.GameObject;
		PlayerDamageEffect.transform.SetParent(this.m_PlayerSummonerHPGauge.transform);
		PlayerDamageEffect.transform.localScale = UnityEngine.Vector3.one;
		PlayerDamageEffect.transform.localPosition = Vector3.zero;

		GameUtility.SetSortingLayer(PlayerDamageEffect,SortingLayerType.Effect);
	}

	private void EnableSkillsAvailableEffect(int skillNumber)
	{
		// Indexes beyond the available list are ignored, and the activeSelf check makes repeated
		// calls do nothing.
		if(this.m_SkillsAvailableList.Count <=  skillNumber)
		{
			return;
		}

		if(this.m_SkillsAvailableList[skillNumber].activeSelf)
		{
			return;
		}

		// ゲージの見せない処理
		this.SkillGaugeList[skillNumber].fillRect.gameObject.SetActive(false);

		this.m_SkillsAvailableList[skillNumber].SetActive(true);

		// ガイド矢印
		if(!this.GuideArrowEnabled)
		{
			return;
		}

		this.m_GuideArrowlist[skillNumber].SetActive(true);
	}

	private void DisableSkillsAvailableEffect(int skillNumber)
	{
		if(this.m_SkillsAvailableList.Count <=  skillNumber)
		{
			return;
		}
		
		// Only a gauge currently shown as available is reset, so calling this on a filling gauge
		// keeps its progress.
		if(!this.m_SkillsAvailableList[skillNumber].activeSelf)
		{
			return;
		}

		// ゲージ
		this.SkillGaugeList[skillNumber].value = 0f;
		this.SkillGaugeList[skillNumber].fillRect.gameObject.SetActive(true);

		this.m_SkillsAvailableList[skillNumber].SetActive(false);

		// ガイド矢印
		if(!this.GuideArrowEnabled)
		{
			return;
		}

		this.m_GuideArrowlist[skillNumber].SetActive(false);
	}
}
