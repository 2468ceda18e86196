/*
 * Shows the login bonus calendar, with one slot per bonus record. Each slot shows the reward's
 * icon and amount, with ticks on days already received and an effect on today's slot. Initialize
 * fills the slots and builds today's reward text. Update then runs a timed sequence: after half a
 * second the effect copy is shown, one second later it counts as finished, and on the following
 * frame a warning dialog with the reward text opens. Closing that dialog restores the effect's
 * scale and hides this dialog. Bonus needs one entry per bonus record.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusDialog : DialogBase {

	public int Today;
	private bool isWarningShow = false;
	private CheckAnimationState checkAnimState = CheckAnimationState.None;
	private float intervalCount = 0;
	private const float TIME_MAX = 7.0f;
	[SerializeField]
	public GameObject[] Bonus;
	private GameObject CheckClone;
	private string LoginGetText = string.Empty;

	private void Initialize(int day){		

		MasterDataManager MasterDataMng = PlayerData.Instance.GetMasterDataManager();
		MasterLoginBonusTable loginBonusTable = MasterDataMng.GetMasterLoginBonusTable ();
		MasterItemTable itemTable = MasterDataMng.GetMasterItemTable ();
		// An out-of-range day is clamped to the last bonus day; with seven records, both 0 and 9
		// become 7.
		if (day < 1 || day > loginBonusTable.list.Count) {
			Debug.Log ("LoginBonusDialog:int day" + day + "が範囲外です。");

			day = loginBonusTable.list.Count;
		}
		Today = day;

		for (int i = 0; i < loginBonusTable.list.Count; ++i) {
			// Records are looked up by day number starting at 1, so slot i shows day i+1. A
			// missing record stops the fill partway.
			MasterLoginBonusRecord addedBonusRecord = loginBonusTable.Find (i + 1);
			if (addedBonusRecord == null) {
				Debug.LogError ("ログインボーナスレコードが見つかりません。ログインボーナスのレコード数を確認してください。");
				return;
			} 

			MasterItemRecord addedItemRecord = itemTable.Find (addedBonusRecord.item_id);
			if (addedItemRecord == null) {
				Debug.LogError ("アイテムレコードが見つかりません。ログインボーナスマスタのアイテムIDを確認してください。");
				return;
			}

			//アイコンを取得
			Transform BonusTs = Bonus [i].transform;
			Sprite sprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString( addedItemRecord.name );
			if(sprite == null)
            {
				// Falls back to the icon atlas when the item atlas has no image under the item's
				// name. If neither has one, the slot keeps its prefab image.
				sprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetIconAtlas().GetImgbyString( addedItemRecord.name );
			}
			if (sprite != null)
				BonusTs.Find ("Image").GetComponent<Image> ().sprite = sprite;

			//個数を表示
			Transform QuantityTs = BonusTs.Find ("Quantity").GetComponent<Transform>();
			QuantityTs.Find("Text").GetComponent<Text>().text = addedBonusRecord.amount.ToString ();

			//受け取り済みの物にチェック
			if (addedBonusRecord.days < Today) {
				GameObject ChackVisible = BonusTs.Find ("Check").gameObject;
				ChackVisible.SetActive(true);
			}

			//エフェクトを設置
			if (addedBonusRecord.days == Today) {
				Transform loginGetEffect = transform.FindChild ("Effect_login_get");
				// The template effect is copied under today's slot and its check animation
				// started.
				CheckClone = Instantiate(loginGetEffect.gameObject);
				CheckClone.name = "Effect_login_get";
				CheckClone.transform.SetParent(BonusTs,false);
				Transform CheckGet = CheckClone.transform.Find ("Check");
				Animator LoginGetAnim = CheckGet.GetComponent<Animator> ();
				LoginGetAnim.Play ("Check");

				string itemName = MasterDataMng.GetMasterTextTable().GetText(addedItemRecord.text_id);
				// An empty text lookup is replaced with a message naming the text ID.
				if(itemName == string.Empty) {
					itemName = "テキストIDが存在しないか、アイテムマスターにテキストIDが設定されていません。itemrecord.text_id:" + addedItemRecord.text_id; 
				}

				LoginGetText = GetLoginGetText( itemName, addedBonusRecord.amount);
			}
		}

	}

	protected override void Start () {

		base.Start ();
	}

	protected override void Update() {

		//警告ダイアログが出ていれば処理をしない
		if (true != isWarningShow) {

			intervalCount += Time.deltaTime;
			// intervalCount keeps growing and is never reset, so the state field alone keeps each
			// step from repeating.
			if (intervalCount > 0.5f && checkAnimState == CheckAnimationState.None) {
				CheckClone.SetActive (true);
				checkAnimState = CheckAnimationState.Playing;
			} else if (intervalCount > (0.5f + 1.0f) && checkAnimState == CheckAnimationState.Playing) {
				checkAnimState = CheckAnimationState.End;
			} else if (checkAnimState == CheckAnimationState.End) {
				MasterDataManager masterDataMng = PlayerData.Instance.GetMasterDataManager();
				MasterTextTable textTable = masterDataMng.GetMasterTextTable();
                string title = textTable.GetText("BUTTON_OK");
				WarningDialog.Args args = new WarningDialog.Args(title, string.Empty, LoginGetText, false);
				WarningDialog.ShowDialog (transform, OnHideWarning, args, DialogAnimeType.Scaling, DialogAnimeType.None);
				// Setting isWarningShow halts this sequence; the effect is hidden by scaling it to
				// zero until the warning closes.
				isWarningShow = true;
				CheckClone.transform.localScale = Vector3.zero;
				checkAnimState = CheckAnimationState.None;
			}
		}


	}

	public void OnClickClose(){
		Hide (null);
	}

	public void OnHideWarning(System.Object result){
		CheckClone.transform.localScale = Vector3.one;
		Hide (null);
	}

	private enum CheckAnimationState{
		None,
		Playing,
		End

	};

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, int day) {
		LoginBonusDialog dialog = ShowDialog<LoginBonusDialog>("Prefabs/UI/LoginBonusDialog", _parent, _onHide, DialogAnimeType.Scaling);
		if(null == dialog)
			return;
		dialog.Initialize(day);
	}

	public string GetLoginGetText(string name, int amount){
		// テキストを取得
		MasterTextTable textTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
		// Builds "name x amount", then the received-bonus description on a new line.
		return name + " x " + amount.ToString() + System.Environment.NewLine + textTable.GetText("DESCRIPTION_RECEIVELOGINBONUS");
	}

}
