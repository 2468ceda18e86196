/*
 * Adjusts a UI object's scale or RectTransform size once, in Awake. It compares the screen's
 * aspect ratio with a 1136x640 landscape base and applies the mode and axis flags set in the
 * inspector; None changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

// 解像度に合わせてRectTransformの大きさを調整するクラスです。
#pragma warning disable 660,661
internal class GeneralScaled : MonoBehaviour {

	// 基準とする画面サイズ
	const float STANDARD_WIDTH = 1136f;
	const float STANDARD_HEIGHT = 640f;

	public ScaledMode m_ScaleMode = ScaledMode.None;
	public float m_DifferenceNum = 0;
	public bool m_WidthScaled = true;
	public bool m_HeightScaled = true;

	public enum ScaledMode : int
	{
		None = 0,
		RatioScale,//比率スケールモード
		RatioStretch,//比率引き延ばしモード
		ScreenScale,//画面スケールモード
		ScreenDiffScale,//画面誤差引き延ばしモード
	}


	// Use this for initialization
	void Awake () {

		// 基準の縦横比
		float baseAspect = STANDARD_WIDTH / STANDARD_HEIGHT;

		// 画面の横サイズ
		float width  = Screen.width;
		float height = Screen.height;

		// もし縦画面なら、大きいほうを横幅とする
		if( width < height ){
			width  = Screen.height;
			height = Screen.width;
		}

		// 現在の縦横比
		float currentAspect = width / height;

		//比率
		float ratio = baseAspect / currentAspect;

		switch( m_ScaleMode ){

		//比率スケールモード
		case ScaledMode.RatioScale:

			Vector3 scale = transform.localScale;

			if( m_WidthScaled  ) scale.x *= ratio;
			if( m_HeightScaled ) scale.y *= ratio;

			transform.localScale = scale;

			break;
		//比率引き延ばしモード
		case ScaledMode.RatioStretch:

			// 新しいサイズ
			Vector2 size = GetComponent<RectTransform>().sizeDelta;

			// サイズを調整
			if( m_WidthScaled  ) size.x *= ratio;
			if( m_HeightScaled ) size.y *= ratio;

			GetComponent<RectTransform>().sizeDelta = size;

			break;
		//画面スケールモード
		case ScaledMode.ScreenScale:

			Vector3 scale2 = transform.localScale;

			// Overwrites the scale with the pixel width and height instead of multiplying it, e.g.
			// 1024 and 768.
			if( m_WidthScaled  ) scale2.x = width;
			if( m_HeightScaled ) scale2.y = height;

			transform.localScale = scale2;

			break;
		//画面誤差引き延ばしモード
		case ScaledMode.ScreenDiffScale:

			// 新しいサイズ
			Vector2 size2 = GetComponent<RectTransform>().sizeDelta;

			// サイズを調整
			if( m_WidthScaled  ) size2.x = width - m_DifferenceNum;
			if( m_HeightScaled ) size2.y = height - m_DifferenceNum;

			GetComponent<RectTransform>().sizeDelta = size2;
			break;
		}

	}
}
