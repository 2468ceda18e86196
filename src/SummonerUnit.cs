/*
 * Spawns other battle units from a prefab list read through its UnitInformation, tracks the units
 * it spawned, and takes them down with it when it dies. Start launches a timed auto-summon
 * coroutine for enemies or in PvP, plus a frame-counted HP regeneration coroutine. Update drives
 * only player input, turning a target in normal attack range into an attack and otherwise into a
 * wait. Move handles button-driven stepping. SummonsAction builds one unit with random jitter and
 * cover effects, while AutoSummonsAction walks the stage's spawn container array in order and
 * matches each entry to a prefab by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SummonerUnit : BattleUnit {
	/// <summary>
	/// Set while PlayMoveSeCoroutine runs, so Move starts at most one movement sound per window.
	/// </summary>
	private	bool		m_IsMovePlaySe				= false;
	/// <summary>
	/// Set to true once AutoSummonsAction has consumed every spawn container; nothing in this class
	/// sets it back to false.
	/// </summary>
	[SerializeField]
	private bool		m_IsSummonCompletionAll		= false;		//<! すべてのユニットが召喚完了しているか

	/// <summary>
	/// SummonsAction appends each unit it creates. The auto-summon cap counts this list, and
	/// SummonedBattleUnitDieCoroutine calls Die on every entry.
	/// </summary>
	[SerializeField]
	private List<BattleUnit> m_SummonedBattleUnitList = new List<BattleUnit>();

	/// <summary>
	/// Size of the random jitter box around the summon point. The y offset spans plus or minus half
	/// the height, and the x offset spans the full width to one side.
	/// </summary>
	private	static	readonly	Vector2	m_SummonerArea = new Vector2( 100.0F, 100.0F );

//############################################################################################################################################
// accessor

	//召喚されたユニットのリスト取得
	public List<BattleUnit> SummonedBattleUnitList{
		get{
			// Returns the live list rather than a copy, so caller changes affect the summon cap
			// and the death cascade.
			return m_SummonedBattleUnitList;
		}
	}

	//召喚されたユニットのリスト取得
	public List<UnitInformation> SummonedBattleUnitInformationList{
		get{
			// Builds a new list on each call, with one UnitInformation per summoned unit in the
			// same order. An entry is null for a unit lacking the component.
			List<UnitInformation> unitInformationList = new List<UnitInformation>();
			
			for( int i = 0 ; i < m_SummonedBattleUnitList.Count ; ++i ){
				unitInformationList.Add( m_SummonedBattleUnitList[i].GetComponent<UnitInformation>() );
			}

			return unitInformationList;
		}
	}

	//召喚できるユニットプレハブのリスト
	private	List<GameObject>	SummonerBattleUnitList{
		// Reads through to the list held by this unit's UnitInformation; this class keeps no
		// prefab list of its own.
		get{ return UnitInformation.SummonerBattleUnitList; }
	}

	public	void	AddBattleUnitPrefab( string unitName ){
		if( null == SummonerBattleUnitList ){
			DebugLogError( name + "のSummonerBattleUnitListがnull" );
			return ;
		}

		// The appended prefab takes the next index, which is the number SummonsAction and
		// GetBattleUnitPrefab use for it.
		GameObject	prefab = (GameObject)ResourceLoader.Load( "Prefabs/Unit/" + unitName );
		SummonerBattleUnitList.Add( prefab );
	}

	public	GameObject	GetBattleUnitPrefab( int unitNo ){
		// Out-of-range indices return null instead of throwing. This includes every index when the
		// list is null, because the count is then 0.
		if( 0 > unitNo || GetBattleUnitPrefabNum() <= unitNo ){
			return null;
		}

		return SummonerBattleUnitList[ unitNo ];
	}

	public	int			GetBattleUnitPrefabNum(){
		if( null == SummonerBattleUnitList ){
			return 0;
		}
		return SummonerBattleUnitList.Count;
	}

	//召喚できるユニットプレハブのUnitInformationリスト取得
	public	List<UnitInformation>	SummonerBattleUnitInformationList{
		get{
			List<UnitInformation> unitInformationList = new List<UnitInformation>();
			
			// Uses GetBattleUnitPrefabNum as the bound, so a null prefab list gives an empty
			// result.
			for( int i = 0 ; i < GetBattleUnitPrefabNum() ; ++i ){
				unitInformationList.Add( SummonerBattleUnitList[i].GetComponent<UnitInformation>() );
			}

			return unitInformationList;
		}
	}

	public	bool		IsSummonCompletionAll{
		get{ return m_IsSummonCompletionAll; }
	}

//############################################################################################################################################
// start/update

	protected override void Awake(){
		base.Awake();
	}

	protected override void Start () {
		base.Start();

		//オートで召喚するバトル設定になっている場合
		if( BattleStageScene.BattleStageSceneInstance.IsPvPMode ){
			StartCoroutine( AutoSummonsAction() );
		} else{
			//自分以外は慣れているのでオートで召喚をする
			if( Friend_or_Foe.Enemy == Friend_or_Foe ) {
				StartCoroutine( AutoSummonsAction() );
			}
		}

		//HPオートリカバリー開始
		StartCoroutine( AutoRecovery( 1.0F ) );
	}
	
	/// <summary>
	/// Does not call base.Update, so each frame runs only the player-control checks.
	/// </summary>
	protected override void Update () {
		//意図的な手動動き
		PlayerControlUpdate();
	}

	/// <summary>
	/// Checks its gates in order: soft pause forces Wait, then the unit needs input permission, no
	/// pending attack animation, and no Move call to consume. Only after those does it choose
	/// between waiting and attacking by whether a target is in normal attack range.
	/// </summary>
	private void PlayerControlUpdate(){
		//中断中はプレイヤーの操作を受け付けない
		if( BattleStageScene.BattleStageSceneInstance.IsPause
		&&  BattleStageScene.BattleStageSceneInstance.GetSoftPauseMode() ){
			if( !IsPlayingSpineAnimation() || UnitAnimationType.Wait != UnitAnimationType ){
				SetUnitActionType( UnitActionType.Wait );
				AnimationPlay( UnitAnimationType.Wait, true );
			}
			return ;
		}

		//プレイヤーの直接操作を受け付けていない場合
		if( !IsPlayerInputMove() ){
			return ;
		}

		//直前のアクションが攻撃アクションで
		//アニメーション再生終了待ちの場合は動けない
		if( IsWaitAction() ){
			return ;
		}

		//前フレームで既にボタンを押していたらリターンする
		//MoveをButtonで実装している場合
		if( true == m_IsMoveControl ){
			m_IsMoveControl = false;
			return ;
		}

		// There is no target and the unit is not attacking, so it drops to Wait. The looped wait
		// animation restarts only if it is not already the one playing.
		if( !IsNormalAttackAreaTargetUnit()
		&&  UnitActionType.Attack != UnitActionType ){
			//攻撃するためのユニットがいないとき
			SetUnitActionType( UnitActionType.Wait );
			if( !IsPlayingSpineAnimation() || UnitAnimationType.Wait != UnitAnimationType ){
				AnimationPlay( UnitAnimationType.Wait, true );
			}
			return ;
		}
		else if( !IsNormalAttackAreaTargetUnit()
		&&  UnitActionType.Attack == UnitActionType ){
			//攻撃モーションが終了+ 攻撃対象がなくなったら、攻撃待機に戻る。
			if( !IsPlayingSpineAnimation() ){
				SetUnitActionType( UnitActionType.Wait );
				
				if( !IsPlayingSpineAnimation() || UnitAnimationType.Wait != UnitAnimationType ){
					AnimationPlay( UnitAnimationType.Wait, true );
				}
				return ;
			}
		}

		//攻撃が許可されていない場合
		if( !BattleStageScene.BattleStageSceneInstance.PermitAttack ){
			if( !IsPlayingSpineAnimation() || UnitAnimationType.Wait != UnitAnimationType ){
				SetUnitActionType( UnitActionType.Wait );
				AnimationPlay( UnitAnimationType.Wait, true );
			}
			return ;
		}
		
		// With a target in range, an ongoing attack continues through Attack. A moving unit
		// switches to attack only while its animation still plays and otherwise returns this
		// frame. Any other action goes through SetActionWithWait.
		if( IsNormalAttackAreaTargetUnit() ){
			if( UnitActionType.Attack == UnitActionType ){
				Attack();
			}
			else if( UnitActionType.Attack != UnitActionType ){
				if( UnitActionType.Move == UnitActionType ){
					if( !IsPlayingSpineAnimation() ){
						return ;
					}
				
					SetUnitActionType( UnitActionType.Attack );
					Attack();
				}
				else{
					SetActionWithWait( UnitActionType.Attack );
				}
			}
		}
	}

	//プレイヤー召喚ユニットの法線を常に正面を見るように再計算する
	private void PlayerSummonerNotMoveFrontDirection(){
		// Resets the scale to Vector3.one unless the unit is moving. A non-player unit already at
		// REVERSAL_SCALE is left flipped.
		if( UnitActionType == UnitActionType.Move ){
			return ;
		}

		if( m_Friend_or_Foe != Friend_or_Foe.Player
		&&  transform.localScale == BattleUnit.REVERSAL_SCALE ){
			return ;
		}

		transform.localScale = Vector3.one;
	}

	private	IEnumerator AutoRecovery( float recoveryIntervalTime ){
		// The interval is counted in frames and each frame adds GameSystem.Instance.TimeScale. At
		// targetFrameRate 60 with a 1.0 interval, the counter must reach 60: one heal every 60
		// frames at x1, or every 30 frames at x2.
		float	intervalTime 	= ( recoveryIntervalTime * Application.targetFrameRate );
		float	timeCounter		= 0.0F;
	
		while( true ){
			//死亡状態になったらこのコルーチンは終了
			if( UnitActionType.Die == UnitActionType ){
				yield break;
			}

			yield return null;
			
			// Frames outside Play status, or while paused, neither advance nor reset the counter,
			// so progress resumes where it stopped.
			if( !BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Play ) ){
				continue;
			}
			//中断中はHPは回復させない
			if( BattleStageScene.BattleStageSceneInstance.IsPause ){
				continue;
			}

			if( UnitStatus.HP >= UnitStatus.MaxHP ){
				//HPがMAXならば、何もしない
				timeCounter = 0.0F;
			}
			else{
				timeCounter += GameSystem.Instance.TimeScale;
				if( timeCounter < intervalTime ){
					continue;
				}

				UnitStatus.HP += UnitStatus.HPRecoveryPerSec;
				HPGaugeUpdate();
				// The reset after each heal keeps heals evenly spaced rather than catching up on
				// skipped frames.
				timeCounter = 0.0F;
			}
		}
	}

	/// <summary>
	/// Empty override, so a call to AutoMove leaves this unit in place; Move is the only movement
	/// code in this class.
	/// </summary>
	protected override void AutoMove(){
	}

//############################################################################################################################################
// action

	//プレイヤーによる移動が可能か
	public	bool IsPlayerInputMove(){
		// Returns true only when every gate passes. The scene must permit player movement and be
		// unpaused and not PvP; the unit must not be frozen, knocked back, using a skill, dying or
		// on the enemy side; and the scene status must be MissionEffect, Play or GetDropItemTime.
		if( !BattleStageScene.BattleStageSceneInstance.PermitPlayerMove ){
			//クリアチェック管理側がユニットの操作Lockをしたのでプレイヤーの操作は出来ない
			return false;
		}

		//中断していたら処理をしない
		if( BattleStageScene.BattleStageSceneInstance.IsPause ){
			return false;
		}
		
		//PvPならプレイヤーの操作は出来ない
		if( BattleStageScene.BattleStageSceneInstance.IsPvPMode ){
			return false;
		}

		//ノックバック移動中、発動したスキルアニメーション中、召喚のために待機中、操られ中
		//死亡時に操作をさせない
		if( IsFreeze_or_KnockBack() ){
			return false;
		}

		//スキル発動中、死亡中かどうか
		if( IsUnitActionSkill_or_Die() ){
			return false;
		}

		if( m_Friend_or_Foe == Friend_or_Foe.Enemy ){
			return false;
		}

		//ステージクリアステータス
		switch( BattleStageScene.BattleStageSceneInstance.BattleStageSceneStatus ){
		case BattleStageSceneStatus.MissionEffect:
		case BattleStageSceneStatus.Play:
		case BattleStageSceneStatus.GetDropItemTime:
			break;
		default:
			return false;
		}

		return true;
	}

	/// <summary>
	/// Each call moves one frame's step of MoveSpeed, scaled by both GameSystem TimeScale and
	/// Unity's Time.timeScale. It then clamps x to the limit transform's local x.
	/// </summary>
	public void Move( bool isRight, Transform leftLimit, Transform rightLimit ){
		if( !IsPlayerInputMove() ){
			return ;
		}

		SetUnitActionType( UnitActionType.Move );
		m_PreviousActionType	= UnitActionType.Move;

		// Tells PlayerControlUpdate to skip its attack checks once.
		m_IsMoveControl			= true;

		if( isRight ){
			//進行方向
			if( m_UnitAnimationType != UnitAnimationType.Move ){
				AnimationPlay( UnitAnimationType.Move, true );
			}
			//移動音再生
			if( !m_IsMovePlaySe ){
				StartCoroutine( PlayMoveSeCoroutine( 0.5F, UnitInformation.AdvanceMoveSeName ) );
			}

			//進行方向に敵ユニットが存在する場合は、その位置以上進行できない
			for( int i = 0 ; i < m_EnemyBattleUnitList.Count ; ++i ){
				if( ( BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Clear )
					|| BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.GetDropItemTime ) )	
				&&  UnitType.SummonerUnit == m_EnemyBattleUnitList[i].UnitStatus.UnitType
				){
					continue;
				}
			
				if( UnitActionType.Die == m_EnemyBattleUnitList[i].UnitActionType ){
					continue;
				}
				if( FrontPointPosition.x < m_EnemyBattleUnitList[i].FrontPointPosition.x ){
					continue;	
				}
				return ;
			}
			
			//前方向の移動処理
			gameObject.transform.localPosition += ( MoveSpeed * GameSystem.Instance.TimeScale * Time.timeScale );
			
			if( gameObject.transform.localPosition.x >= rightLimit.localPosition.x ){
				gameObject.transform.localPosition = 
					new Vector3(
						rightLimit.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z );
			}
		}
		else{
			//後方向
			if( m_UnitAnimationType != UnitAnimationType.Moveback ){
				AnimationPlay( UnitAnimationType.Moveback, true );
			}
			
			// Moving backward has no enemy check; only the left limit clamps it.
			gameObject.transform.localPosition -= ( MoveSpeed * GameSystem.Instance.TimeScale * Time.timeScale );
			
			//移動音再生
			if( !m_IsMovePlaySe ){
				StartCoroutine( PlayMoveSeCoroutine( 0.5F, UnitInformation.BackwardMoveSeName ) );
			}

			if( gameObject.transform.localPosition.x  <= leftLimit.localPosition.x ){
				gameObject.transform.localPosition = 
				new Vector3(
					leftLimit.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z );
			}
		}
	}

	/// <summary>
	/// Creates unit summonsNumber at spawnPosition, or at this unit's bottom point plus a random
	/// offset when spawnPosition is Vector3.zero. Returns null while this unit is using a skill or
	/// dying, or when the index is past the prefab list.
	/// </summary>
	public	BattleUnit	SummonsAction( int summonsNumber, Vector3 spawnPosition ){
		//スキル発動中、死亡中かどうか
		if( IsUnitActionSkill_or_Die() ){
			return null;
		}
		
		DebugLog( gameObject.name + "の召喚処理を開始します。" );

		// For a list of 3 prefabs, index 3 is rejected (3 - 1 < 3) and index 2 is accepted.
		if( ( GetBattleUnitPrefabNum() - 1 ) < summonsNumber ){
			DebugLogError( gameObject.name
							+ "はSummonerBattleUnitListの要素より大きな値が指定されました。"
							+ "処理を中断します。"
							+ "SummonerBattleUnitList.Count : " + GetBattleUnitPrefabNum() 
							+ "  summonsNumber : " + summonsNumber );

			return null;
		}

		DebugLog( gameObject.name + "SummonsAction(" + summonsNumber.ToString() + ")" );

		//乱数で少し召喚位置をずらす
		Vector3	randomPos = Vector3.zero;
		float	area	= 0.0F;

		// With the 100 by 100 area, y falls in [-50, 50]. For player units x falls in [0, 100],
		// and for other units in [-100, 0].
		if( m_SummonerArea.y != 0.0F ){
			area = m_SummonerArea.y * 0.5F;
			randomPos.y = UnityEngine.Random.Range( (-area), (area) );
		}
		
		if( m_SummonerArea.x != 0.0F ){
			if( m_Friend_or_Foe == Friend_or_Foe.Player ){
				randomPos.x = UnityEngine.Random.Range( 0.0F, m_SummonerArea.x );
			} else{
				randomPos.x = UnityEngine.Random.Range( (-m_SummonerArea.x), 0.0F );
			}
		}

		GameObject	createPrefab = GetBattleUnitPrefab( summonsNumber );
		DebugLog( "CreatePrefab : " + createPrefab.name );

		Vector3		instPos = spawnPosition;
		// Vector3.zero doubles as "no position given", so a spawn at exactly the origin cannot be
		// requested.
		if( Vector3.zero == instPos ){
			instPos = BottomPointPosition + randomPos;
		}
		GameObject	unitObj = Instantiate( createPrefab ) as GameObject;
		BattleUnit	inst_BattleUnit = unitObj.GetComponent<BattleUnit>();

		//召喚ユニットをUI上で管理するGroupの子に設定
		Transform	canvas = SceneBase.GetInstance<BattleStageScene>().UnitCanvas.transform;
		// Parenting under the unit canvas before setting localPosition makes instPos a
		// canvas-local coordinate.
		unitObj.transform.parent = canvas;

		if( inst_BattleUnit.IsUnitSizeLarge )
		{
			// Large units ignore the random y and sit half the area height below the bottom point.
			// With area 50, y is BottomPointPosition.y - 50.
			unitObj.transform.localPosition = new Vector3( instPos.x, -area+BottomPointPosition.y, 0.0F );
		}
		else{
			unitObj.transform.localPosition = instPos;
		}

		// The scale is reset after reparenting, because changing the parent keeps world scale and
		// would otherwise change local scale.
		unitObj.transform.localScale = Vector3.one;

		//生成カバーエフェクト
		GameObject	bottomEffectObj = Instantiate( ResourceLoader.Load( "Prefabs/Effects/Effect_summon_bottom" ) ) as GameObject;
		
		bottomEffectObj.transform.parent = canvas;
		bottomEffectObj.transform.localPosition = instPos;
		bottomEffectObj.transform.localScale = Vector3.one;
		// The bottom cover effect sorts on the Background layer, under the units.
		GameUtility.SetSortingLayer( bottomEffectObj, SortingLayerType.Background );
		
		//生成カバーエフェクト
		GameObject	topEffectObj = Instantiate( ResourceLoader.Load( "Prefabs/Effects/Effect_summon_top" ) ) as GameObject;
		
		topEffectObj.transform.parent = canvas;
		topEffectObj.transform.localPosition = instPos;
		topEffectObj.transform.localScale = Vector3.one;
		// The order in layer grows as y decreases. With Screen.height 1080 and y -200, the order
		// is 1080 + 1 + 200 = 1281, so lower effects draw in front.
		GameUtility.SetSortingLayer( topEffectObj, SortingLayerType.Game, ( Screen.height + 1 + (int)-topEffectObj.transform.localPosition.y ) );
		
		if( inst_BattleUnit == null ){
			DebugLogError( "召喚したユニットのBattleUnitスクリプトの取得に失敗しました。" );
			return null;
		}

		// The side is copied first so the Player check below sees the inherited side.
		inst_BattleUnit.Friend_or_Foe = this.m_Friend_or_Foe;
		
		//味方の場合はプレイヤー設定(gameControllerからステータスを設定)
		if( Friend_or_Foe.Player == inst_BattleUnit.Friend_or_Foe ){
			// Player units take their status from PlayerSpawnUnitContainerArray at the prefab's
			// index, so the two arrays must line up.
			inst_BattleUnit.SetUnitStatus( BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray[summonsNumber].UnitStatus );
		}

		// SummonNumber is one-based: prefab index 0 becomes 1.
		inst_BattleUnit.SummonNumber = summonsNumber + 1;

		//召喚したユニット達を召喚したユニットでも管理する
		m_SummonedBattleUnitList.Add( inst_BattleUnit );

		//召喚したユニット自身の召喚者を記憶させます
		inst_BattleUnit.SummonerUnit = this;

		//名前設定
		inst_BattleUnit.name = inst_BattleUnit.gameObject.GetComponent<UnitInformation>().UnitName;

		DebugLog( gameObject.name + "の召喚処理が完了しました。" );

		BattleStageScene.BattleStageSceneInstance.IncrementTotalSummonedCount( inst_BattleUnit.Friend_or_Foe );

		return inst_BattleUnit;
	}
	
	//自動召喚
	private	IEnumerator AutoSummonsAction(){
		// Walks this side's spawn container array, one entry per summon. unitIndex advances only
		// after an interval elapses, so frames spent waiting hold the loop on the same entry.
		BattleStageScene			battleStageScene = BattleStageScene.BattleStageSceneInstance;
		UnitContainer[]	unitContainerArray = null;
		if( Friend_or_Foe.Player == this.Friend_or_Foe ){
			unitContainerArray = battleStageScene.PlayerSpawnUnitContainerArray;
		}else{
			unitContainerArray = battleStageScene.EnemySpawnUnitContainerArray;
		}

		float	summonsIntervalTime = 0.0F;
		if( battleStageScene.IsPvPMode ){
			//5秒間隔の自動召喚
			summonsIntervalTime = ( 5 * Application.targetFrameRate );
		} else{
			// PvP uses a fixed 5-second interval. Otherwise the first entry's SpawnInterval sets
			// the delay before the first summon: for example, 3 seconds at 60 fps is 180 counted
			// units, reached sooner at higher TimeScale.
			summonsIntervalTime = ( unitContainerArray[0].SpawnInterval * Application.targetFrameRate );
		}

		float	summonsTimeCounter = 0.0F;

		//画面上に同時に召喚できる最大数
		int		maxSummons			= 10;
		
		for( int unitIndex = 0 ; unitIndex < unitContainerArray.Length ; ){
			
			if( true != IsAI_Enabled() ){
				yield return null;
				continue;
			}

			//画面上の召喚最大数に達している場合
			if( m_SummonedBattleUnitList.Count >= ( maxSummons + 1 ) ){
				yield return null;
				continue;
			}

			// The first entry ignores PermitAutoSummon; later entries wait for it.
			if( 0 < unitIndex ){
				//チュートリアル用の
				//召喚制御が許可されていない場合は、召喚は止める
				if( !battleStageScene.PermitAutoSummon ){
					yield return null;
					continue;
				}
			}

			// The waiting branches above return before this line, so the interval counts only
			// frames where summoning is allowed.
			summonsTimeCounter += GameSystem.Instance.TimeScale;
			if( summonsTimeCounter < summonsIntervalTime ){
				yield return null;
				continue;
			}

			int	summonNumber = 0;
			// Finds the first prefab whose name equals the entry's _UnitPrefabName. If none
			// matches, no unit spawns, but the entry is still consumed below.
			for( ; summonNumber < GetBattleUnitPrefabNum() ; ++summonNumber ){
				GameObject	prefab = GetBattleUnitPrefab( summonNumber );
				if( null == prefab ){
					continue;
				}
				if( prefab.name != unitContainerArray[unitIndex].UnitBaseRecord._UnitPrefabName ){
					continue;
				}

				//召喚開始

				BattleUnit battleUnit = null;
				
				//プレイヤーの場合
				if( Friend_or_Foe.Player == this.Friend_or_Foe ){
					// Player-side summons go through PvP_PlayerSummonListUI by prefab index
					// instead of calling SummonsAction here.
					battleUnit = PvP_PlayerSummonListUI.Instance.SummonsAction( summonNumber );
				} else{
					Vector2	spawnPosition = unitContainerArray[unitIndex].SpawnPosition;
					// A non-zero container SpawnPosition is an offset from this summoner's local
					// position. A zero position is passed through as is, so SummonsAction uses its
					// random placement.
					if( Vector2.zero != spawnPosition ){
						spawnPosition = transform.localPosition + new Vector3( spawnPosition.x, spawnPosition.y, 0.0F );
					}

					battleUnit = SummonsAction( summonNumber, spawnPosition );
					if( battleStageScene.IsPvPMode ){
						//PvPの場合は敵ユニットにアクティブなスキルをつける
						EnemyActiveSkillBehaviour	enemyActiveSkillBehaviour = battleUnit.gameObject.AddComponent<EnemyActiveSkillBehaviour>();
						enemyActiveSkillBehaviour.BattleUnit = battleUnit;	//自分の親設定
					}
				}

				// Container status overwrites whatever the summon set, so for auto-summoned units
				// the container is the final source of stats.
				battleUnit.SetUnitStatus( unitContainerArray[unitIndex].UnitStatus );

				//BOSSユニットかどうか
				if( battleUnit.UnitStatus.IsBoss ){
					battleStageScene.SetBossUnit( battleUnit );
				}
				if( battleStageScene.IsBossKnockDownMode
				&&  battleUnit.UnitStatus.IsBoss ){
					//BOSS警告を再生
					AudioPlayer.PlaySe2D( "SFX_appear_boss", "Se2D", null );
					
					//ボス警告アニメーション生成
					GameObject	appearBossEffect = Instantiate( ResourceLoader.Load( "Prefabs/Effects/Effect_boss_alert" ) ) as GameObject;
					appearBossEffect.transform.SetParent( battleStageScene.UI_Canvas.transform );
					appearBossEffect.transform.localScale = Vector3.one;
					appearBossEffect.transform.localPosition = Vector3.zero;

					//ボスのBGM再生
					AudioPlayer.PlayBGM( battleStageScene.BattleStageInfoContainer.BossBGMName, "BGM", true, null );
				}

				if( battleStageScene.IsDropItemEnable 
				&&  battleUnit.Friend_or_Foe == Friend_or_Foe.Enemy ){
				
					if( battleUnit.UnitStatus.IsBoss ){
						var	bossItemDropInfoList = battleStageScene.StageDropItemList;
						if( null != bossItemDropInfoList
						&&	0 < bossItemDropInfoList.Count ){
							// Boss drops from StageDropItemList are generated only for
							// MissionDefeatBoss. Other mission types log an error and drop
							// nothing.
							switch( battleStageScene.BattleStageSceneMissionType ){
							case BattleStageSceneMissionType.MissionDefeatBoss:
								//指定BOSSを倒す系の場合だけ
								BattleStageScene.GenerateDropItem( battleUnit.gameObject, bossItemDropInfoList );
								break;

							default:
								DebugLogError( name + " : BattleStageSceneMissionType" + battleStageScene.BattleStageSceneMissionType.ToString() 
									+ "にクリア時のアイテム設定は仕様外です。　設定しないで下さい。" );
								break;
							}
						}
					}

					do{
						//出現したときにドロップするアイテムの指定があるかを先に解決しなくてはならない
						var	spawnDropItemListList = battleStageScene.SpawnDropItemListList;
						if( null == spawnDropItemListList ){	break;	}

						// Drop lists are indexed one past the container, so container 0 reads list
						// entry 1.
						var	spawnDropItemList = spawnDropItemListList[unitIndex + 1];
						if( null == spawnDropItemList )	{break;}
						if( 0 >= spawnDropItemList.Count )	{break;}

						BattleStageScene.GenerateDropItem( battleUnit.gameObject, spawnDropItemList );
					}while(false);
					//while(false)で使われているbreakと、上の処理のbreak;は役目が違うので混在はしません。

				}
				
				// Ends the prefab search at the first match, so one container yields at most one
				// unit.
				break;
			}

			++unitIndex;
			// Restarts the interval whether or not a prefab matched.
			summonsTimeCounter = 0;

			//ミニマップのゲージ増分
			battleStageScene.MiniMapGaugeValueIncrement();

			//PvPでは召喚間隔を更新しない
			if( battleStageScene.IsPvPMode ){
				continue;
			}
			//次に召喚するユニットの召喚間隔を設定する
			if( unitIndex < unitContainerArray.Length ){
				// Outside PvP, the next entry's SpawnInterval sets the wait before it; after the
				// last entry, the loop exits.
				summonsIntervalTime = ( unitContainerArray[unitIndex].SpawnInterval * Application.targetFrameRate );
			}
		}

		m_IsSummonCompletionAll = true;
		DebugLog( name + " : 設定された召喚処理が全て完了しました。" );
	}

	protected override IEnumerator DieAction(){
		//ステージ中断時の再開位置設定
		if( null != BattleStageScene.BattleStageSceneInstance ){
			BattleStageScene.BattleStageSceneInstance.ContinuePosition = transform.localPosition;
		}

		//召喚したキャラ達が順番に死ぬ処理
		IEnumerator	deadCoroutine = SummonedBattleUnitDieCoroutine( 1.0F );	//１秒間隔で順番に死ぬ

		//死亡サウンド
		if( UnitStatus.DefenseType == DefenseType.Air ){
			AudioPlayer.PlaySe2D( "SFX_die_air", "Se2D", null );
		}else {
			AudioPlayer.PlaySe2D( "SFX_die_ground", "Se2D", null );
		}

		if( null != SkeletonAnimation ){
			AnimationPlay( UnitAnimationType.Die, false );
			
			while( IsPlayingSpineAnimation() ){
				// The inner loop drains the whole delay coroutine before the animation is checked
				// again. Summoned units are therefore killed even when the death animation is
				// shorter than the delay.
				while( deadCoroutine.MoveNext() ){
					yield return null;
				}

				// 影座標
				if( null != UnitInformation.ShadowTransform ){
					UnitInformation.ShadowTransform.localPosition = GetBonePosition( "ctrl_shadow" );
				}
				
				yield return null;
			}
		}
		else{
			while( deadCoroutine.MoveNext() ){
				yield return null;
			}
		}

		//死んだ後、アルファをマイナスして消失していく処理
		if( null != SkeletonAnimation ){
			//1秒かけて消えていく
			float	subValue	= ( 1.0F / Application.targetFrameRate );
			float	alpha		= 1.0F;
			// Subtracts 1/targetFrameRate per frame over targetFrameRate frames: at 60 fps, alpha
			// goes from 1 to 0 in 60 frames. The final SetAlpha(0) ensures a zero end value.
			for( int i = 0 ; i < Application.targetFrameRate ; ++i ){
				alpha -= subValue;
				SetAlpha( alpha );
				yield return null;
			}
		
			SetAlpha( 0.0F );	//ユニット消去
		}

		gameObject.SetActive( false );
		
		//エフェクトが終了するまで待機
		while( 0 < m_CreateEffectList.Count ){
			yield return null;
		}
		
		Destroy();
	}

	//召喚したキャラ達が指定の時間間隔で順番に死ぬようにするコルーチン
	public	IEnumerator	SummonedBattleUnitDieCoroutine( float intervalTime ){
		// Converts seconds to frames: 1.0 at 60 fps waits 60 frames. After that, Die is called on
		// each listed unit in list order, all in the same step.
		intervalTime = ( Application.targetFrameRate * intervalTime );

		for( int i = 0 ; i < intervalTime ; ++i ){
			yield return null;
		}

		//召喚したユニット達を順番に殺す
		for( int i = 0 ; i < m_SummonedBattleUnitList.Count ; ++i ){
			m_SummonedBattleUnitList[i].Die();
		}
	}

	//子クラスの独自削除アクション
	protected override void ThisDestroyPrivateAction(){
	}

	protected override void OnDestroy(){
		base.OnDestroy();
	}

	private	IEnumerator	PlayMoveSeCoroutine( float time, string playMoveSeName ){
		m_IsMovePlaySe = true;
		//移動サウンド
		AudioPlayer.PlaySe2D( playMoveSeName, "Se2D", null );

		float	timeCount		= 0.0F;
		// Each frame adds TimeScale toward time × targetFrameRate. At 0.5 and 60 fps the target is
		// 30, reached in 30 frames at x1 and in 15 at x2.
		float	intervalTime	= ( time * Application.targetFrameRate );

		while( timeCount < intervalTime ){
			timeCount += GameSystem.Instance.TimeScale;
			yield return null;
		}

		m_IsMovePlaySe = false;
	}

	//被ダメージ時のエフェクト
	protected override void DamageEffect(){
		base.DamageEffect();

		// The base effect always runs first. PlayerDamageEffect is then skipped when m_IsDamage is
		// set or no PlayerSkillController exists, and plays only for the player side.
		if( m_IsDamage ){
			return ;
		}
		if( null == PlayerSkillController.Instance ){
			return ;
		}

		//プレイヤー自身のother時はスキルコントロールスクリプトから
		//被ダメージエフェクトを再生する
		if( Friend_or_Foe.Player == this.Friend_or_Foe ){
			PlayerSkillController.Instance.PlayerDamageEffect();
		}
	}
}
