/*
 * Builds a vertical list of reward rows from ScorePointList, a two-column string table whose
 * columns fill a row label and a defense-point text. SelectStageButtonInit clears the earlier rows
 * and subtracts the height the previous build added. It then creates and positions one prefab per
 * table row. Finally it turns scrolling off for five rows or fewer, or on with an enlarged content
 * area. m_ObjList and m_ParentTransform carry the previous build's row count and transform into
 * the next call, and ScorePointList must be set beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

internal class RewardListManager : MonoBehaviour
{
    /// <summary>
    /// Kept between calls so the next build can remove the height this one added.
    /// </summary>
    private GameObject[] m_ObjList = null;                  // リスト置くためのオブジェクト

    //サイズ周り
    const float BUTTON_MAX_Y = -43.0f; // ボタンの最大値
    const float BUTTON_INTERVAL_Y = 65.0f;// ボタンとボタンのY軸の差
    const float SCROLL_RANGE_WIDTH = 400.0f; //スクロールの幅
    const float SCROLL_RANGE_HEIGHT = 65.0f; // スクロールの高さ
    const int SCROLL_NUM = 5;
    RectTransform m_ParentTransform;        //　親のTransform

    // Related object.
    public SceneBase scene = null;

    // Attributes.
    public string[,] ScorePointList = null;             // 情報
    // Object.
    [SerializeField]
    private string m_RewardPrefabPath = "Prefabs/UI/DefenseReward";         // 生成するPrefabのパス.
    [SerializeField]
    private string m_StageSelectButtonName = "Reward";              // 生成したボタンの名前.
    public Transform m_DialogParentTransform = null;                    // 親.
    public ScrollRect m_ScrollRect = null;


    /*
     * 本家にあった内容 : ステージ選択ボタンの初期化.
     */
    public void SelectStageButtonInit()
    {

        // Unity destroys the old rows at the end of the frame, so they are still children during
        // this call.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        if (m_ObjList != null)
        {
            // A previous list of 7 rows added 65*7 = 455, which is removed here so repeated builds
            // do not keep growing the content.
            if (m_ObjList.Length > SCROLL_NUM)
            {
                float minus_height = BUTTON_INTERVAL_Y * m_ObjList.Length;
                m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ParentTransform.sizeDelta.y - minus_height);
            }
        }
        // GetLength(0) gives the number of table rows. The second dimension holds the two text
        // columns.
        int dialogNum = ScorePointList.GetLength(0);
        m_ObjList = new GameObject[dialogNum];
        m_ParentTransform = this.gameObject.GetComponent<RectTransform>();
        
        // ステージ選択ボタン生成ループ.
        for (int i = 0; i < m_ObjList.Length; i++)
        {
            string prefabPath = m_RewardPrefabPath;
            GameObject prefab = ResourceLoader.Load(prefabPath) as GameObject;
            if (prefab == null)
            {
                return;
            }
            m_ObjList[i] = Instantiate(prefab);
            m_ObjList[i].name = m_StageSelectButtonName + i;
            m_ObjList[i].transform.SetParent(m_ParentTransform, true);
            // Rows stack from the bottom. With 4 rows, row 0 is at -43 - 65*3 = -238 and row 3 is
            // at -43.
            m_ObjList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, BUTTON_MAX_Y - BUTTON_INTERVAL_Y * (m_ObjList.Length - 1 - i), 0f);
            m_ObjList[i].transform.localRotation = Quaternion.identity;
            m_ObjList[i].transform.localScale = Vector3.one;
            m_ObjList[i].SetActive(true);
            
            var nowStageSelectButton = m_ObjList[i];
            if( ScorePointList == null )
            {
                return;
            }
            // Column 0 fills the row's main text and column 1 fills the defense-point text.
            nowStageSelectButton.transform.FindChild("Text").gameObject.GetComponent<Text>().text = ScorePointList[i, 0];
            var defensePoint = nowStageSelectButton.transform.FindChild("DefensePoint").gameObject;
            defensePoint.transform.FindChild("DefensePointText").gameObject.GetComponent<Text>().text = ScorePointList[i, 1];
        }

        // Five rows or fewer fit in view, so scrolling is turned off and the content is reset to
        // the top-centre anchor.
        if (m_ObjList.Length <= SCROLL_NUM)//ステージの数が一画面の数
        {
            m_ScrollRect.enabled = false;

            //座標計算
            m_ParentTransform.anchorMin = new Vector2(0.5f, 1.0f);
            m_ParentTransform.anchorMax = new Vector2(0.5f, 1.0f);
            m_ParentTransform.anchoredPosition3D = Vector3.zero;
        }
        else
        {
            //スクロールをそのまま使う方向に
            m_ScrollRect.enabled = true;
            m_ParentTransform.anchorMin = new Vector2(0.5f, 1.0f);
            m_ParentTransform.anchorMax = new Vector2(0.5f, 1.0f);

            // Seven rows add 455 to the current height, and the content is then moved down by half
            // of that new height.
            float plus_height = BUTTON_INTERVAL_Y * dialogNum;
            m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ParentTransform.sizeDelta.y + plus_height);

            m_ParentTransform.anchoredPosition3D = new Vector3(0.0f, -(m_ParentTransform.sizeDelta.y / 2.0f), 0f);
        }
    }


}
