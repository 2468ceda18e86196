/*
 * Lets the player upgrade the hero unit's stats with gold. Start gets the hero unit, binds the
 * InfoList rows to HP, Attack, Defense and Recovery in that order, and wires each row's button to
 * OnClickUpGrade before drawing the view. An upgrade sends a server request. On success a sound
 * and a level-up effect play, then OnApiResult reads the hero again, stores it back and redraws
 * the rows and the gold count.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroPowerUpDialog : DialogBase
{
	[SerializeField]
	private Text GoldText;

	[SerializeField]
	private HeroPowerUpParams[] InfoList;

	[SerializeField]
	private Image m_TeddyIllust;

	[SerializeField]
	private Transform Chara;

	private UnitContainer heroParam;

	private UserUnitManager unitManager;

	private GameObject Effect_level_up;

	/// <summary>
	/// Spawns the level-up effect under parent, or returns null if the prefab fails to load;
	/// OnApiSuccess does not keep the result.
	/// </summary>
	private GameObject CreateEffect(Transform parent)
	{
		GameObject gameObject = ResourceLoader.Load<GameObject>("Prefabs/Effects/Effect_level_up");
		if ((bool)gameObject)
		{
			GameObject gameObject2 = GameObject.Instantiate(gameObject);
			GameUtility.InitTransform(parent, gameObject2);
			return gameObject2;
		}
		return null;
	}

	protected override void Start()
	{
		base.Start();
		unitManager = PlayerData.Instance.GetUserUnitManager();
		GoldText.text = PlayerData.Instance.GetPlayer().GetHaveGold().ToString();
		heroParam = unitManager.GetTeddy();
		m_TeddyIllust.sprite = ResourceLoader.Load<Sprite>("Graphics/Texture/UI/UnitIllust/Teddy");
		for (int i = 0; i < InfoList.Length; i++)
		{
			HeroPowerUpParams heroPowerUpParams = InfoList[i];
			// Rows past index 3 keep this HP default.
			HeroPowerUpParams.ParamType type = HeroPowerUpParams.ParamType.HP;
			switch (i)
			{
			case 0:
				type = HeroPowerUpParams.ParamType.HP;
				break;
			case 1:
				type = HeroPowerUpParams.ParamType.Attack;
				break;
			case 2:
				type = HeroPowerUpParams.ParamType.Defense;
				break;
			case 3:
				type = HeroPowerUpParams.ParamType.Recovery;
				break;
			}
			heroPowerUpParams.Initialize(heroParam, OnClickUpGrade, type);
		}
		UpdateView();
	}

	protected override void Update()
	{
		base.Update();
	}

	private void UpdateView()
	{
		for (int i = 0; i < InfoList.Length; i++)
		{
			HeroPowerUpParams heroPowerUpParams = InfoList[i];
			heroPowerUpParams.UpdateView(heroParam);
		}
		GoldText.text = PlayerData.Instance.GetPlayer().GetHaveGold().ToString();
	}

	public void OnClickBack()
	{
		Hide();
	}

	public void OnClickUpGrade(HeroPowerUpParams.ParamType param)
	{
		// The stat enum is sent to the server as its integer value.
		ApiConnector.GetInstance().AddConnection(new NetworkHelper.HeroPowerUpConnection(base.transform, (int)param, OnApiSuccess));
	}

	private void OnApiSuccess(NetworkHelper.ResponseRoot.Result result)
	{
		AudioPlayer.PlaySe2D("SFX_summon_create", "Se2D");
		CreateEffect(Chara);
		// The arguments are placeholders; OnApiResult does not read them.
		OnApiResult(string.Empty, HttpConnector.Status.Ok, null);
	}

	public void OnApiResult(string apiName, HttpConnector.Status apiStatus, object data)
	{
		// The hero is read again so the redraw shows the upgraded values and the updated gold.
		heroParam = unitManager.GetTeddy();
		unitManager.SetTeddy(heroParam, true);
		UpdateView();
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		HeroPowerUpDialog dialog = ShowDialog<HeroPowerUpDialog>("Prefabs/UI/HeroPowerUpDialog", _parent, _onHide);
	}
}
