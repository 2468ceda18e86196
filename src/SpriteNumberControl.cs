/*
 * Shows an integer as a row of digit sprites. Each SpriteRenderer in the renderer list gets the
 * sprite for one decimal digit, and the digit's value is used directly as an index into the sprite
 * list. The sprite list must hold exactly ten entries, and the renderer list must have at least as
 * many entries as the number has digits. If either check fails, it logs an error and changes
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteNumberControl : MonoBehaviour {

	#region Inspector設定用

	[SerializeField]
	/// <summary>
	/// 出力したい数字格納したリスト 順番0~ 0 1 2 3...
	/// </summary>
	private List<Sprite>m_SpriteNumberList = new List<Sprite>();
	
	[SerializeField]
	/// <summary>
	/// 数字を出力化するSpriteRenderer
	/// </summary>
	private List<SpriteRenderer>m_SpriteNumberSpriteRendererList = new List<SpriteRenderer>();

	#endregion

	/// <summary>
	/// 数値とコンポーネントをくっつけて画像表示
	/// </summary>
	/// <param name="numberValue"></param>
	public void SpriteNumberSetting(int numberValue){
		//数字画像格納しているリストの中身が0～9までの
		//数字格納数を保っているか確認
		//どうしても10枚入れておく必要がある。
		//0～9を入れておけば与えられた数値を自動に設定する。
		if (m_SpriteNumberList.Count != 10) {
			Debug.LogError (name + "0~10のスプライトが設定されていないです。　処理を中断します。");
			return;
		}
		//numberValueの桁数で決定
		//numberLengthが桁数
		//123 -> 3桁
		int numberLength = numberValue.ToString().Length;

		//取得した桁数が
		//予め設定したSpriteNumberSpriteRendererListの最大値よりも少ないか確認
		if(numberLength > m_SpriteNumberSpriteRendererList.Count){
			Debug.LogError (name 
			+"与えられた数値は設定出来る桁数を超えているので処理を中断します。¥n"
			+"numberValue : " + numberValue + "¥n"
			+"numberValue.ToString().Length" + numberValue.ToString().Length  + "¥n"
			+"m_SpriteNumberSpriteRendererList.Count : " + m_SpriteNumberSpriteRendererList.Count);
			return;
		}

		//格納するリストにあるコンポーネントに画像格納
		int i = 0;
		int numberstr = 0;
		// Digits are taken from the lowest place up, so renderer 0 is the ones digit. For 123,
		// renderer 0 gets sprite 3, renderer 1 gets sprite 2 and renderer 2 gets sprite 1;
		// renderers past the digit count keep their previous sprite.
		for (i = 0; i < numberLength; i++) {
			//123 -> 一桁目3　二桁目2　三桁目1になるため
			//10で除算して余りで求める。	
			numberstr = (numberValue % 10);
			//表示し終わったのでずらす
			numberValue /= 10;
			//スプライト格納
			m_SpriteNumberSpriteRendererList[i].sprite = m_SpriteNumberList [numberstr];
		}
	}
}
