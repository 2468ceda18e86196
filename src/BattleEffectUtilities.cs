/*
 * Provides static geometry helpers for battle effects: offsetting rects, reading stage and
 * on-screen world bounds, locating points on a unit, and fitting a parabola through three points.
 * Stage bounds come from the BattleStageBackground singleton's move-limit transforms, and screen
 * bounds come from the CameraManager main camera. The matching ...Rect methods turn each corner
 * pair into a Rect. GetUnitCollision resolves unit points into small Rects, and the parabola fit
 * passes its equations to the Cramer's-rule solver at the end.
 */
using UnityEngine;

public static class BattleEffectUtilities
{
	/// <summary>
	/// オフセットをつけたRectを返します
	/// </summary>
	public static Rect GetOffsetRect(Rect sourceRect, Vector2 offset)
	{
		// Only the position moves and the size is kept, so Rect(0,0,4,2) offset by (1,1) becomes
		// Rect(1,1,4,2).
		return new Rect(sourceRect.position + offset, sourceRect.size);
	}
	
	/// <summary>
	/// ステージの横と上下の変位を取得する.
	/// </summary>
	public static Vector2[] GetStageArea()
	{
		// Both limits stay 0 when the singleton or either move-limit transform is missing, which
		// gives a zero-width area.
		float stageWidthLeft	= 0f;	// ステージ左
		float stageWidthRight	= 0f;	// ステージ右

		if( null != SingletonMonoBehaviour<BattleStageBackground>.Instance &&
			null != SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit &&
			null != SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitRightMoveLimit )
		{
			stageWidthLeft	= SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x;
			stageWidthRight	= SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitRightMoveLimit.localPosition.x;
		}

		// Element 0 is the top-left corner and element 1 is the bottom-right; the vertical extent
		// is always plus or minus 1024.
		return new Vector2[]
		{
			new Vector2( stageWidthLeft, 1024f ),						// 左上
			new Vector2( stageWidthRight, - 1024 ),						// 右下
		};
	}

	/// <summary>
	/// ワールド空間の画面4隅の座標を取得する.
	/// </summary>
	public static Vector2[] GetWorldScreenArea ()
	{
		// メインカメラ取得.
		Camera mainCamera = SingletonMonoBehaviour<CameraManager>.Instance.MainCamera;

		// ビューポート空間から、ワールド空間を取得.
		Vector3 localLeftTop		= mainCamera.ViewportToWorldPoint( new Vector3( 0, 1, mainCamera.nearClipPlane ));	// 左上.
		// Viewport (0,1) is the top-left and (1,0) the bottom-right of the view, both taken at the
		// near clip plane distance.
		Vector3 localRightBottom	= mainCamera.ViewportToWorldPoint( new Vector3( 1, 0, mainCamera.nearClipPlane ));	// 右下.
		
		return new Vector2[2]
		{
			new Vector2( localLeftTop.x, localLeftTop.y ),
			new Vector2( localRightBottom.x, localRightBottom.y ),
		};
	}

	/// <summary>
	/// 死亡状態チェック
	/// </summary>
	static private bool CheckUnitDie ( UnitBase unit )
	{
		return false;
	}

	/// <summary>
	/// 死亡状態チェック
	/// </summary>
	static private bool CheckUnitDie ( BattleUnit unit )
	{
		if ( unit.UnitActionType == UnitActionType.Die )
		{
			return true;	// 死亡中.
		}
		return false;
	}

