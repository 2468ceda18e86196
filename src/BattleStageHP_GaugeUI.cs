/*
 * Singleton holding the HP gauge slider, the HP icon and the distance display. Awake hides all
 * three, and they stay hidden until ActiveAll shows them together.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルステージHP管理クラス.
/// </summary>
public class BattleStageHP_GaugeUI : SingletonMonoBehaviour<BattleStageHP_GaugeUI>
{
	[SerializeField]
	private Slider m_HP_Gauge;              // HPゲージ

	[SerializeField]
	private Transform m_HP_Icon_Transform;  // HPアイコンの位置

	[SerializeField]
	private Transform m_Distance_Transform;  // 距離の位置

	public Slider HP_Gauge { get { return m_HP_Gauge; } }

	public Transform HP_Icon_Transform { get { return m_HP_Icon_Transform; } }

	public Transform Distance_Transform { get { return m_Distance_Transform; } }

	protected override void Awake()
	{
		// The base Awake runs first, then the three parts are hidden.
		base.Awake();

		HP_Gauge.gameObject.SetActive(false);
		HP_Icon_Transform.gameObject.SetActive(false);
		Distance_Transform.gameObject.SetActive(false);
	}

	public void ActiveAll()
	{
		HP_Gauge.gameObject.SetActive(true);
		HP_Icon_Transform.gameObject.SetActive(true);
		Distance_Transform.gameObject.SetActive(true);
	}
}
