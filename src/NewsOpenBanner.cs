/*
 * Detail panel for one news entry. Initialize fills the banner, date and description, writes the
 * same title into both title fields, then shows the panel. OnClickClose hides it and plays the
 * button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsOpenBanner : MonoBehaviour {

    [SerializeField]
    Image bannerImage;

    [SerializeField]
    Text titleText;
    [SerializeField]
    Text title2Text;
    [SerializeField]
    Text dayText;
    [SerializeField]
    Text eventDetailtext;

    [SerializeField]
    RectTransform eventDetailRectTransform;

    [SerializeField]
    RectTransform content;

    public void Initialize(NewsNodeData nodeData)
    {
        // The node data must wrap a container with data; nothing here checks for null.
        api_json.news_data n_data = nodeData.Data.Data;

        eventDetailtext.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(n_data.descript_text);
        titleText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(n_data.title_text);
        // Shows the date part of open_time, so the time of day is dropped.
        dayText.text = n_data.open_time.Date.ToString();
        title2Text.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(n_data.title_text);
        bannerImage.sprite = ResourceLoader.Instance.GetAtlasManager().GetEventBannerAtlas().GetImgbyString(n_data.banner);
        gameObject.SetActive(true);

    }

    public void OnClickClose ()
    {
        gameObject.SetActive(false);
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);
    }

}
