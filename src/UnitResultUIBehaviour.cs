using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユニット結果UIビヘイビア.
/// ユニットの結果UIの設定や表示、非表示に関する操作を行う.
/// </summary>
public class UnitResultUIBehaviour : MonoBehaviour
{
	/// <summary>
	/// 背景.
	/// </summary>
	[SerializeField]
	Image				m_Background;
	
	/// <summary>
	/// アイコン.
	/// </summary>
	[SerializeField]
	Image				m_Icon;
	
	/// <summary>
	/// ダメージ値.
	/// </summary>
	[SerializeField]
	Text				m_DamageText;
	
	/// <summary>
	/// ダメージ値(通常攻撃).
	/// </summary>
	[SerializeField]
	Text				m_AttackDamageText;
	
	/// <summary>
	/// 希少度.
	/// </summary>
	[SerializeField]
	Image				m_Rarity;
	
	/// <summary>
	/// 武器種.
	/// </summary>
	[SerializeField]
	Image				m_Weapon;

	/// <summary>
	/// ダメージ値.
	/// </summary>
	[SerializeField]
	int					m_DamageValue;
	
	/// <summary>
	/// ダメージ値(通常攻撃)
	/// </summary>
	[SerializeField]
	int					m_AttackDamageValue;
	
	/// <summary>
	/// 背景を取得.
	/// </summary>
	public Image Background{
		get{ return m_Background; }
	}

	/// <summary>
	/// アイコンを取得.
	/// </summary>
	public Image Icon{
		get{ return m_Icon; }
	}

	/// <summary>
	/// 希少度を取得.
	/// </summary>
	public Image Rarity{
		get{ return m_Rarity; }
	}

	/// <summary>
	/// 武器種を取得.
	/// </summary>
	public Image Weapon{
		get{ return m_Weapon; }
	}

	/// <summary>
	/// ダメージ値を取得.
	/// </summary>
	public int DamageValue{
		get{ return m_DamageValue; }
		set{
			m_DamageValue = value;
			// The text is optional; without it the value is still stored.
			if( null != m_DamageText ){
				// "#,0" puts in group separators and shows zero as "0", so 1234567 is displayed as
				// "1,234,567".
				m_DamageText.text = string.Format( "{0:#,0}", m_DamageValue );
			}
		}
	}

	/// <summary>
	/// 攻撃ダメージ値を取得.
	/// </summary>
	public int AttackDamageValue{
		get{ return m_AttackDamageValue; }
		set{
			m_AttackDamageValue = value;
			if( null != m_AttackDamageText ){
				m_AttackDamageText.text = string.Format( "{0:#,0}", m_AttackDamageValue );
			}
		}
	}
}
