/*
 * Settings screen for sound volume, Facebook login, the support and legal links, and the user id
 * display. Start copies the current AudioManager volumes onto the two sliders and fills in the
 * Facebook button and id labels. The slider handlers write back one channel at a time. Logging in
 * or out of Facebook ends in a message whose dismissal reboots the game, and each link asks
 * OK/Cancel before opening the browser. Closing saves the player's config before hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingDialog : DialogBase
{
	[SerializeField] private GameObject	m_BGMSliderObject;
	[SerializeField] private GameObject	m_SeSliderObject;
    [SerializeField] private GameObject m_FBLoginObject;
    [SerializeField] private Text m_FBLoginText;
    [SerializeField] private Text m_UserIDText;

    public static SettingDialog GetInstance()
	{
		return DialogBase.GetInstance<SettingDialog>();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// The sliders start at the current volumes, so their first position matches what is
		// playing.
		SoundVolumeInit();

        SetFBButton();

        SetUserIDText();
	}

	protected override void Update()
	{
		base.Update();
	}

    /// <summary>
    /// サウンドスライダー（BGM＆SE）を初期化
    /// </summary>
	private void SoundVolumeInit()
	{
		m_BGMSliderObject.GetComponent<Slider>().value	= SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume;
		m_SeSliderObject.GetComponent<Slider>().value	= SingletonMonoBehaviour<AudioManager>.Instance.SeVolume;
	}

    /// <summary>
    /// サウンドボリューム（BGM＆SE）をセッティング
    /// </summary>
	private void SoundVolumeSetting(float _bgmVolume, float _seVolume)
	{
		// Each channel is written only when its value lies between 0 and 1. Callers pass -1 for
		// the channel they leave alone, so that channel is skipped.
		if (0.0f <= _bgmVolume && 1.0f >= _bgmVolume)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume	= _bgmVolume;
		}

		if (0.0f <= _seVolume && 1.0f >= _seVolume)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.SeVolume		= _seVolume;
		}
	}

    /// <summary>
    /// サウンドボリューム（BGM）設定
    /// </summary>
	public void OnBGMVolumeSetting()
	{
		// For example, a slider at 0.4 sets BGM_Volume to 0.4 and leaves SeVolume unchanged,
		// because -1 fails the range check.
		SoundVolumeSetting(m_BGMSliderObject.GetComponent<Slider>().value, -1.0f);
	}

    /// <summary>
    /// サウンドボリューム（SE）設定
    /// </summary>
	public void OnSeVolumeSetting()
	{
		SoundVolumeSetting(-1.0f, m_SeSliderObject.GetComponent<Slider>().value);
	}

    /// <summary>
    /// SEボタンクリック時
    /// </summary>
	public void OnSeVolumeClick()
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
	}

    //サポートボタンクリック
    public void OnSupportClick()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        string supporturl = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("URL_SUPPORT");

        WakeupBrowser(supporturl);
    }

    //--------------------facebook関連-------------------//
    private void SetFBButton()
    {
        // The logged-in label is a fixed English string, while the login label comes from the
        // master text table.
        if (FacebookManager.Instance.IsLogined)
        {
            m_FBLoginText.text = "Log out";
        }else{
            m_FBLoginText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_FBLOGIN");
        }
    }

    private void SetUserIDText()
    {
        m_UserIDText.text = "ID: " + PlayerData.Instance.GetPlayer().GetUserId();
    }

    public void OnFacebookLoginClick()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        if (!FacebookManager.Instance.IsLogined)
        {
            // The callbacks run when Facebook finishes, and the label is refreshed inside them,
            // not here.
            FacebookManager.Instance.Login(OnFacebookLoginCallback);
        }else{
            FacebookManager.Instance.Logout(OnFacebookLogoutCallback);
        }
    }

    private void OnFacebookLoginCallback()
    {
        MasterTextTable MasterText = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
        // If the login did not leave the user logged in, nothing happens.
        if (FacebookManager.Instance.IsLogined)
        {
            string fbid = FacebookManager.Instance.MyInfo.Id;
            // The Facebook id and access token are sent to the server with register set to 0. Once
            // the server answers, the label is updated and a reboot notice is shown.
            int register = 0;
            string token = FacebookManager.Instance.UserAccessToken;

            NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = delegate(NetworkHelper.ResponseRoot.Result result)
            {
                SetFBButton();
                WarningDialog.Args args = new WarningDialog.Args(MasterText.GetText("BUTTON_OK"), string.Empty, MasterText.GetText("DESCRIPTION_FACEBOOKLOGINREBOOT"), false);
                WarningDialog.ShowDialog(transform, OnWarningDialogCallback, args, DialogAnimeType.None);
            };

            ApiConnector.Instance.AddConnection(new NetworkHelper.FacebookSetConnection(transform, onComplete, fbid, register, token));
        }
    }

    private void OnFacebookLogoutCallback()
    {
        MasterTextTable MasterText = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
        string message = "Facebookからログアウトしました";
        SetFBButton();
        WarningDialog.Args args = new WarningDialog.Args(MasterText.GetText("BUTTON_OK"), string.Empty, message, false);
        WarningDialog.ShowDialog(transform, OnWarningDialogCallback, args, DialogAnimeType.None);
    }

    /// <summary>
    /// Dismissing either Facebook notice restarts the game through Boot.Reboot.
    /// </summary>
    private void OnWarningDialogCallback(object result)
    {
        Boot.Reboot();
    }

    //--------------------利用規約対応-------------------//
    private void WakeupBrowser(string url)
    {
        // Asks for confirmation first: the URL opens only when OK is chosen, and Cancel just
        // closes the prompt.
        WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"),
                                                   PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_CANCEL"),
                                                   PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_OPENNEWBROWSER"), true);

        DialogBase.OnDialogHide onHide = delegate(DialogBase.DialogResult result)
        {
            WarningDialog.Result _result = result as WarningDialog.Result;

            if (_result.resultType == WarningDialog.ResultType.Ok)
            {
                Application.OpenURL(url);
            }
        };

        WarningDialog.ShowDialog(transform, onHide, args, DialogAnimeType.None);
        
    }

    //利用規約
    public void OnTermsClick()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        string TermsofUseUrl = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("URL_TERMSOFUSE");

        WakeupBrowser(TermsofUseUrl);
    }

    //プライバシーポリシー
    public void OnPrivacyClick()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        string PrivacyPolicyUrl = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("URL_PRIVACYPOLICY");

        WakeupBrowser(PrivacyPolicyUrl);
    }

    /// <summary>
    /// 閉じるボタンクリック時
    /// </summary>
	public void OnHideClick()
	{
		ButtonEnabled(false);

		// The player's config is saved on every close, before the dialog hides.
		GameConfig.Save(PlayerData.Instance.GetConfig());

		Hide();
	}

	/// <summary>
	/// Loads the settings prefab; setup happens in Start, not here.
	/// </summary>
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		SettingDialog dialog = DialogBase.ShowDialog<SettingDialog>("Prefabs/UI/SettingDialog", _parent, _onHide, DialogAnimeType.Scaling);
		if (null == dialog)
		{
			return;
		}
	}
}
