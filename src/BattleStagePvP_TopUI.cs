/*
 * Gives singleton access to the inspector-assigned HP sliders and icon images for the player and
 * enemy in the PvP top bar, each exposed as a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStagePvP_TopUI : SingletonMonoBehaviour<BattleStagePvP_TopUI>
{
	[SerializeField]
	private Slider m_PlayerHP_Gauge;
	public Slider PlayerHP_Gauge
	{
		get
		{
			return m_PlayerHP_Gauge;
		}
	}

	[SerializeField]
	private Slider m_EnemyHP_Gauge;
	public Slider EnemyHP_Gauge
	{
		get
		{
			return m_EnemyHP_Gauge;
		}
	}

	[SerializeField]
	private Image m_PlayerFaceBookIconImage;
	public Image PlayerFaceBookIconImage
	{
		get
		{
			return m_PlayerFaceBookIconImage;
		}
	}

	[SerializeField]
	private Image m_EnemyFaceBookIconImage;
	public Image EnemyFaceBookIconImage
	{
		get
		{
			return m_EnemyFaceBookIconImage;
		}
	}
}