	/// <summary>
	/// ユニットの中心点を取得する.
	/// </summary>
	public static Vector3 GetUnitCenter ( UnitInformation unitInformation, float extraScale = 1.0f )
	{
		// 各情報の取得.
		float unitScale = unitInformation.transform.localScale.x * extraScale;

		// 存在しないなら.
		if ( null == unitInformation.CenterRectTransform )
		{
			// 通常座標を返す.
			return unitInformation.transform.localPosition;
		}
		
		// 中心座標の取得.
		Vector3 centerPosition = unitInformation.CenterRectTransform.localPosition;
		// Adding rect.center moves the point from the RectTransform's pivot to the middle of its
		// rect.
		centerPosition.x += unitInformation.CenterRectTransform.rect.center.x;	// サイズも足しておく.
		centerPosition.y += unitInformation.CenterRectTransform.rect.center.y;	// サイズも足しておく.
		// Only x is scaled, so a negative localScale.x mirrors the offset. For example, position
		// (10,0), a CenterRect localPosition of (2,3) with rect center (1,1) and scale 2 give
		// offset (6,4) and result (16,4); the early return above ignores scale.
		centerPosition.x *= unitScale;

		// 中心座標を生成.
		return ( unitInformation.transform.localPosition )
			 + ( centerPosition );
	}
	
	/// <summary>
	/// ユニットの衝突判定取得
	/// </summary>
	public static Vector2 GetUnitCollisionPos ( UnitInformation unitInformation, UnitTargetCoordType unitTargetCoordType )
	{
		Rect unitCollision = GetUnitCollision( unitInformation, unitTargetCoordType );
		return new Vector2( unitCollision.center.x, unitCollision.center.y );
	}
	
	/// <summary>
	/// ユニットの衝突判定取得
	/// </summary>
	public static Rect GetUnitCollision ( UnitInformation unitInformation, UnitTargetCoordType unitTargetCoordType )
	{
		// Rect情報を生成して反映.
		Rect unitCollision;
		unitCollision = new Rect();
		// Size is set before center because the Rect.center setter keeps the current size and
		// moves the position around it; every case yields a 1x1 rect except CenterRect.
		unitCollision.size = Vector2.one;
		switch ( unitTargetCoordType )
		{
			default:
			{
				unitCollision.center = GetUnitCenter( unitInformation );
			}
			break;

			// 正面.
			case UnitTargetCoordType.Front:
			{
				unitCollision.center = unitInformation.FrontPointPosition;
			}
			break;
			// 背面.
			case UnitTargetCoordType.Back:
			{
				unitCollision.center = unitInformation.BackPointPosition;
			}
			break;
			// 上部.
			case UnitTargetCoordType.Top:
			{
				unitCollision.center = unitInformation.TopPointPosition;
			}
			break;
			// 下部.
			case UnitTargetCoordType.Bottom:
			{
				unitCollision.center = unitInformation.BottomPointPosition;
			}
			break;
			// 攻撃.
			case UnitTargetCoordType.Attack:
			{
				unitCollision.center = unitInformation.AttackPointPosition;
			}
			break;
			// スキル.
			case UnitTargetCoordType.Skill1:
			{
				unitCollision.center = unitInformation.SkillPoint_1_Position;
			}
			break;
			// スキル.
			case UnitTargetCoordType.Skill2:
			{
				unitCollision.center = unitInformation.SkillPoint_2_Position;
			}
			break;
			// ユニットのサイズ.
			case UnitTargetCoordType.CenterRect:
			{
				// The real size of the center RectTransform is set first, so the rect ends up
				// centered on the unit center.
				unitCollision.size = unitInformation.CenterRectTransform.rect.size;
				unitCollision.center = GetUnitCenter( unitInformation );
			}
			break;
		}

		return unitCollision;
	}

	/// <summary>
	/// 中心座標の計算( とりあえずＸだけ ).
	/// </summary>
	public static Rect CalcCollisionRect ( Vector3 pos, Rect rect, float scaleX )
	{
		Rect returnRect;
		returnRect = new Rect();
		returnRect.size = rect.size;
		
		// 中心座標を生成.
		Vector2 centerRect = rect.center;
		// Only x is scaled; rect center (4,2), scaleX -1 and pos (10,5) give a center of (6,7)
		// with the size unchanged.
		centerRect.x *= scaleX;
		returnRect.center = centerRect + new Vector2( pos.x, pos.y );
		
		return returnRect;
	}
	
