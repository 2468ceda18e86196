/*
 * Shows a unit after fusion: name, level, HP, attack, defense and weapon type from master data,
 * its illustration and rarity stars. Initialize fills every field and plays the completion sound.
 * OK hides the dialog. For an evolution reaching rarity 6, a logged-in player also gets a Facebook
 * share button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitMixResultDialog : DialogBase
{
	private const string UNIT_THUMBNAIL			= "Graphics/Texture/UI/UnitIllust/";
	private const int RARITY_MAX				= 6;
	private const float OK_BUTTON_POS_X			= -240.0f;

	[SerializeField] private Text m_NameText;
	[SerializeField] private Text m_LevelText;

	[SerializeField] private Text m_HPText;
	[SerializeField] private Text m_AttackText;
	[SerializeField] private Text m_DefenseText;
	[SerializeField] private Text m_TypeText;

	[SerializeField] private Image m_UnitImage;
	[SerializeField] private Image m_RarityImage;

	[SerializeField] private GameObject m_OK;
	[SerializeField] private GameObject m_FacebookShare;

	private UnitContainer m_BaseData;

	public void Initialize(UnitContainer _baseData, MixType _type)
	{
		m_BaseData = _baseData;

		// マスターの設定
		MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
		
		// マスターテキスト取得
		int textId = master.GetMasterUnitTable().FindByName(m_BaseData.UnitBaseRecord._UnitPrefabName).text_id;
		// The name comes from the unit master row found by prefab name; its text_id indexes the
		// text table.
		m_NameText.text = master.GetMasterTextTable().GetText(textId);
		m_LevelText.text = m_BaseData.UnitBaseRecord._Level.ToString();
		
		m_HPText.text = m_BaseData.UnitStatus.MaxHP.ToString();
		m_AttackText.text = m_BaseData.UnitStatus.AP.ToString();
		// Defense and weapon type are shown as names: DP and the weapon enum value index their
		// tables, and display_name is a text id.
		textId = master.GetMasterDefenseTable().Find(m_BaseData.UnitStatus.DP).display_name;
		m_DefenseText.text = master.GetMasterTextTable().GetText(textId);
		textId = master.GetMasterWeaponTable().Find((int)m_BaseData.UnitStatus.WeaponType).display_name;
		m_TypeText.text = master.GetMasterTextTable().GetText(textId);
		
		// 画像
		m_UnitImage.sprite = ReplacementResources.XLoad<Sprite>( UNIT_THUMBNAIL + m_BaseData.UnitBaseRecord._UnitPrefabName);
		
		Sprite[] sprites = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/unit_icon_decoration_atlas");
		// Picks the sprite named after the rarity, e.g. rarity 4 gives star_4_icon; if none
		// matches, Array.Find returns null.
		m_RarityImage.sprite = System.Array.Find(sprites, sprite => sprite.name.Equals("star_" + m_BaseData.UnitBaseRecord._Rarity + "_icon"));
		
		m_OK.SetActive(true);
		// The share button shows only for an evolution at rarity 6 or more while logged in. The OK
		// position below tests only evolution and rarity: x -240 when that pair holds, x 0
		// otherwise.
		m_FacebookShare.SetActive(_type == MixType.Evolution && m_BaseData.UnitBaseRecord._Rarity >= RARITY_MAX && FacebookManager.Instance.IsLogined);

		// ランクアップ＆最大値の場合はFacebookへの共有ボタンが追加される
		if( _type == MixType.Evolution && m_BaseData.UnitBaseRecord._Rarity >= RARITY_MAX )
		{
			// 乱暴だけどこのボタンの座標をズラす
			m_OK.transform.localPosition = new Vector3(OK_BUTTON_POS_X ,m_OK.transform.localPosition.y, m_OK.transform.localPosition.z);
		}
		else
		{
			// 乱暴だけどこのボタンの座標をズラす
			m_OK.transform.localPosition = new Vector3(0.0f ,m_OK.transform.localPosition.y, m_OK.transform.localPosition.z);
		}

		AudioPlayer.PlaySe2D("SFX_fusion_complete", "Se2D", null );
	}

	public void OnClickDone()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null );
		Hide();
	}

	public void OnFacebookShareClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null );

		// Passed to ShareLink as its callback; when invoked it queues a FacebookFeedConnection
		// whose result is only logged.
		FacebookManager.OnCallbackDelegate callBack = () =>
		{
			// feed送信
			NetworkHelper.FacebookFeedConnection connect = new NetworkHelper.FacebookFeedConnection( transform, (result) =>
			                                                                                        {
																											Debug.Log("Share Finish!!");
																										});
																												
			ApiConnector.Instance.AddConnection(connect);
		};

		// 共有を開始
		MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
		// The share uses the evolve message plus the unit's display name, looked up as in
		// Initialize.
		string emessage = master.GetMasterTextTable().GetText("DESCRIPTION_FACEBOOKFEEDEVOLVE");
		int textId = master.GetMasterUnitTable().FindByName(m_BaseData.UnitBaseRecord._UnitPrefabName).text_id;
		string unitName = master.GetMasterTextTable().GetText(textId);
		StartCoroutine(FacebookManager.Instance.ShareLink(emessage, unitName, callBack));
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, UnitContainer _baseData, MixType _type)
	{
		// ダイアログ表示
		UnitMixResultDialog result = ShowDialog<UnitMixResultDialog>( "Prefabs/UI/UnitMixResultDialog", _parent, _onHide );
		if( null == result )
		{
			return;
		}
		
		result.Initialize(_baseData, _type);
	}
}
