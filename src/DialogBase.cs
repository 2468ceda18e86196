using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every dialog. ShowDialog loads the prefab, puts the dialog under its parent and on
/// DialogStack (the last entry is the top) and plays the show animation and sound. Hide plays the
/// hide animation, takes the dialog off the stack, destroys it and hands its result to onHide.
/// Like SceneBase, a dialog has a black screen for the tutorial highlight and locks its buttons
/// through GameUtility.
/// </summary>
public class DialogBase : MonoBehaviour
{
	public delegate void OnDialogHide(DialogResult result);

	/// <summary>
	/// What a dialog hands to onHide; dialogs with something to report subclass it.
	/// </summary>
	public class DialogResult
	{
	}

	public enum DialogAnimeType
	{
		None,
		Scaling,	// grows from nothing when shown, shrinks away when hidden
	}

	/// <summary>
	/// How the quest screens are entered (QuestTopDialog.transitionType): None from the menu;
	/// Map, CurrentStage and NextStage on the way back from a battle; SwipeRight when a stage
	/// list is reopened for the same map.
	/// </summary>
	public enum TransitionType
	{
		None,
		Map,
		CurrentStage,
		NextStage,
		SwipeRight,
	}

	const float ANIME_SECONDS = 0.2f;

	static readonly List<DialogBase> s_DialogStack = new List<DialogBase>();

	[SerializeField]
	private Image m_BlackScreen;

	/// <summary>
	/// The part of the dialog that the Scaling animation scales; the whole dialog when unset.
	/// </summary>
	[SerializeField]
	protected GameObject m_Offset;

	/// <summary>
	/// Played when the dialog opens. A dialog clears it, at the latest right after ShowDialog, to
	/// open silently.
	/// </summary>
	[SerializeField]
	protected string m_ShowSeName = "SFX_scalein_open";

	protected DialogResult result;

	protected OnDialogHide onHide;

	private DialogAnimeType m_HideAnime;
	private Coroutine m_ShowCoroutine;
	private bool m_IsShown;
	private bool m_IsHiding;
	private readonly UIHighlight m_Highlight = new UIHighlight();

	/// <summary>
	/// The open dialogs, oldest first. Dialogs destroyed without Hide (with their parent, or by a
	/// scene change) drop out.
	/// </summary>
	public static List<DialogBase> DialogStack
	{
		get
		{
			s_DialogStack.RemoveAll(dialog => dialog == null);
			return s_DialogStack;
		}
	}

	public Image BlackScreen { get { return m_BlackScreen; } }

	/// <summary>
	/// The scene the dialog was opened for: the one its opener gave, else the current scene.
	/// </summary>
	public SceneBase ParentScene { get; private set; }

	Transform ScaleTarget { get { return (null != m_Offset) ? m_Offset.transform : transform; } }

	/// <summary>
	/// Opens the dialog of type T from the prefab at prefabPath under parent; the hide animation
	/// is the same as the show animation. Returns null when the prefab or its T is missing.
	/// </summary>
	public static T ShowDialog<T>(string prefabPath, Transform parent, OnDialogHide onHide, DialogAnimeType showAnime = DialogAnimeType.None, SceneBase parentScene = null) where T : DialogBase
	{
		return Open<T>(prefabPath, parent, onHide, showAnime, showAnime, parentScene);
	}

	public static T ShowDialog<T>(string prefabPath, Transform parent, OnDialogHide onHide, DialogAnimeType showAnime, DialogAnimeType hideAnime) where T : DialogBase
	{
		return Open<T>(prefabPath, parent, onHide, showAnime, hideAnime, null);
	}

	static T Open<T>(string prefabPath, Transform parent, OnDialogHide onHide, DialogAnimeType showAnime, DialogAnimeType hideAnime, SceneBase parentScene) where T : DialogBase
	{
		GameObject prefab = ReplacementResources.XLoad<GameObject>(prefabPath);
		T template = (null != prefab) ? prefab.GetComponent<T>() : null;
		if (null == template)
		{
			Debug.LogError(typeof(T).Name + " could not be loaded from " + prefabPath);
			return null;
		}

		// Awake runs inside Instantiate and may open further dialogs, so the dialog takes the
		// place on the stack it would have had before them: they stay above it.
		int stackIndex = DialogStack.Count;
		T dialog = Instantiate(template);
		DialogStack.Insert(Mathf.Min(stackIndex, s_DialogStack.Count), dialog);

		dialog.transform.SetParent(parent, false);
		dialog.onHide = onHide;
		dialog.ParentScene = (null != parentScene) ? parentScene : SceneBase.GetNowScene();
		dialog.m_HideAnime = hideAnime;
		if (null != dialog.m_BlackScreen)
		{
			dialog.m_BlackScreen.gameObject.SetActive(false);
		}

		if (dialog.gameObject.activeInHierarchy)
		{
			dialog.m_ShowCoroutine = dialog.StartCoroutine(dialog.ShowDialogCoroutine(showAnime));
		}
		else
		{
			dialog.m_IsShown = true;
		}
		return dialog;
	}

