/*
 * Shows the base unit's name and star icon, and its current versus post-mix level and rarity, for
 * evolution or limit break. Set stores the base and material units, then calls SetInfo to fill the
 * texts and icons. It then calls SetActive, which toggles the prompt and info panels based on
 * which units are chosen and whether the selection list has entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユニット合成(進化・限界突破)ユニット情報ビュー
/// </summary>
public class EvolutionUnitInfoView : MonoBehaviour
{
	[SerializeField]
	private GameObject Select1;
	[SerializeField]
	private GameObject Select2;
	[SerializeField]
	private GameObject BaseInfo;
	[SerializeField]
	private GameObject Info;
	[SerializeField]
	private GameObject Next;
	[SerializeField]
	private GameObject NoUnit;
	[SerializeField]
	private GameObject NoMaterial;
	[SerializeField]
	private Text CurrentLevel;
	[SerializeField]
	private Image CurrentRarity;
	[SerializeField]
	private Text NextLevel;
	[SerializeField]
	private Image NextRarity;

	private UnitContainer baseData;
	private UnitContainer materialData;

	/// <summary>
	/// ステータス表示の設定
	/// </summary>
	private void SetStatusView(UnitStatus status, UnitParametersRecord record)
	{
		// The atlas is reloaded on every call. Array.Find returns null when no sprite is named
		// "star_<rarity>_icon", which leaves the image with no sprite.
		Sprite[] decoration_atlas = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/unit_icon_decoration_atlas");	// アトラスから全てのスプライト情報を取得

		Text level = this.CurrentLevel;
		Image rarity = this.CurrentRarity;


		//現在の表示
		level.text = status.Level.ToString();
		rarity.sprite = Array.Find(decoration_atlas, (sprite) =>
			{
				return sprite.name.Equals("star_" + status.Rarity + "_icon"); // そのまま入っている画像名からピックアップ
			}
		);

		//進化後の表示
		level = this.NextLevel;
		rarity = this.NextRarity;

		// The next-state values come from the parameters record built in SetInfo for the chosen
		// mix type.
		level.text = record._Level.ToString();
		rarity.sprite = Array.Find(decoration_atlas, (sprite) =>
			{
				return sprite.name.Equals(("star_" + record._Rarity) + "_icon");
			}
		);
	}

	/// <summary>
	/// 進化パネルビューの設定
	/// [引数]進化タイプ
	/// </summary>
	private void SetInfo(MixType type)
	{
		Text text = this.BaseInfo.transform.Find("Name/Text").GetComponent<Text>();	// テキストスクリプト取得
		Image image = this.BaseInfo.transform.Find("Name/Image").GetComponent<Image>();	// イメージスクリプト取得

		// With no base unit, the name, star and status views keep whatever they showed before.
		if (this.baseData != null)
		{
			// テキスト設定
			int text_id = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(this.baseData.UnitBaseRecord._UnitPrefabName).text_id;
			text.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(text_id);

			// 進化後のユニットのパラメータを取得しステータス表示を更新する
			Sprite[] decoration_atlas = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/unit_icon_decoration_atlas");	// アトラスから全てのスプライト情報を取得
			image.sprite = Array.Find(decoration_atlas, (sprite) =>
				{
					return sprite.name.Equals("star_" + baseData.UnitStatus.Rarity + "_icon"); // そのまま入っている画像名からピックアップ
				}
			);

			int rarity = 0;
			UnitParametersRecord parameters = null;
			switch( type )
			{
			// Evolution shows one rarity higher at level 1; for example, rarity 3 becomes rarity 4
			// at level 1.
			case MixType.Evolution:
				rarity = this.baseData.UnitStatus.Rarity + 1;
				parameters = SingletonMonoBehaviour<UnitParametersManager>.Instance.GetUnitParametersFromName(this.baseData.UnitBaseRecord._UnitPrefabName).getParametersRecord(rarity, 1);
				break;
			// Arousal keeps the current rarity and raises the level by 10; for example, level 20
			// becomes 30. Here the local rarity holds that level.
			case MixType.Arousal:
				rarity = this.baseData.UnitStatus.Level + 10;
				parameters = SingletonMonoBehaviour<UnitParametersManager>.Instance.GetUnitParametersFromName(this.baseData.UnitBaseRecord._UnitPrefabName).getParametersRecord(this.baseData.UnitStatus.Rarity, rarity);
				break;
			}
			this.SetStatusView(this.baseData.UnitStatus, parameters);	// ステータス表示
		}
	}

	/// <summary>
	/// 表示非表示の設定
	/// [引数]ユニット選択のリストビュー
	/// </summary>
	private void SetActive(UnitListView listView)
	{
		// With no base unit, Select1 or NoUnit shows depending on whether the list has entries.
		// With a base unit, Select2 and BaseInfo or NoMaterial show. Info and Next need both
		// units.
		this.Select1.SetActive(this.baseData == null && listView.Count > 0);
		this.Select2.SetActive(this.baseData != null && listView.Count > 0);
		this.BaseInfo.SetActive(this.baseData != null && listView.Count > 0);
		this.Info.SetActive(this.baseData != null && this.materialData != null);
		this.Next.SetActive(this.baseData != null && this.materialData != null);
		this.NoUnit.SetActive(this.baseData == null && !(listView.Count > 0));
		this.NoMaterial.SetActive(this.baseData != null && !(listView.Count > 0));
	}

	/// <summary>
	/// ユニット情報ビューの更新
	/// [引数]ベースにするユニット 素材にするユニット ユニット選択のリストビュー
	/// </summary>
	public void Set(UnitContainer baseData, UnitContainer materialData, UnitListView listView, MixType type)
	{
		this.baseData = baseData;
		this.materialData = materialData;

		// Both fields are set first, because SetInfo and SetActive read them.
		this.SetInfo(type);
		this.SetActive(listView);
	}
}
