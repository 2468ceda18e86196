using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// ユニット情報格納クラス.
/// </summary>
public class UnitInformation : MonoBehaviour
{
	/// <summary>
	/// 前位置オブジェクト.
	/// </summary>
	[Header( "PointList" )]
	[SerializeField]
	Transform m_FrontPoint;

	/// <summary>
	/// 後位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_BackPoint;

	/// <summary>
	/// 中心位置オブジェクト.
	/// </summary>
	[SerializeField]
	RectTransform m_CenterPoint;

	/// <summary>
	/// 上位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_TopPoint;

	/// <summary>
	/// 下位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_BottomPoint;

	/// <summary>
	/// 攻撃位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_AttackPoint;

	/// <summary>
	/// スキル位置(中)オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_SkillPoint_1;
	
	/// <summary>
	/// スキル位置(奥)オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_SkillPoint_2;
	
	/// <summary>
	/// ボディ位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_BodyTransform;
	
	/// <summary>
	/// 影位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_ShadowTransform;
	
	/// <summary>
	/// HPゲージ位置オブジェクト.
	/// </summary>
	[SerializeField]
	Transform m_HP_GaugeTransform;

	/// <summary>
	/// ユニットアイコン画像.
	/// </summary>
	[Space( 10 )]
	[SerializeField]
	Sprite m_UnitIconSprite;

	/// <summary>
	/// ユニットの名称.
	/// </summary>
	[SerializeField]
	string m_UnitName;

	/// <summary>
	/// スケルトンアニメーション.
	/// </summary>
	[SerializeField]
	protected SkeletonAnimation m_SkeletonAnimation;

	/// <summary>
	/// ユニットのステータス.
	/// </summary>
	[SerializeField]
	UnitStatus m_UnitStatus;

	[SerializeField]
	bool m_IsUnitSizeLarge;
	
	/// <summary>
	/// 召喚したユニットリストへの参照.
	/// </summary>
	[SerializeField]
	List< GameObject > m_SummonerBattleUnitList;
	
	/// <summary>
	/// 召喚上限数.
	/// </summary>
	[SerializeField]
	int m_SummonMaximumNumber;

	/// <summary>
	/// 通常攻撃エフェクト名.
	/// </summary>
	[SerializeField]
	string m_NormalAttackEffectName	= string.Empty;

	/// <summary>
	/// 前進時SE名.
	/// </summary>
	[SerializeField]
	string m_AdvanceMoveSeName = string.Empty;
	
	/// <summary>
	/// 後進時SE名.
	/// </summary>
	[SerializeField]
	string m_BackwardMoveSeName = string.Empty;

	/// <summary>
	/// ユニットアイコン画像を取得.
	/// </summary>
	public Sprite UnitIconSprite{
		get{ return m_UnitIconSprite; }
	}
	
	/// <summary>
	/// ユニット名を取得.
	/// </summary>
	[SerializeField]
	public string UnitName{
		get{ return m_UnitName; }
	}

	/// <summary>
	/// ユニットのスケルトンアニメションを取得.
	/// </summary>
	public SkeletonAnimation SkeletonAnimation{
		get{ return m_SkeletonAnimation; }
	}

	/// <summary>
	/// ユニットのステータスを取得.
	/// </summary>
	public UnitStatus UnitStatus{
		get{ return m_UnitStatus; }
		set{ m_UnitStatus = value; }
	}
	
	/// <summary>
	/// ユニットの大きさが他ユニットと比較して大きいかを取得.
	/// </summary>
	public bool IsUnitSizeLarge{
		get{ return m_IsUnitSizeLarge; }
	}
	
	/// <summary>
	/// 通常攻撃コリジョンエフェクト名を参照.
	/// </summary>
	public string NormalAttackEffectName{
		get{ return m_NormalAttackEffectName; }
	}

	/// <summary>
	/// 召喚上限値を取得.
	/// </summary>
	public int SummonMaximumNumber{
		get{ return m_SummonMaximumNumber; }
	}

	/// <summary>
	/// 前位置取得.
	/// </summary>
	public Vector3 FrontPointPosition{
		// Scales the point's local offset by the unit's x scale, then adds the unit's local
		// position; a negative x scale (a flipped unit) mirrors the offset to the other side.
		get{ return m_FrontPoint.localPosition  * gameObject.transform.localScale.x + gameObject.transform.localPosition; }
	}

	/// <summary>
	/// 後位置取得.
	/// </summary>
	public Vector3 BackPointPosition{
		get{ return m_BackPoint.localPosition  * gameObject.transform.localScale.x + gameObject.transform.localPosition; }
	}

	/// <summary>
	/// 中心位置取得.
	/// </summary>
	public  Vector3  CenterPointPosition{
		get{ return m_CenterPoint.localPosition * gameObject.transform.localScale.x + gameObject.transform.localPosition; }
	}
	
	/// <summary>
	/// 中心位置取得(RectTransform).
	/// </summary>
	public RectTransform CenterRectTransform{
		get{ return m_CenterPoint; }
	}

	/// <summary>
	/// UIユニットの当たり判定矩形取得.
	/// </summary>
	public Rect CollisionRect{
		// The rect is built from the unit position plus the center point offset, with the center
		// RectTransform's rect scaled by the unit's x scale.
		get{ return BattleEffectUtilities.CalcCollisionRect( transform.localPosition + CenterRectTransform.localPosition, CenterRectTransform.rect, transform.localScale.x ); }
	}

