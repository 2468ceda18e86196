/*
 * Defines JSON shapes for player data: the account, game settings, book entries, summons, teddy
 * and vehicle levels, platoons, and list wrappers around them. Each type has an empty constructor
 * for building from JSON. Most also have constructors that copy from game objects such as
 * GameConfig, UnitContainer, UserUnitBook and UnitPlatoon. The list types turn a List of game
 * objects into an array of the matching entry type, index by index and in the same order.
 */
using UnityEngine;
using PEJson;
using System;
using System.Collections.Generic;

namespace user_json
{
	/// <summary>
	/// アカウント情報.
	/// </summary>
	public class account : JsonBase
	{
		public string UUID;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="user_json.account"/> class.
		/// </summary>
		public account()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="user_json.account"/> class.
		/// </summary>
		/// <param name="account">Account.</param>
		public account( UserAccountData account )
		{
			UUID = account.GetUUID();
		}
		
	}

	/// <summary>
	/// ゲーム設定.
	/// </summary>
	public class config : JsonBase
	{
		public bool isAuto;
		public float timeScale;
		public float bgmVolume;
		public float seVolume;
		public float voiceVolume;

		public config()
		{
		}

		/// <summary>
		/// Copies all five settings. GameConfig.Save calls this after it refreshes the volumes from
		/// AudioManager, so the volumes here are the audio system's.
		/// </summary>
		public config(GameConfig gmConfig)
		{
			isAuto = gmConfig.IsAuto;
			timeScale = gmConfig.TimeScale;
			bgmVolume = gmConfig.BgmVolume;
			seVolume = gmConfig.SeVolume;
			voiceVolume = gmConfig.VoiceVolume;
		}
	}

	/// <summary>
	/// 図鑑ユニット情報.
	/// </summary>
	public class book : JsonBase
	{
        public int master_id;
        public int rarity;
        public int state;       // 所持の状態で [0:未所持 1:既読 2:新規]

		public book()
		{
		}

		public book( int masterId, int rarity, int state )
		{
			this.master_id = masterId;
			this.rarity = rarity;
			this.state = state;
		}
	}

	/// <summary>
	/// 召喚獣.
	/// </summary>
	public class summon : JsonBase
	{
		public int master_id;
		public UInt64 serial_id;
		public int rarity;
		public int level;
		public int limitbreak_count;
		
		public summon()
		{
		}
		
		/// <summary>
		/// The parameter order differs from the field order: serial id comes first, and level comes
		/// before rarity. summon_list passes its values in this order.
		/// </summary>
		public summon( UInt64 serial_id, int master_id, int level, int rarity, int limitbreak_count )
		{
			this.serial_id = serial_id;
			this.master_id = master_id;
			this.level = level;
			this.rarity = rarity;
			this.limitbreak_count = limitbreak_count;
		}
	}

	/// <summary>
	/// テディー情報.
	/// </summary>
	public class teddy : JsonBase
	{
		public int master_id;
		public int hpLevel;
		public int attackLevel;
		public int defenseLevel;
		public int criticalLevel;
		public int hpRecoveryLevel;
		
		public teddy()
		{
		}
		
		/// <summary>
		/// The levels stay 0 when the unit is not a HeroUnitRecord.
		/// </summary>
		public teddy( UnitContainer unit )
		{
			this.master_id = unit.ID;
			var record = unit.UnitBaseRecord as HeroUnitRecord;
			if( null != record ){
				this.hpLevel = record._HpLevel;
				this.attackLevel = record._AttackLevel;
				this.defenseLevel = record._DefenseLevel;
				this.criticalLevel = record._CriticalLevel;
				this.hpRecoveryLevel = record._HpRecoveryLevel;
			}
		}
	}
	
	/// <summary>
	/// 乗り物情報.
	/// </summary>
	public class vehicle : JsonBase
	{
		public int master_id;
		public int hpLevel;
		public int attackLevel;
		public int moveSpeedLevel;
		
		public vehicle()
		{
		}
		
		/// <summary>
		/// As with teddy, the levels stay 0 unless the base record is a HeroUnitRecord. Only the
		/// HP, attack and move speed levels are kept.
		/// </summary>
		public vehicle( UnitContainer unit )
		{
			this.master_id = unit.ID;
			var record = unit.UnitBaseRecord as HeroUnitRecord;
			if( null != record ){
				this.hpLevel = record._HpLevel;
				this.attackLevel = record._AttackLevel;
				this.moveSpeedLevel = record._MoveSpeedLevel;
			}
		}

