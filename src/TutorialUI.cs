/*
 * Shows tutorial messages in a singleton message box, revealing the text over time and pointing
 * arrows toward a guide circle during battle. The static DisplayMessage creates the UI from a
 * prefab if needed, attaches it to a caller's transform and starts DisplayMessageCoroutine. That
 * coroutine first parses a small tag markup (c, s, b and i tags) into a flat command list, then
 * rebuilds Unity rich text from that list every frame. TouchScreen or the Z and Return keys skip
 * the reveal, then close a message that waits for input; Hide and HideMessage stop a running
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TutorialUI : SingletonMonoBehaviour<TutorialUI>
{
	[SerializeField]
	private GameObject				messageBoxRoot;

	[SerializeField]
	private Text					messageText;

	[SerializeField]
	private GameObject				cursorObject;

	[SerializeField]
	private GameObject				clickableAreaObject;

	[SerializeField]
	private GameObject				guideArrowRight;

	[SerializeField]
	private GameObject				guideArrowLeft;

	/// <summary>
	/// Handle of the running message coroutine; non-null means IsProcessing, and it is cleared when
	/// the coroutine ends or Hide stops it.
	/// </summary>
	private Coroutine				displayMessageCoroutine = null;
	/// <summary>
	/// Set by TouchScreen and consumed by the coroutine, which clears it after the reveal and again
	/// after the final wait.
	/// </summary>
	private bool					screenTouchFlag			= false;

	private UnitInformation			guideCircle				= null;
	public bool IsDisplay
	{
		// The bool cast uses UnityEngine.Object's conversion, which is false for a missing or
		// destroyed object.
		get { return (bool)messageBoxRoot && messageBoxRoot.activeSelf; }
	}

	public bool IsAllDisplayed
	{
		get;
		private set;
	}

	public bool IsProcessing
	{
		get { return !(null == displayMessageCoroutine); }
	}

	public void SetGuideCircle( UnitInformation guideCircle )
	{
		this.guideCircle = guideCircle;
	}

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();

		// Any missing reference logs an error and returns, leaving the arrows and message box in
		// their scene state.
		if ( null == messageBoxRoot )
		{
			Debug.LogError( "メッセージ表示ルートがnullです！設定を見直して下さい。" );
			return;
		}

		if ( null == messageText )
		{
			Debug.LogError( "メッセージ表示用Textコンポーネントがnullです！設定を見直して下さい。" );
			return;
		}

		if ( null == guideArrowRight )
		{
			Debug.LogError( "ガイド右矢印がnullです！設定を見直して下さい。" );
			return;
		}

		if ( null == guideArrowLeft )
		{
			Debug.LogError( "ガイド左矢印がnullです！設定を見直して下さい。" );
			return;
		}

		guideArrowRight.gameObject.SetActive( false );
		guideArrowLeft.gameObject.SetActive( false );

		IsAllDisplayed = false;
		messageBoxRoot.SetActive( false );
	}
	
	private void Start ()
	{
	}

	// Update is called once per frame
	private void Update ()
	{
		GuideCircleUpdate();
	}

	/// <summary>
	/// Runs every frame and hides both arrows first. One arrow is shown again only while a guide
	/// circle is set, a player summoner exists and the two don't overlap. The arrow shown is the
	/// one pointing from the summoner toward the circle.
	/// </summary>
	private void GuideCircleUpdate()
	{
		guideArrowRight.gameObject.SetActive( false );
		guideArrowLeft.gameObject.SetActive( false );

		if ( null == guideCircle )
		{
			return;
		}

		if ( null == BattleStageScene.BattleStageSceneInstance )
		{
			return;
		}

		if ( null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit )
		{
			return;
		}

		UnitBase playerSummoner = BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit;

		if ( playerSummoner.UnitInformation.IsOverlapRect( guideCircle.CollisionRect ) )
		{
			return;
		}

		if ( playerSummoner.UnitInformation.CenterPointPosition.x < guideCircle.CenterPointPosition.x )
		{
			guideArrowRight.gameObject.SetActive( true );
		}
		else
		{
			guideArrowLeft.gameObject.SetActive( true );
		}
	}

	private IEnumerator DisplayMessageCoroutine( string displayString, float charactorDisplaySpeed, bool displayedAndWait )
	{
		// Time advances by one fixed step per frame based on the target frame rate, not on
		// measured frame time.
		float		secondsPerFrame		= 1.0f / Application.targetFrameRate;
		float		totalTime			= 0.0f;
		int			charactorCount		= displayString.Length;

		if ( null != cursorObject )
		{
			cursorObject.SetActive( false );
		}

		clickableAreaObject.SetActive( true );

		IsAllDisplayed = false;
		messageBoxRoot.SetActive( true );

		// Each entry is one depth digit followed by a type: "c" and "s" carry their parameter, "b"
		// and "i" carry none, and "*" holds plain text. For "<color=red>Hi</color> there" the list
		// becomes "0cred", "1*Hi", "0* there".
		List<string>		commandStack		= new List<string>();
		
		// 解析
		int			analyzeCharCount		= 0;
		bool		tagAnalyzeMode			= false;
		string		tagTemp					= string.Empty;

		string		showStringTemp			= string.Empty;
		int			nowDepth				= 0;

		while ( charactorCount > analyzeCharCount )
		{
			char analyzeChar = displayString[analyzeCharCount];

			if ( false == tagAnalyzeMode )
			{
				if ( '<' == analyzeChar )
				{
					// Pending text is flushed at each tag, stored with the depth in effect before
					// that tag.
					if ( string.Empty != showStringTemp )
					{
						commandStack.Add( nowDepth + "*" + showStringTemp );
						showStringTemp = string.Empty;
					}

					tagAnalyzeMode = true;
				}
				else
				{
					showStringTemp += analyzeChar;
				}
			}
			else
			{
				if ( '>' == analyzeChar )
				{
					int newDepth = nowDepth;

					// A closing tag only lowers the depth; which tag it closes isn't checked. Any
					// opening tag raises the depth, even one starting with a letter other than c,
					// s, b or i, which adds no command.
					if ( '/' == tagTemp[0] )
					{
						newDepth--;
					}
					else
					{
						if ( 'c' == tagTemp[0] )
						{
							// color 属性
							string[] paramArray = tagTemp.Split( "="[0] );
							string param = "white";

							if ( 2 == paramArray.Length )
							{
								param = paramArray[1];
							}
							else
							{
								Debug.LogError( "colorと思われるタグにパラメーターが指定されてない！\n" + displayString );
							}

							commandStack.Add( nowDepth + "c" + param );
						}
						else if ( 's' == tagTemp[0] )
						{
							// size 属性
							string[] paramArray = tagTemp.Split( "="[0] );
							string param = "10";

							if ( 2 == paramArray.Length )
							{
								param = paramArray[1];
							}
							else
							{
								Debug.LogError( "colorと思われるタグにパラメーターが指定されてない！\n" + displayString );
								yield break;
							}

							commandStack.Add( nowDepth + "s" + param );
						}
						else if ( 'b' == tagTemp[0] )
						{
							// bold 属性
							commandStack.Add( nowDepth + "b" );
						}
						else if ( 'i' == tagTemp[0] )
						{
							// italic 属性
							commandStack.Add( nowDepth + "i" );
						}

						newDepth++;
					}

					// Depth is stored as a single character and read back with commandString[0],
					// so it must stay within 0 to 9.
					if ( 9 < newDepth )
					{
						Debug.LogError( "タグネストが多過ぎます！10個以上ネストしちゃダメです！\n" + displayString );
						yield break;
					}

					tagTemp = string.Empty;
					tagAnalyzeMode = false;
					nowDepth = newDepth;
				}
				else
				{
					tagTemp += analyzeChar;
				}
			}

			++analyzeCharCount;
		}

		if ( string.Empty != showStringTemp )
		{
			commandStack.Add( nowDepth + "*" + showStringTemp );
		}

		// 表示
		string			fixDisplayString		= string.Empty;
		int				commandStackNum			= commandStack.Count;
		Stack<char>		terminateTagStack		= new Stack<char>();

		// A speed of zero or less skips the reveal and goes straight to the full text.
		while ( 0 < charactorDisplaySpeed )
		{
			if ( screenTouchFlag || Input.GetKeyDown( KeyCode.Z ) || Input.GetKeyDown( KeyCode.Return ) )
			{
				break;
			}

			// Computed before totalTime advances, so the first frame shows no characters. With a
			// target of 30 frames per second and a speed of 0.1, one more character appears every
			// three frames.
			int displayCharCount = (int)( totalTime / charactorDisplaySpeed );

			totalTime += secondsPerFrame;

			fixDisplayString = string.Empty;

			// The string is rebuilt from the first command every frame, replaying tags until
			// displayCharCount characters have been appended.
			int commandStackCount = 0;
			int appendedCount = 0;
			bool showStackTextAllFlag = false;

			while ( displayCharCount > appendedCount && commandStackNum > commandStackCount )
			{
				string commandString = commandStack[commandStackCount++];
				int commandDepth = int.Parse( commandString[0].ToString() );
				char commandType = commandString[1];

				// Before a command at a lower depth, tags opened deeper are closed in reverse
				// order of opening.
				while ( commandDepth < terminateTagStack.Count )
				{
					char terminateTag = terminateTagStack.Pop();

					if ( 'c' == terminateTag )
					{
						fixDisplayString += "</color>";
					}
					else if ( 's' == terminateTag )
					{
						fixDisplayString += "</size>";
					}
					else if ( 'b' == terminateTag )
					{
						fixDisplayString += "</b>";
					}
					else if ( 'i' == terminateTag )
					{
						fixDisplayString += "</i>";
					}
				}

				if ( 'c' == commandType )
				{
					fixDisplayString += "<color=" + commandString.Substring( 2 ) + ">";

					terminateTagStack.Push( 'c' );
				}
				else if ( 's' == commandType )
				{
					fixDisplayString += "<size=" + commandString.Substring( 2 ) + ">";

					terminateTagStack.Push( 's' );
				}
				else if ( 'b' == commandType )
				{
					fixDisplayString += "<b>";

					terminateTagStack.Push( 'b' );
				}
				else if ( 'i' == commandType )
				{
					fixDisplayString += "<i>";

					terminateTagStack.Push( 'i' );
				}
				else if ( '*' == commandType )
				{
					int showStringLength = Mathf.Min( commandString.Substring( 2 ).Length, ( displayCharCount - appendedCount ) );
					int showStringCount = 0;

					for ( ; showStringCount < showStringLength; ++showStringCount )
					{
						char showChar = commandString[2 + showStringCount];
						++appendedCount;

						// A '\v' counts as a revealed character but isn't printed, so it delays
						// the rest of the text by one character's time.
						if ( '\v' == showChar )
						{
							continue;
						}

						fixDisplayString += showChar;
					}

					showStackTextAllFlag = ( showStringCount >= commandString.Substring( 2 ).Length );
				}
			}

			// Tags still open are closed so that partially revealed text stays valid rich text.
			while ( terminateTagStack.Count > 0 )
			{
				char terminateTag = terminateTagStack.Pop();

				if ( 'c' == terminateTag )
				{
					fixDisplayString += "</color>";
				}
				else if ( 's' == terminateTag )
				{
					fixDisplayString += "</size>";
				}
				else if ( 'b' == terminateTag )
				{
					fixDisplayString += "</b>";
				}
				else if ( 'i' == terminateTag )
				{
					fixDisplayString += "</i>";
				}
			}

			messageText.text = fixDisplayString;

			// Stops once every command has been replayed and the last text command was shown in
			// full.
			if ( commandStackNum <= commandStackCount && showStackTextAllFlag )
			{
				break;
			}

			yield return null;
		}

		// Cleared so a touch that skipped the reveal doesn't also end the wait below.
		screenTouchFlag = false;
	
		// The final text keeps the markup tags exactly as written in displayString and drops only
		// '\v'.
		messageText.text = displayString.Replace( "\v", string.Empty );
		IsAllDisplayed = true;

		// Without waiting, the coroutine ends here and IsProcessing becomes false.
		if ( !displayedAndWait )
		{
			clickableAreaObject.SetActive( false );
			displayMessageCoroutine = null;
			yield break;
		}

		if ( null != cursorObject )
		{
			cursorObject.SetActive( true );
		}

		while ( !screenTouchFlag && !Input.GetKeyDown( KeyCode.Z ) && !Input.GetKeyDown( KeyCode.Return ) )
		{
			yield return null;
		}

		screenTouchFlag = false;
		displayMessageCoroutine = null;
	}

	/// <summary>
	/// Ignored when no message is running, so a touch can't carry over to the next message.
	/// </summary>
	public void TouchScreen()
	{
		if ( null == displayMessageCoroutine )
		{
			return;
		}

		screenTouchFlag = true;
	}

	/// <summary>
	/// Any running message is stopped and the box hidden before the new coroutine starts.
	/// </summary>
	private void DisplayMessage( string displayString, float charactorDisplaySpeed, bool lastTouchEnable)
	{
		Hide();

		displayMessageCoroutine = StartCoroutine( DisplayMessageCoroutine( displayString, charactorDisplaySpeed, lastTouchEnable ) );
	}

	private void Hide()
	{
		if ( null != displayMessageCoroutine )
		{
			StopCoroutine( displayMessageCoroutine );
			displayMessageCoroutine = null;
		}

		messageBoxRoot.SetActive( false );
	}

	/// <summary>
	/// Creates the TutorialUI from its prefab when no instance exists, attaches it to transform at
	/// unit scale and the local origin, and starts the message. With waitDisplayedMode the
	/// enumerator keeps yielding until the message coroutine finishes, so a caller can yield on it.
	/// </summary>
	public static IEnumerator DisplayMessage( Transform transform , string displayString, float charactorDisplaySpeed, string faceIconName, bool lastTouchEnable, bool waitDisplayedMode )
	{
		// 無かったら取得コストかかるけど取得しとく
		if( null == SingletonMonoBehaviour<TutorialUI>.Instance )
		{
			GameObject.Instantiate(ResourceLoader.Load("Prefabs/UI/TutorialUI"));
		}

		TutorialUI tutorialUIInstance = SingletonMonoBehaviour<TutorialUI>.Instance;

		if (null == tutorialUIInstance)
		{
			Debug.LogError("チュートリアルUIの生成に失敗しました。Prefabを見直して下さい。");
			yield break;
		}

		tutorialUIInstance.transform.SetParent( transform );
		tutorialUIInstance.transform.localScale = Vector3.one;
		tutorialUIInstance.transform.localPosition = Vector3.zero;

		RectTransform rectTransform = tutorialUIInstance.GetComponent<RectTransform>();
		if( null != rectTransform )
		{
			rectTransform.sizeDelta = Vector2.zero;
		}
		
		tutorialUIInstance.DisplayMessage( displayString, charactorDisplaySpeed, lastTouchEnable );

		if ( waitDisplayedMode )
		{
			while ( tutorialUIInstance.IsProcessing )
			{
				yield return null;
			}
		}

		yield break;
	}

	/// <summary>
	/// Does nothing when no instance exists.
	/// </summary>
	public static void HideMessage()
	{
		TutorialUI tutorialUIInstance = SingletonMonoBehaviour<TutorialUI>.Instance;

		if ( null != tutorialUIInstance )
		{
			tutorialUIInstance.Hide();
		}
	}
}
