/*
 * Builds a vertical list of reward rows under this RectTransform, one row for each entry in the
 * first dimension of ScorePointList. SelectStageButtonInit clears old children, undoes any height
 * increase from an earlier call, then instantiates the prefab for each row and fills its two
 * texts. Scrolling is enabled and the content height enlarged only when there are more than
 * SCROLL_NUM rows. ScorePointList must be set before the call.
 */
using UnityEngine;
using UnityEngine.UI;


//--------------------------------------
// スコアリスト生成用クラス
//--------------------------------------
class DefenseRewardListManager : MonoBehaviour
{
    public string[,] ScorePointList;

    [SerializeField]
    private string m_DefenseRewardPrefabPath = "Prefabs/UI/DefenseReward";	// ステージ選択ボタンプレハブパス
    [SerializeField]
    private string m_StageSelectButtonName = "Reward";  // ステージ選択ボタン名称

    public SceneBase scene;

    private GameObject[] m_ObjList = null;              // ステージ選択スクロールビュー用のオブジェクトリスト
    private RectTransform m_ParentTransform;            // 親Rect取得

    public Transform m_DialogParentTransform;

	public ScrollRect m_ScrollRect;

    // 定数
    private const float BUTTON_MAX_Y = -43f;         // ボタンの最大Y座標
    private const float BUTTON_INTERVAL_Y = 65f;        // ボタンをスクロールビュー用に並べる際の間隔
    private const float SCROLL_RANGE_WIDTH = 400.0f;    // スクロールビュー用の可動範囲(幅)
    private const float SCROLL_RANGE_HEIGHT = 65f;      // スクロールビュー用の可動範囲(高さ)
    private const int SCROLL_NUM = 5;                   // スクロールビュー用の表示オブジェクト数

	public void SelectStageButtonInit()
	{

        // 以前リストにあったものを削除
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so the old children still exist while
            // this call runs.
            Destroy(child.gameObject);
        }

        // 以前生成したオブジェクト数に応じて広げた可動範囲を戻す
        if (this.m_ObjList != null)
        {
			if (this.m_ObjList.Length > SCROLL_NUM)
			{
                // Removes the height added by the previous call, using that call's row count, so
                // repeated calls do not keep growing the content.
                float increaseRange = BUTTON_INTERVAL_Y * this.m_ObjList.Length;
                this.m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, this.m_ParentTransform.sizeDelta.y - increaseRange);
			}
        }

		// オブジェクトリスト生成
		int listMax = ScorePointList.GetLength(0);
        this.m_ObjList = new GameObject[listMax];

		// Rect取得
		this.m_ParentTransform = this.gameObject.GetComponent<RectTransform>();

		// プレハブからオブジェクト生成
		for (int i = 0; i < m_ObjList.Length; i++)
		{
			string prefabPath = this.m_DefenseRewardPrefabPath;                   // ボタンプレハブパスの指定
			GameObject loadObj = ResourceLoader.Load(prefabPath) as GameObject;        // パスからリソースロード
			if (loadObj == null)    // プレハブが存在しない場合、何もせず返します
			{
				// A missing prefab stops the build partway through: later array slots stay null
				// and the scroll setup below is skipped.
				return;
			}
			this.m_ObjList[i] = Object.Instantiate(loadObj);              	// ロードしたリソースからオブジェクト生成
			this.m_ObjList[i].name = m_StageSelectButtonName + i;                   // 配置した順に番号を振ったオブジェクト名を与える
			// After parenting, each row is placed so the last one sits at BUTTON_MAX_Y and earlier
			// ones step lower. With 3 rows, row 0 sits at -173 and row 2 at -43.
			this.m_ObjList[i].transform.SetParent(this.m_ParentTransform, true); 	// 作ったオブジェクトに親子関係を付与

			// 座標を設定
			this.m_ObjList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, BUTTON_MAX_Y - (BUTTON_INTERVAL_Y * (this.m_ObjList.Length - 1 - i)), 0);

			this.m_ObjList[i].transform.localRotation = Quaternion.identity;
			this.m_ObjList[i].transform.localScale = Vector3.one;

			this.m_ObjList[i].SetActive(true);	// 作り終わったら表示に戻す
			
			GameObject obj = this.m_ObjList[i];
			if( this.ScorePointList == null ) return;
			// Column 0 goes to the child "Text" and column 1 to "DefensePoint/DefensePointText".
			obj.transform.FindChild( "Text" ).gameObject.GetComponent<Text>().text = this.ScorePointList[ i, 0 ];
			GameObject node = obj.transform.FindChild( "DefensePoint" ).gameObject;
			node.transform.FindChild( "DefensePointText" ).gameObject.GetComponent<Text>().text = this.ScorePointList[ i, 1 ];
		}

		// Five rows or fewer fit without scrolling, so scrolling is turned off and the content is
		// pinned top-centre at the origin.
		if( SCROLL_NUM >= listMax )
        {
			m_ScrollRect.enabled = false;
			this.m_ParentTransform.anchorMin = new Vector2( 0.5f, 1 );
			this.m_ParentTransform.anchorMax = new Vector2( 0.5f, 1 );
			this.m_ParentTransform.anchoredPosition3D = Vector3.zero;
        }
		else
		{
			m_ScrollRect.enabled = true;
			this.m_ParentTransform.anchorMin = new Vector2( 0.5f, 1 );
			this.m_ParentTransform.anchorMax = new Vector2( 0.5f, 1 );

            // 生成オブジェクト数に応じて可動範囲を広げる
            float increaseRange = BUTTON_INTERVAL_Y * listMax;
            // For example, 8 rows add 520 to the height, and the content is then placed at minus
            // half the new height.
            this.m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, this.m_ParentTransform.sizeDelta.y + increaseRange);

            // 座標を動かなくさせる
            this.m_ParentTransform.anchoredPosition3D = new Vector3(0, -(m_ParentTransform.sizeDelta.y / 2), 0);
		}
	}
}