	/// <summary>
	/// 上位置取得.
	/// </summary>
	public  Vector3  TopPointPosition{
		// Only x is scaled, so the top point keeps its height when the unit is flipped or scaled
		// horizontally.
		get{ return new Vector3( m_TopPoint.localPosition.x * gameObject.transform.localScale.x, m_TopPoint.localPosition.y, m_TopPoint.localPosition.z ) + gameObject.transform.localPosition; }
	}

	/// <summary>
	/// 下位置取得.
	/// </summary>
	public  Vector3  BottomPointPosition{
		get{ return m_BottomPoint.localPosition * gameObject.transform.localScale.x + gameObject.transform.localPosition; }
	}

	/// <summary>
	/// 攻撃位置取得.
	/// </summary>
	public  Vector3  AttackPointPosition{
		// Offsets are measured from the front point, not the unit origin, so they follow the front
		// point when it moves.
		get{ return FrontPointPosition + m_AttackPoint.localPosition * gameObject.transform.localScale.x; }
	}

	/// <summary>
	/// スキル位置を取得(中).
	/// </summary>
	public  Vector3  SkillPoint_1_Position{
		get{ return FrontPointPosition + m_SkillPoint_1.localPosition * gameObject.transform.localScale.x; }
	}
	
	/// <summary>
	/// スキル位置を取得(奥).
	/// </summary>
	public  Vector3  SkillPoint_2_Position{
		get{ return FrontPointPosition + m_SkillPoint_2.localPosition * gameObject.transform.localScale.x; }
	}

	/// <summary>
	/// HPゲージ位置取得.
	/// </summary>
	public  Vector3  HP_GaugePosition{
		// The gauge offset is added unscaled, on top of the top point, which is already scaled in
		// x.
		get{ return m_HP_GaugeTransform.localPosition + TopPointPosition; }
	}

	/// <summary>
	/// ボディ位置取得.
	/// </summary>
	public  Transform  BodyTransform{
		get{ return m_BodyTransform; }
	}

	/// <summary>
	/// 影位置取得.
	/// </summary>
	public  Transform  ShadowTransform{
		get{ return m_ShadowTransform; }
	}

	/// <summary>
	/// 引数に渡した矩形が現在位置にあるUIユニットの矩形と重なっているかの判定.
	/// </summary>
	/// <param name="rect">矩形.</param>
	public bool IsOverlapRect( Rect rect ){
		return CollisionRect.Overlaps( rect );
	}
	
	/// <summary>
	/// 引数に渡したUIユニットの矩形が現在位置にあるUIユニットの矩形と重なっているかの判定.
	/// </summary>
	/// <param name="unitInformation">UIユニットInformation.</param>
	public bool IsOverlapRect( UnitInformation unitInformation ){
		return CollisionRect.Overlaps( unitInformation.CollisionRect );
	}
	
	/// <summary>
	/// 引数に渡したUIユニットの矩形が現在位置にあるUIユニットの矩形と重なっているかの判定.
	/// </summary>
	/// <param name="unitBase">UIユニットBase.</param>
	public bool IsOverlapRect( UnitBase unitBase ){
		// Reads the rect through unitBase.UnitInformation, so that reference must be set on the
		// unit.
		return CollisionRect.Overlaps( unitBase.UnitInformation.CollisionRect );
	}
	
	/// <summary>
	/// 召喚したユニットリストへの参照を取得.
	/// </summary>
	public List< GameObject > SummonerBattleUnitList{
		get{ return m_SummonerBattleUnitList; }
		set{
			// Set once only: a later assignment is logged and ignored, and the first list is kept.
			if( null != m_SummonerBattleUnitList ) {
				Debug.LogWarning( gameObject.name + ".m_SummonerBattleUnitListは既に設定されています。　処理を中断します。" );
				return;
			}
			m_SummonerBattleUnitList = value;
		}
	}

	/// <summary>
	/// 前進時SE名を取得.
	/// </summary>
	public string AdvanceMoveSeName{
		get{ return m_AdvanceMoveSeName; }
	}
	
	/// <summary>
	/// 後進時SE名を取得.
	/// </summary>
	public string BackwardMoveSeName{
		get{ return m_BackwardMoveSeName; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake(){
		// Runs in Awake so the control component is added before any Start reads it.
		PointCheck();
		SetUnitScript();
	}

	/// <summary>
	/// 初期設定.
	/// </summary>
	void Start(){
	}
	
	/// <summary>
	/// 子オブジェクトの確認.
	/// </summary>
	void PointCheck(){
	}
	
	/// <summary>
	/// ユニット制御スクリプトを追加.
	/// </summary>
	void SetUnitScript(){
		// Which component is added depends on the scene type read at Awake time, so the scene must
		// already report its type by then.
		SceneType sceneType = SceneBase.GetSceneType();
		// バトルシーン以外はUnitBaseをアタッチする.
		if( sceneType != SceneType.BattleStage ) {
			gameObject.AddComponent< UnitBase >();
			return;
		}
		
		if( m_UnitStatus.UnitType == UnitType.SummonerUnit ) {
			gameObject.AddComponent< SummonerUnit >();
			return;
		}
		
		// Any unit type other than summoner or battle unit falls back to UnitBase in a battle too.
		if( m_UnitStatus.UnitType == UnitType.BattleUnit ) {
			gameObject.AddComponent< BattleUnit >();
		} else {
			gameObject.AddComponent< UnitBase >();
		}
	}
}
