/*
 * Changes a summoned rock's sprite and effects as its HP falls. Each frame it turns the HP lost
 * into a percent and picks a sprite from m_MutateSprites by that percent. It spawns a crystal
 * particle at each later stage and a break particle when the index runs past the list. Once the
 * loss reaches 77 percent it swaps the normal crystal effect for a danger one. Start sorts the
 * effects just above the sprite renderer and hides them before the first update.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnitInformation))]
public class SummonRockChanger : UnityEngine.MonoBehaviour
{
	//HPに応じて変わる岩のイメージ
	[SerializeField]
	private SpriteRenderer m_MutateSpriteRenderer = null;
	//通常時のクリスタルエフェクト
	[SerializeField]
	private GameObject m_NormalCrystalEffect = null;
	//危険時のクリスタルエフェクト
	[SerializeField]
	private GameObject m_DangerCrystalEffect = null;
	//背景エフェクト
	[SerializeField]
	private GameObject m_BGEffect = null;

	//エフェクト親
	[SerializeField]
	private Transform m_EffectParent_Transform = null;

	//HPに応じて切り替える岩のスプライト
	[SerializeField]
	private List<Sprite> m_MutateSprites = null;

	//クリスタルブレイクパーティクルの名前
	[SerializeField]
	private string m_BreakCrystalEffectName = null;
	//ブレイクパーティクルの名前
	[SerializeField]
	private string m_BreakEffectName = null;

	//自分のユニットインフォメーション
	private UnitInformation m_UnitInformation;

	void Start()
	{
		//自分のユニットインフォメーション
		this.m_UnitInformation = this.GetComponent<UnitInformation>();

		//通常時のクリスタルエフェクト
		GameUtility.SetSortingLayer(this.m_NormalCrystalEffect, this.m_MutateSpriteRenderer.sortingLayerID, this.m_MutateSpriteRenderer.sortingOrder + 1);
		this.m_NormalCrystalEffect.SetActive(false);

		//危険時のクリスタルエフェクト
		GameUtility.SetSortingLayer(this.m_DangerCrystalEffect, this.m_MutateSpriteRenderer.sortingLayerID, this.m_MutateSpriteRenderer.sortingOrder + 1);
		this.m_DangerCrystalEffect.SetActive(false);

		//背景エフェクト
		GameUtility.SetSortingLayer(this.m_BGEffect, SortingLayerType.Background);

		//召喚時のユニットの画像を変える
		this.UpdateSummonRock();
	}

	void Update ()
	{
		this.UpdateSummonRock();
    }

	/// <summary>
	/// 召喚物を壊す時のチェンジメソッド
	/// </summary>
	void UpdateSummonRock()
	{
		//nullかcount==0なら終了
		if (this.m_MutateSprites == null || this.m_MutateSprites.Count == 0)
		{
			return;
		}

		//HPの減少率の計算.(100-hp/maxHp)
		int hpCalculation = 100 - (int)((float)this.m_UnitInformation.UnitStatus.HP / (float)this.m_UnitInformation.UnitStatus.MaxHP * 100f);

		//減少率に応じたイメージを選ぶ。
		Sprite nChangeSprite = null;
		// Example: with 4 sprites and HP 30 of 100, the loss is 70, the step is 100 / 4 = 25 and
		// the index is 70 / 25 = 2; at HP 0 the index is 4, past the list, so the sprite becomes
		// null.
		int crystalChengeEffectNum = hpCalculation / (100 / this.m_MutateSprites.Count);
		if (this.m_MutateSprites.Count > crystalChengeEffectNum)
		{
			nChangeSprite = this.m_MutateSprites[(hpCalculation / (100 / this.m_MutateSprites.Count))];
		}

		//岩のイメージが変わったら上書きする。
		if (this.m_MutateSpriteRenderer.sprite != nChangeSprite)
		{
			//イメージを更新。
			this.m_MutateSpriteRenderer.sprite = nChangeSprite;

			//召喚ユニットが完全に壊れる時のパーティクルをだす
			if (null == nChangeSprite)
			{
				//ブレイクパーティクル
				GameObject effectBreak = (GameObject)Instantiate(ResourceLoader.OneSceneInMemoryLoad("Prefabs/Effects/" + this.m_BreakEffectName));
				effectBreak.transform.SetParent(this.m_EffectParent_Transform);
				effectBreak.transform.localPosition = Vector3.zero;
				effectBreak.transform.localScale = Vector3.one;
				// Drawn two orders above the rock, and so above the crystal effects, which sit one
				// order above it.
				GameUtility.SetSortingLayer(effectBreak, this.m_MutateSpriteRenderer.sortingLayerID, this.m_MutateSpriteRenderer.sortingOrder + 2);
                // parentを破棄で消えてしまうので親を外す
                effectBreak.transform.SetParent(transform.parent, true);
            }
			//召喚ユニットが壊れる度にクリスタルパーティクルをだす
			else if (0 < crystalChengeEffectNum)
			{
				//クリスタル破壊のパーティクル
				GameObject effectCrystal = (GameObject)Instantiate(ResourceLoader.OneSceneInMemoryLoad("Prefabs/Effects/" + this.m_BreakCrystalEffectName));
				// Runs only for a changed, non-null sprite past index 0, so the first sprite set
				// from Start spawns no particle.
				effectCrystal.transform.SetParent(this.m_EffectParent_Transform);
				effectCrystal.transform.localPosition = Vector3.zero;
				effectCrystal.transform.localScale = Vector3.one;
				GameUtility.SetSortingLayer(effectCrystal, this.m_MutateSpriteRenderer.sortingLayerID, this.m_MutateSpriteRenderer.sortingOrder + 2);
                // parentを破棄で消えてしまうので親を外す
                effectCrystal.transform.SetParent(transform.parent, true);
            }
		}

		//HPの減少率が基準未満なら通常エフェクト
		int gauge = 77;
		// Example: HP 24 of 100 is a loss of 76 and stays normal; HP 23 gives 77 and switches to
		// danger.
		if (gauge > hpCalculation)
		{
			// Both effects start hidden, so the first update shows the normal one when the loss is
			// under 77.
			if (!this.m_NormalCrystalEffect.activeSelf)
			{
				this.m_NormalCrystalEffect.SetActive(true);
				this.m_DangerCrystalEffect.SetActive(false);
			}
		}
		//基準以上なら危険エフェクト
		else
		{
			// The swap happens only while the normal effect is on; if the loss is already 77 or
			// more at the first update, neither effect shows.
			if (this.m_NormalCrystalEffect.activeSelf)
			{
				this.m_NormalCrystalEffect.SetActive(false);
				this.m_DangerCrystalEffect.SetActive(true);
			}
		}
    }
}
