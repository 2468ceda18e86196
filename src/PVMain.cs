/*
 * Browses the prefab files in PrefabsPath one at a time, keeping the selected one as the only
 * child of PrefabRoot. Start lists the files and wires the buttons. Each navigation handler moves
 * ViewPrefabNumber around the list with modular arithmetic, then calls ChangePrefab. When the
 * prefab has a SkeletonAnimation, ChangePrefab fills the combo box with its animation names.
 * Update then applies combo changes, pinch or wheel zoom, and a once-per-second FPS readout.
 */
using UnityEngine;
using UnityEngine.UI;
using Talmevia.uGUI;

public class PVMain : MonoBehaviour
{
	public GameObject	PrefabRoot;
	public string		PrefabsPath        = string.Empty;
	public Text			TargetInformationLabel;
	public Text			TargetFPSLabel;
	public Text			TargetPageLabel;
	public ComboBox		TargetComboBox;

    public Button PrevButton;
    public Button NextButton;
    public Button SkipPrevButton;
    public Button SkipNextButton;
	public Button ReplayButton;

	public float PinchZoomFactor = 0.003f;
	public float WheelZoomFactor = 0.003f;
    public float ZoomPlay = 0.01f;

	public uint ObjectSkipNum = 10;

	private string[] PrefabNameList;
	private uint PrefabCount;
	private uint FrameCount;
	private float FrameNextTime;
	private uint ViewPrefabNumber;
	private uint ObjectPrevSkipNum;
	private uint ObjectNextSkipNum;

	private PVPinch		PinchInstance		= new PVPinch();
	private PVMouseWheel	MouseWheelInstance	= new PVMouseWheel();
	private float BeforePinchRatio;

	private static readonly string RESOURCES_PATH = "Assets/Resources/";
	private static readonly int RESOURCES_PATH_LEN = RESOURCES_PATH.Length;
	// Prefabの拡張子
	private static readonly string PREFAB_EXT_NAME = "prefab";
	private static readonly int PREFAB_EXT_NAME_LEN = PREFAB_EXT_NAME.Length;

	private SkeletonAnimation SpineAnimation;
	private int SpineSelectedIndex = 1;

	void Start () 
	{
		// ChangePrefab later cuts a fixed-length prefix off these paths, so PrefabsPath has to
		// begin with RESOURCES_PATH.
		PrefabNameList = System.IO.Directory.GetFiles (PrefabsPath, "*.prefab");
		PrefabCount = (uint)PrefabNameList.Length;

		var canvas = PrefabRoot.GetComponent<Canvas>();
		if(null != canvas)
		{
			canvas.worldCamera = Camera.main;
		}

		FrameNextTime = Time.time + 1;

		// With no files the buttons stay unwired, so no handler ever takes a modulus by a zero
		// PrefabCount.
		if (PrefabCount == 0)
		{
			return;
		}

		PrevButton.onClick.AddListener(OnPrev);
		NextButton.onClick.AddListener(OnNext);
		SkipPrevButton.onClick.AddListener(OnSkipPrev);
		SkipNextButton.onClick.AddListener(OnSkipNext);
		ReplayButton.onClick.AddListener(OnReplay);

		// 合計のスキップ数が配列数以上の時の対策
		ObjectPrevSkipNum = PrefabCount -  ObjectSkipNum % PrefabCount;
		ObjectNextSkipNum = ObjectSkipNum % PrefabCount;
		ChangePrefab (ViewPrefabNumber);
	}

	// Prefabの変更
	private bool ChangePrefab(uint idx)
	{
		if (0 > idx ||
		    PrefabCount <= idx)
		{
			return false;
		}

		string name = PrefabNameList[idx];
		// Strips the resources prefix and the dot plus extension, so
		// Assets/Resources/Chara/A.prefab becomes Chara/A.
		name = name.Substring (RESOURCES_PATH_LEN, name.Length - RESOURCES_PATH_LEN - (PREFAB_EXT_NAME_LEN + 1));
		GameObject prefabInstance = Instantiate(ReplacementResources.XLoad(name, false)) as GameObject;
		if (null == prefabInstance)
		{
			return false;
		}

		if (0 < PrefabRoot.transform.childCount) {
			var targetObj = PrefabRoot.transform.GetChild(0).gameObject;
			PrefabRoot.transform.DetachChildren();
			Destroy(targetObj);
		}

		GameUtility.SetSortingLayer( prefabInstance, SortingLayerType.Game);

		prefabInstance.transform.SetParent (PrefabRoot.transform, false);

		// SkeletonAnimationを使用しているかの判定
		var skeletonAnimance = prefabInstance.GetComponentInChildren<SkeletonAnimation> ();
		if (null != skeletonAnimance && 0 < skeletonAnimance.skeleton.Data.Animations.Items.Length) 
		{
			var aniamtions = skeletonAnimance.skeleton.Data.Animations.Items;	//スパインのアニメーション情報の配列
			var num = aniamtions.Length;										//アニメーションの数
			if(0 < num)
			{
				// Slot 0 repeats the first animation name as a placeholder, so combo index i maps
				// to animation i-1 in UpdateSpineAnimation.
				var aniamtionNames = new ComboBoxItem[num + 1];													//コンボボックスの項目に追加するアニメーション	
				aniamtionNames[0] = new ComboBoxItem(aniamtions[0].Name);									//先頭のダミー項目
				for(var i = 0; i < num; i++)
				{
					aniamtionNames[i+1] = new ComboBoxItem(aniamtions[i].Name);
				}
				TargetComboBox.Items = aniamtionNames;
				TargetComboBox.ItemsToDisplay = num;
			}
			this.SpineAnimation = skeletonAnimance;
			// Storing 0 while the combo shows 1 makes the next Update see a change and start the
			// first animation.
			this.SpineSelectedIndex = 0;
			TargetComboBox.SelectedIndex = 1;
			TargetComboBox.gameObject.SetActive(true);
		} 
		else 
		{
			this.SpineAnimation = null;
			this.SpineSelectedIndex = 1;
			TargetComboBox.gameObject.SetActive(false);
		}

		// ページ数の表示
		TargetPageLabel.text = ( idx + 1 ) + "/" + PrefabCount + " ";
		TargetInformationLabel.text = PrefabNameList [idx];

		Debug.Log("『"+PrefabNameList [idx]+"』を生成しました。");
		return true;
	}

