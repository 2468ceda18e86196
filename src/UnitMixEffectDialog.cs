/*
 * Plays the fusion effect for a mix, then opens the result dialog. Initialize instantiates the
 * effect prefab and sound for the MixType under m_EffectRoot and places the unit's Spine model
 * inside it. When the effect object is destroyed, Update hides this dialog. OnFinish then opens
 * UnitMixResultDialog with the saved parent, callback, unit and type.
 */
using UnityEngine;

public class UnitMixEffectDialog : DialogBase
{
	[SerializeField] private Transform m_EffectRoot;
	
	// 保存用
	UnitContainer baseData;
	MixType	type;
	GameObject effectObj;
	OnDialogHide onHide;
	Transform parent;
	
	/// <summary>
	/// True only from Initialize until the first frame the effect is gone, so Hide runs once.
	/// </summary>
	bool once = false;

	private void Initialize(Transform parent, UnitContainer baseData, MixType type, OnDialogHide onHide)
	{
		this.parent = parent;
		this.baseData = baseData;
		this.type = type;
		this.onHide = onHide;

		once = true;

		effectObj = CreateEffect();
		GameUtility.InitTransform(m_EffectRoot, effectObj);

		// spine作成
		switch(this.type)
		{
		// Level-up and evolution show one model at Fusion/Unit; limit-break shows two copies at
		// Fusion/Unit_R and Fusion/Unit_L.
		case MixType.LevelUp: // 通常
		case MixType.Evolution:
			CreateSpineModel_LevelUp();
			break;
		case MixType.Arousal: // 限界突破
			CreateSpineModel_Limitbreak();
			break;
		}
	}

	private GameObject CreateEffect()
	{
		// ロード
		GameObject baseObj = null;
		string audioName = string.Empty;

		switch(type)
		{
		case MixType.LevelUp:
			baseObj = ResourceLoader.Load("Prefabs/Effects/Effect_levelup_fusion") as GameObject;
			audioName = "SFX_fusion_levelup";
			break;
		case MixType.Evolution:
			baseObj = ResourceLoader.Load("Prefabs/Effects/Effect_rankup_fusion") as GameObject;
			audioName = "SFX_fusion_evolve";
			break;
		case MixType.Arousal:
			baseObj = ResourceLoader.Load("Prefabs/Effects/Effect_limitbreak_fusion") as GameObject;
			audioName = "SFX_fusion_limitbreak";
			break;
		}

		PEDebug.Test.Assert(baseObj != null, "エフェクトロード失敗 type:" + type);

		AudioPlayer.PlaySe2D(audioName, "Se2D", null);

		// 作成
		return GameObject.Instantiate(baseObj);
	}

	private GameObject CreateSpineModel()
	{
		// The unit's prefab name selects the Spine prefab under Prefabs/Spine/Unit/, and the
		// instance is drawn on the Fade sorting layer.
		string spineModelName = baseData.UnitBaseRecord._UnitPrefabName;

		// ロード
		string path = "Prefabs/Spine/Unit/" + spineModelName;

		GameObject baseObj = ResourceLoader.Load(path) as GameObject;

		PEDebug.Test.Assert(baseObj != null, "Spineモデルロード失敗 path:" + path);

		// 作成
		GameObject obj = GameObject.Instantiate(baseObj);
		GameUtility.SetSortingLayer(obj, SortingLayerType.Fade);
		return obj;
	}

	private void CreateSpineModel_LevelUp()
	{
		// 必要なパス
		Transform trans = effectObj.transform;
		Transform targetTransform = trans.Find("Fusion/Unit");

		// 作成
		var spineObj = CreateSpineModel();

		// 初期化
		GameUtility.InitTransform(targetTransform, spineObj);
	}

	private void CreateSpineModel_Limitbreak()
	{
		// 必要なパス
		Transform trans = effectObj.transform;
		Transform rightTransform = trans.Find("Fusion/Unit_R");
		Transform leftTransform = trans.Find("Fusion/Unit_L");

		// 作成
		GameObject rspineObj = CreateSpineModel();
		GameObject lspineObj = CreateSpineModel();

		// 初期化
		GameUtility.InitTransform(rightTransform, rspineObj);
		GameUtility.InitTransform(leftTransform, lspineObj);
	}

	/// <summary>
	/// !effectObj is true both for null and for a destroyed Unity object, so the hand-off starts
	/// once the effect instance has been destroyed.
	/// </summary>
	protected override void Update()
	{
		// エフェクトが破棄されたら次へ行く
		if(!effectObj && once)
		{
			once = false;
			Hide(OnFinish);
		}
	}

	void OnFinish(object param)
	{
		UnitMixResultDialog.ShowDialog(parent, onHide, baseData, type);
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, UnitContainer _baseData, MixType _type)
	{
		// ダイアログ表示
		UnitMixEffectDialog result = ShowDialog<UnitMixEffectDialog>("Prefabs/UI/UnitMixEffectDialog", _parent, null);
		if( null != result )
		{
			result.Initialize(_parent, _baseData, _type, _onHide);
		}
	}
}
