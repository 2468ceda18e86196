/*
 * Builds a vertical list of PvP reward rows from RewardList, a string table with a label column
 * and a comma-separated reward column. SelectStageButtonInit destroys the previous rows and
 * removes the content height the previous build added. It then creates one prefab per table row
 * and fills in its texts and item icon. Finally it either disables scrolling when there are five
 * rows or fewer, or enables scrolling and grows the content RectTransform. RewardList must be
 * assigned first, and m_ObjList and m_ParentTransform carry the previous build's row count and
 * transform into the next call.
 */
using UnityEngine;
using UnityEngine.UI;

internal class PvPRewardListManager : MonoBehaviour
{
    /// <summary>
    /// Kept between builds so the next call knows how much height to take off.
    /// </summary>
    private GameObject[] m_ObjList = null; // リスト置くためのオブジェクト

    //サイズ周り
    const float BUTTON_MAX_Y = -43f; // ボタンの最大値
    const float BUTTON_INTERVAL_Y = 65f;// ボタンとボタンのY軸の差
    const float SCROLL_RANGE_WIDTH = 400.0f; //スクロールの幅
    const float SCROLL_RANGE_HEIGHT = 65.0f; // スクロールの高さ
    /// <summary>
    /// Row count that fits without scrolling. Longer lists enable the ScrollRect and enlarge the
    /// content.
    /// </summary>
    const int SCROLL_NUM = 5;
    private RectTransform m_ParentTransform;        // 親のTransform
    public SceneBase scene = null;

    // Attributes.
    public string[,] RewardList = null;             // 情報
    // Object.
    [SerializeField]
    private string m_DefenseRewardPrefabPath = "Prefabs/UI/PvPReward";         // 生成するPrefabのパス.
    [SerializeField]
    private string m_StageSelectButtonName = "Reward";              // 生成したボタンの名前.
    public Transform m_DialogParentTransform = null;                    // 親.
    public ScrollRect m_ScrollRect = null;


    /*
     * 本家にあった内容 : ステージ選択ボタンの初期化.
     */
    public void SelectStageButtonInit()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while the
        // new rows are added.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        if (m_ObjList != null)
        {
            // Undoes the growth from the previous build. For example, an earlier 8-row list added
            // 65*8 = 520, and that amount is subtracted here. Lists of five rows or fewer added
            // nothing and are skipped.
            if (m_ObjList.Length > SCROLL_NUM)
            {
                float minus_height = BUTTON_INTERVAL_Y * m_ObjList.Length;
                m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ParentTransform.sizeDelta.y - minus_height);
            }
        }
        int dialogNum = RewardList.GetLength(0);
        m_ObjList = new GameObject[dialogNum];
        // This is fetched after the subtraction above, which relies on the transform cached by the
        // previous call.
        m_ParentTransform = this.gameObject.GetComponent<RectTransform>();
        MasterTextTable textTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
        MasterItemTable itemtable = PlayerData.Instance.GetMasterDataManager().GetMasterItemTable();
        // ステージ選択ボタン生成ループ.
        for (int i = 0; i < m_ObjList.Length; i++)
        {
            string prefabPath = m_DefenseRewardPrefabPath;
            // Returning on a missing prefab leaves the remaining slots null and also skips the
            // scroll layout at the end.
            GameObject prefab = ResourceLoader.Load(prefabPath) as GameObject;
            if (prefab == null)
            {
                return;
            }
            m_ObjList[i] = Instantiate(prefab);
            m_ObjList[i].name = m_StageSelectButtonName + i;
            m_ObjList[i].transform.SetParent(m_ParentTransform, true);
            // Rows stack upward from the bottom, with row i at -43 - 65*(n-1-i). With n = 3, row 0
            // is at -173, row 1 at -108 and row 2 at -43.
            m_ObjList[i].GetComponent<RectTransform>().anchoredPosition3D
                = new Vector3(0.0f, BUTTON_MAX_Y - BUTTON_INTERVAL_Y * (m_ObjList.Length - 1 - i), 0f);
            m_ObjList[i].transform.localRotation = Quaternion.identity;
            m_ObjList[i].transform.localScale = Vector3.one;
            m_ObjList[i].SetActive(true);
			
			var nowStageSelectButton = m_ObjList[i];
			if( RewardList == null )
			{
				return;
			}
            nowStageSelectButton.transform.Find("Text").gameObject.GetComponent<Text>().text = RewardList[i,0];
			var Reward = nowStageSelectButton.transform.Find("Reward").gameObject;
            // The reward column must split into exactly three comma-separated parts. The second
            // part is an item id whose item name picks the icon, and the third is shown as text.
            // Any other count ends the build at this row.
            string[] rewardText = RewardList[i,1].Split( ',' );
            if( rewardText.Length != 3 )
            {
                return;
            }
            Reward.transform.Find("Text").gameObject.GetComponent<Text>().text = rewardText[2];
            string selectIconString = itemtable.Find(int.Parse(rewardText[1])).name;
            // The icon is looked up by that name in the item atlas first, then in the icon atlas.
            Sprite icon = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(selectIconString);
            if( icon == null )
            {
                icon = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetIconAtlas().GetImgbyString(selectIconString);
            }
            Reward.transform.Find("Image").gameObject.GetComponent<Image>().sprite = icon;

			var Reward2 = nowStageSelectButton.transform.Find("Reward2").gameObject;
			// Each row fills only one reward slot, so the second slot is hidden.
			Reward2.SetActive(false);
        }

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

            // Adds 65 per row to the current height, so 8 rows add 520. The content is then moved
            // down by half of its new height.
            float plus_height = BUTTON_INTERVAL_Y * dialogNum;
            m_ParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ParentTransform.sizeDelta.y + plus_height);

            m_ParentTransform.anchoredPosition3D = new Vector3(0.0f, -(m_ParentTransform.sizeDelta.y / 2.0f), 0f);
        }

    }


}