	/// <summary>
	/// The topmost open dialog of type T, or null.
	/// </summary>
	public static T GetInstance<T>() where T : DialogBase
	{
		List<DialogBase> stack = DialogStack;
		for (int i = stack.Count - 1; i >= 0; --i)
		{
			T dialog = stack[i] as T;
			if (null != dialog)
			{
				return dialog;
			}
		}
		return null;
	}

	public static DialogBase GetTopDialog()
	{
		List<DialogBase> stack = DialogStack;
		return (0 < stack.Count) ? stack[stack.Count - 1] : null;
	}

	/// <summary>
	/// Destroys every open dialog at once, without callbacks (reboot).
	/// </summary>
	public static void RemoveInstance()
	{
		foreach (DialogBase dialog in DialogStack)
		{
			Destroy(dialog.gameObject);
		}
		s_DialogStack.Clear();
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// True once the show animation has ended, until the dialog starts to hide.
	/// </summary>
	public virtual bool IsReady()
	{
		return m_IsShown;
	}

	/// <summary>
	/// Closes the dialog (see HideDialogCoroutine); onHidden gets the result after onHide. A
	/// second call while the dialog hides is ignored.
	/// </summary>
	public void Hide(Action<object> onHidden = null)
	{
		StartCoroutine(HideDialogCoroutine(onHidden));
	}

	/// <summary>
	/// Plays the hide animation, takes the dialog off the stack, destroys it and then calls onHide
	/// and onHidden with the result. The callbacks come a frame after the call at the earliest,
	/// so a dialog may still replace onHide right after calling Hide.
	/// </summary>
	protected IEnumerator HideDialogCoroutine(Action<object> onHidden)
	{
		if (m_IsHiding)
		{
			yield break;
		}
		m_IsHiding = true;
		m_IsShown = false;
		if (null != m_ShowCoroutine)
		{
			StopCoroutine(m_ShowCoroutine);
		}

		yield return null;
		if (DialogAnimeType.Scaling == m_HideAnime)
		{
			yield return StartCoroutine(ScaleCoroutine(ScaleTarget, ScaleTarget.localScale.x, 0f));
		}

		DialogStack.Remove(this);
		Destroy(gameObject);
		if (null != onHide)
		{
			onHide(result);
		}
		if (null != onHidden)
		{
			onHidden(result);
		}
	}

	IEnumerator ShowDialogCoroutine(DialogAnimeType anime)
	{
		if (DialogAnimeType.Scaling == anime)
		{
			ScaleTarget.localScale = Vector3.zero;
		}
		yield return null;

		if (!string.IsNullOrEmpty(m_ShowSeName))
		{
			AudioPlayer.PlaySe2D(m_ShowSeName, "Se2D");
		}
		if (DialogAnimeType.Scaling == anime)
		{
			yield return StartCoroutine(ScaleCoroutine(ScaleTarget, 0f, 1f));
		}
		m_IsShown = true;
	}

	/// <summary>
	/// Scales target evenly from one size to another in ANIME_SECONDS of real time, so a dialog
	/// also opens and closes while the game is paused (timeScale 0).
	/// </summary>
	protected IEnumerator ScaleCoroutine(Transform target, float from, float to)
	{
		float elapsed = 0f;
		while (true)
		{
			float scale = Mathf.Lerp(from, to, elapsed / ANIME_SECONDS);
			target.localScale = new Vector3(scale, scale, scale);
			if (elapsed >= ANIME_SECONDS)
			{
				yield break;
			}
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
	}

	/// <summary>
	/// Makes every button of the dialog pressable or not (e.g. off while it closes).
	/// </summary>
	protected void ButtonEnabled(bool enabled)
	{
		GameUtility.SetButtonEnabled(gameObject, enabled);
	}

	/// <summary>
	/// Tutorial highlight of the objects at these paths below the dialog (see UIHighlight).
	/// </summary>
	public bool Highlight(string targetPath, string highlightParentPath)
	{
		return Highlight(transform.FindChild(targetPath), transform.FindChild(highlightParentPath));
	}

	public bool Highlight(Transform target, Transform highlightParent)
	{
		return m_Highlight.Highlight(BlackScreen, target, highlightParent);
	}

	public void RestoreHighlight()
	{
		m_Highlight.Restore(BlackScreen);
	}
}