	/// <summary>
	/// ステージの領域を返します( Rect構造体 ).
	/// </summary>
	public static Rect GetStageAreaRect ()
	{
		// Areaを取得.
		Vector2[] area = GetStageArea();
		
		// Rectに直して返す.
		Rect returnRect;
		returnRect = new Rect();
		// Rect position is the bottom-left corner, so limits at x -500 and 500 give
		// Rect(-500,-1024,1000,2048); a right limit left of the left one makes the width negative.
		returnRect.position = new Vector2( area[0].x, area[1].y );						// 左下.
		returnRect.size = new Vector2( area[1].x - area[0].x, area[0].y - area[1].y );	// 横幅と縦幅.

		return returnRect;
	}
	
	/// <summary>
	/// ワールド空間のは画面の領域を返します( Rect構造体 ).
	/// </summary>
	public static Rect GetWorldScreenAreaRect ()
	{
		// Areaを取得.
		Vector2[] area = GetWorldScreenArea();
		
		// Rectに直して返す.
		Rect returnRect;
		returnRect = new Rect();
		returnRect.position = new Vector2( area[0].x, area[1].y );						// 左下.
		returnRect.size = new Vector2( area[1].x - area[0].x, area[0].y - area[1].y );	// 横幅と縦幅.

		return returnRect;
	}

	/// <summary>
	/// ３座標から二次方程式のパラメータを算出する.
	/// </summary>
	public static Vector3 CalcQuadraticFunctionParameters ( Vector2 coordinate0, Vector2 coordinate1, Vector2 coordinate2 )
	{
		// Each point gives a*x² + b*x + c = y, so the result is (a, b, c); points (0,0), (1,1),
		// (2,4) give (1,0,0).
		return ThreeYuanSimultaneousEquation
		(
			coordinate0.x * coordinate0.x,	coordinate0.x,	1,	coordinate0.y, 
			coordinate1.x * coordinate1.x,	coordinate1.x,	1,	coordinate1.y, 
			coordinate2.x * coordinate2.x,	coordinate2.x,	1,	coordinate2.y
		);
	}

	/// <summary>
	/// 三元連立方程式.
	/// </summary>
	public static Vector3 ThreeYuanSimultaneousEquation
	(
		float a1, float b1, float c1, float e1, 
		float a2, float b2, float c2, float e2, 
		float a3, float b3, float c3, float e3
	)
	{
		// Cramer's rule: each unknown is a determinant with its column replaced by e, divided by
		// the shared coefficient determinant. When that determinant is zero, for example two fit
		// points with the same x, the float division yields infinity or NaN rather than throwing.
		float x = ( e1 * b2 * c3 + e2 * b3 * c1 + e3 * b1 * c2 - e1 * b3 * c2 - e2 * b1 * c3 - e3 * b2 * c1 )
				/ ( a1 * b2 * c3 + a2 * b3 * c1 + a3 * b1 * c2 - a1 * b3 * c2 - a2 * b1 * c3 - a3 * b2 * c1 );
				
		float y = ( a1 * e2 * c3 + a2 * e3 * c1 + a3 * e1 * c2 - a1 * e3 * c2 - a2 * e1 * c3 - a3 * e2 * c1 )
				/ ( a1 * b2 * c3 + a2 * b3 * c1 + a3 * b1 * c2 - a1 * b3 * c2 - a2 * b1 * c3 - a3 * b2 * c1 );
		
		float z = ( a1 * b2 * e3 + a2 * b3 * e1 + a3 * b1 * e2 - a1 * b3 * e2 - a2 * b1 * e3 - a3 * b2 * e1 )
				/ ( a1 * b2 * c3 + a2 * b3 * c1 + a3 * b1 * c2 - a1 * b3 * c2 - a2 * b1 * c3 - a3 * b2 * c1 );

		return new Vector3( x, y, z );
	}
}