		public vehicle( int masterId, int lv, int rarity,
		               int hp_lv, int attack_lv, int defense_lv, int critical_lv, int move_speed_lv, int recovery_lv)
		{
			this.master_id = masterId;
			this.hpLevel = hp_lv;
			this.attackLevel = attack_lv;
			this.moveSpeedLevel = move_speed_lv;
		}
	}
	
	/// <summary>
	/// 図鑑ユニットリスト.
	/// </summary>
	public class book_list : JsonBase
	{
		public book[] list;
		
		public book_list()
		{
		}
		
		public book_list( book[] list )
		{
			this.list = list;
		}
		
		public book_list( List<UserUnitBook> book )
		{
			// The array length equals the input count. Each entry takes its master id from
			// MasterUnitRecord, its rarity from UnitBaseRecord, and the book State stored as its
			// int value.
			this.list = new book[book.Count];
			for( int i = 0; i < this.list.Length; ++i )
			{
				var data = book[i];
				var master_id = data.UnitData.MasterUnitRecord.unit_master_id;
				var rarity = data.UnitData.UnitBaseRecord._Rarity;
				var state = (int)book[i].State;
				this.list[i] = new book( master_id, rarity, state );
			}
		}
	}

	/// <summary>
	/// 召喚獣リスト.
	/// </summary>
	public class summon_list : JsonBase
	{
		public summon[] list;
		
		public summon_list()
		{
		}
		
		public summon_list( summon[] list )
		{
			this.list = list;
		}
		
		public summon_list( List<UnitContainer> unit )
		{
			// One summon per unit, in list order. Level and rarity come from the base record, and
			// the limit break count comes from the container.
			this.list = new summon[unit.Count];
			for( int i = 0; i < this.list.Length; ++i ){
				this.list[i] = new summon( unit[i].SerialID, unit[i].ID, unit[i].UnitBaseRecord._Level, unit[i].UnitBaseRecord._Rarity, unit[i].LimitBreakCount );
			}
		}
	}

	/// <summary>
	/// 乗り物リスト.
	/// </summary>
	public class vehicle_list : JsonBase
	{
		public vehicle[] list;
		
		public vehicle_list()
		{
		}
		
		public vehicle_list( vehicle[] list )
		{
			this.list = list;
		}
		
		public vehicle_list( List<UnitContainer> unit )
		{
			// An entry stays null for a unit whose base record is not a HeroUnitRecord, and the
			// array keeps one slot per input unit. For example, three units where the second is
			// not a hero give vehicle, null, vehicle.
			this.list = new vehicle[unit.Count];
			for( int i = 0; i < unit.Count; ++i ){
				var record = unit[i].UnitBaseRecord as HeroUnitRecord;
				if(record != null){
					this.list[i] = new vehicle( unit[i].ID, record._Level, record._Rarity,
					         record._HpLevel, record._AttackLevel, record._DefenseLevel, record._CriticalLevel, record._MoveSpeedLevel, record._HpRecoveryLevel );
				}
			}
		}
	}	

	/// <summary>
	/// プラトーン情報.
	/// </summary>
	public class platoon : JsonBase
	{
		public int questType;
		public int vehicleMasterID;
		public UInt64[] summonSerialID;
		
		public platoon()
		{
		}
		
		/// <summary>
		/// questType is the enum's int value, and vehicleMasterID is the ID of the vehicle
		/// container. summonSerialID holds each summon beast's serial id in array order, with one
		/// slot per beast.
		/// </summary>
		public platoon( UnitPlatoon platoon )
		{
			questType = (int)platoon.QuestType;
			vehicleMasterID = platoon.VehicleUnitContainer.ID;
			summonSerialID = new UInt64[platoon.SummonBeastUnitContainerArray.Length];
			for( int i = 0; i < this.summonSerialID.Length; ++i ){
				this.summonSerialID[i] = platoon.SummonBeastUnitContainerArray[i].SerialID;
			}
		}
	}

	/// <summary>
	/// プラトーンリスト.
	/// </summary>
	public class platoon_list : JsonBase
	{
		public platoon[] list;
		
		public platoon_list()
		{
		}
		
		public platoon_list( platoon[] list )
		{
			this.list = list;
		}
		
		public platoon_list( List<UnitPlatoon> platoon )
		{
			// Builds one platoon entry per UnitPlatoon through the platoon constructor, in list
			// order.
			this.list = new platoon[platoon.Count];
			for( int i = 0; i < platoon.Count; ++i ){
				this.list[i] = new platoon( platoon[i] );
			}
		}
	}	
}
