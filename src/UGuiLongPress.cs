using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Fires m_OnLongPress again every m_IntervalAction seconds while the button is held.
/// </summary>
public class UGuiLongPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float 		m_IntervalAction;	//!< 動作の周期
	public bool			m_CallEventFirstPress;	//!< 押した途端にイベントを呼ぶか

	public	UnityEvent	m_OnLongPress			= new UnityEvent();	 //!< 長押し登録に使われるイベントクラス

	private	float		m_NextTime				= 0;	//!< 次回周期

// Monoの定義クラス

	protected virtual void Update()
	{
		//押されていて、
		//nextの時間に到達していれば、Eventが動く
		if( Pressed && m_NextTime < Time.realtimeSinceStartup ){
			OnLongPress();
			//m_IntervalAction によって設定された時間間隔で処理を更新し続ける
			m_NextTime = Time.realtimeSinceStartup + m_IntervalAction;
		}
	}

	/// <summary>
	/// Fires the event; a subclass may also end the press here.
	/// </summary>
	protected virtual void OnLongPress()
	{
		m_OnLongPress.Invoke();
	}

// IPointerDownHandler

	/// <summary>
	/// 押された
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		Pressed = true;
		if( m_CallEventFirstPress ){
			m_OnLongPress.Invoke();
		}
		// The first repeat comes one interval after the press, whether or not the first-press call
		// fired.
		m_NextTime 	= Time.realtimeSinceStartup + m_IntervalAction;
	}

// IPointerUpHandler

	/// <summary>
	/// 離された瞬間
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(PointerEventData eventData)
	{
		Pressed = false;
	}

// accessor

	/// <summary>
	/// 押されているか
	/// </summary>
	/// <value><c>true</c> if pressed; otherwise, <c>false</c>.</value>
	public bool Pressed{
		get;
		protected set;
	}
}