	private void Update()
	{
		this.UpdateSpineAnimation();
		this.UpdateScale();
		this.UpdateFPS();
	}

	// スパインのアニメーションの変更
	private void UpdateSpineAnimation()
	{
		//対象のオブジェクトにSkeletonAnimationがくっついてなかったら終わり
		if (null == this.SpineAnimation)
		{
			return;
		}
	
		//前回Updateとコンボボックスの状態が変わってないなら終わり
		if (SpineSelectedIndex == TargetComboBox.SelectedIndex) 
		{
			return;
		}

		var aniamtionName = this.SpineAnimation.skeleton.Data.Animations.Items [TargetComboBox.SelectedIndex - 1].Name;
		this.SpineAnimation.AnimationName = aniamtionName;
		this.SpineAnimation.timeScale = 1.0f;
		this.SpineAnimation.loop = true;

		Debug.Log ("アニメーション『" + aniamtionName + "』に切り替え");
		this.SpineSelectedIndex = TargetComboBox.SelectedIndex;
	}

	// 対象の拡大縮小
	private void UpdateScale()
	{
		var prefabScale = 0.0f;
		PinchInstance.Update ();
		MouseWheelInstance.Update ();

		var pinchRatio = PinchInstance.PinchRatio * PinchZoomFactor;
		if (0 != pinchRatio && 
			BeforePinchRatio != pinchRatio) 
		{
			// On the first frame of a pinch the previous ratio is seeded with the current one, so
			// the jump from zero adds no zoom.
			if (0 == BeforePinchRatio) 
			{
				BeforePinchRatio = pinchRatio;
			}
			prefabScale += (pinchRatio - BeforePinchRatio);
		}
		BeforePinchRatio = pinchRatio;

		prefabScale += MouseWheelInstance.WheelRatio * WheelZoomFactor;
		var ratio = 1.0f;
		// Changes up to ZoomPlay are ignored. Beyond it, growth is linear and shrinking is a power
		// of one half. With ZoomPlay 0.01, a total of 0.11 gives 1.1 and -0.11 gives 0.5^0.1,
		// about 0.93. The ratio multiplies the current scale, so zoom accumulates.
		if (ZoomPlay < Mathf.Abs(prefabScale))
		{
			if (0 < prefabScale)
			{
				ratio = (prefabScale - ZoomPlay) + 1.0f;
			}
			else
			{
				ratio = Mathf.Pow (0.5f, -(prefabScale + ZoomPlay));
			}
			PrefabRoot.transform.localScale *= ratio;
		}
	}

	// FPSの表記
	private void UpdateFPS()
	{
		FrameCount++;

		if (Time.time >= FrameNextTime)
		{
			TargetFPSLabel.text = FrameCount + " FPS";
			FrameCount = 0;
			// Adding exactly one second keeps the sample windows tied to the start time rather
			// than to frame timing.
			FrameNextTime += 1;
		}
	}

	// 前のPrefabへ
	private void OnPrev()
	{
		// Unsigned arithmetic wraps here: at index 0 the subtraction underflows and adding
		// PrefabCount wraps back, so 0 becomes PrefabCount - 1.
		ViewPrefabNumber = (ViewPrefabNumber - 1u + PrefabCount) % PrefabCount;
		ChangePrefab (ViewPrefabNumber);
	}

	// 次のPrefabへ
	private void OnNext()
	{
		ViewPrefabNumber = (ViewPrefabNumber + 1) % PrefabCount;
		ChangePrefab (ViewPrefabNumber);
	}

	// 前のPrefabへスキップ
	private void OnSkipPrev()
	{
		ViewPrefabNumber = (ViewPrefabNumber + ObjectPrevSkipNum) % PrefabCount;
		ChangePrefab (ViewPrefabNumber);
	}

	// 次のPrefabへスキップ
	private void OnSkipNext()
	{
		ViewPrefabNumber = (ViewPrefabNumber + ObjectNextSkipNum) % PrefabCount;
		ChangePrefab (ViewPrefabNumber);
	}

	// Replayする
	private void OnReplay()
	{
		ChangePrefab (ViewPrefabNumber);
	}
}
