using UnityEngine.Events;

/// <summary>
/// A button that fires onLongPress once when it has been held for m_IntervalAction seconds. In a
/// LongPressScroll a touch that drags the list is no long press: the press then waits, and the
/// scroll ends it when the drag ends.
/// </summary>
public class LongPressButton : UGuiLongPress, IPressable
{
	const float LONG_PRESS_SECONDS = 0.5f;

	/// <summary>
	/// The scroll the button lies in; LongPressScroll sets it.
	/// </summary>
	public LongPressScroll scroll;

	void Awake()
	{
		// A button left at no interval would take every tap for a long press.
		if (0f >= m_IntervalAction)
		{
			m_IntervalAction = LONG_PRESS_SECONDS;
		}
	}

	public UnityEvent onLongPress { get { return m_OnLongPress; } }

	public bool IsPress
	{
		get { return Pressed; }
		set { Pressed = value; }
	}

	public void EndPress()
	{
		IsPress = false;
	}

	protected override void Update()
	{
		if (Pressed && null != scroll && scroll.CheckPressedStill(this))
		{
			return;
		}
		base.Update();
	}

	protected override void OnLongPress()
	{
		EndPress();
		base.OnLongPress();
	}
}
