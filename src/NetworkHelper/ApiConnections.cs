/*
 * Wraps each server call in a connection object: the constructor stores the call's arguments and
 * hands the completion callback and the parent Transform to the inherited Initialize. A few
 * classes also pass an error callback. CreateApiParams later turns the stored fields into the
 * matching request object. No request is built in a constructor, so every argument must be kept in
 * a field until CreateApiParams runs. Constructor parameter order differs between classes (parent
 * first, callback first, or a value between them), so check each signature before adding or
 * calling one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NetworkHelper {
	public class QuestResultConnection : ApiConnection
	{
		private string battle_id;
		private int result_state;
		/// <summary>
		/// Arrays are held by reference, so changes the caller makes to this array after
		/// construction but before CreateApiParams runs end up in the request.
		/// </summary>
		private ulong[] unique_id_list;
		private int atk_damage;
		private int d_enemys;
		private int d_boss;
		private int g_treasure;
		private int v_skill;
		private int s_unit;

		/// <summary>
		/// All nine values are stored before Initialize is called. CreateApiParams passes them to
		/// QuestResult in this same order, so reordering parameters here must be matched there.
		/// </summary>
		public QuestResultConnection(Transform parent, OnCompleteDelegate callback, string battle_id, int result_state, ulong[] unique_id_list, int atk_damage, int d_enemys, int d_boss, int g_treasure, int v_skill, int s_unit)
		{
			this.battle_id = battle_id;
			this.result_state = result_state;
			this.unique_id_list = unique_id_list;
			this.atk_damage = atk_damage;
			this.d_enemys = d_enemys;
			this.d_boss = d_boss;
			this.g_treasure = g_treasure;
			this.v_skill = v_skill;
			this.s_unit = s_unit;
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new QuestResult (battle_id, result_state, unique_id_list, atk_damage, d_enemys, d_boss, g_treasure, v_skill, s_unit);
		}
	}

	public class PvPEnterConnection : ApiConnection
	{
		/// <summary>
		/// Held by reference and passed straight to PvPEnter, which puts the array in the request
		/// body under fid_list.
		/// </summary>
		private string[] fid_list;

		public PvPEnterConnection(Transform parent, OnCompleteDelegate callback, string[] fid_list)
		{
			this.fid_list = fid_list;
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PvPEnter (fid_list);
		}
	}

	public class PvPStartConnection : ApiConnection
	{
		/// <summary>
		/// PvPStart takes no arguments, so this connection stores nothing and only hands the
		/// callback and parent to Initialize.
		/// </summary>
		public PvPStartConnection(Transform parent, OnCompleteDelegate callback)
		{
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PvPStart ();
		}
	}

	public class PvPResultConnection : ApiConnection
	{
		/// <summary>
		/// No range check is made here; any int given reaches the is_win body value unchanged.
		/// </summary>
		private int is_win;

		public PvPResultConnection(Transform parent, OnCompleteDelegate callback, int is_win)
		{
			this.is_win = is_win;
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PvPResult (is_win);
		}
	}

	public class SummonLevelUpConnection : ApiConnection
	{
		private ulong baseId;
		private ulong[] materialIds;

		/// <summary>
		/// Unlike most connections in this file, this one also takes an OnErrorDelegate and uses
		/// the four-argument Initialize overload that accepts it.
		/// </summary>
		public SummonLevelUpConnection(Transform parent, OnCompleteDelegate callback, OnErrorDelegate onerror, ulong baseid, ulong[] materialIds)
		{
			this.baseId = baseid;
			this.materialIds = materialIds;
			base.Initialize (callback, onerror, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new SummonLevelUp (baseId, materialIds);
		}
	}
    
	public class SummonRankUpConnection : ApiConnection
	{
		private ulong baseId;
		/// <summary>
		/// A single material id, unlike the array taken by SummonLevelUpConnection.
		/// </summary>
		private ulong materialId;
		
		/// <summary>
		/// Same shape as SummonLimitbreakConnection below; only the request type built in
		/// CreateApiParams differs.
		/// </summary>
		public SummonRankUpConnection(Transform parent, OnCompleteDelegate callback, ulong baseid, ulong materialId)
		{
			this.baseId = baseid;
			this.materialId = materialId;
			base.Initialize (callback, parent, true);
		}
		
		public override ApiRequest CreateApiParams()
		{
			return new SummonRankUp (baseId, materialId);
		}
	}
	public class SummonLimitbreakConnection : ApiConnection
	{
		private ulong baseId;
		private ulong materialId;
		
		public SummonLimitbreakConnection(Transform parent, OnCompleteDelegate callback, ulong baseid, ulong materialId)
		{
			this.baseId = baseid;
			this.materialId = materialId;
			base.Initialize (callback, parent, true);
		}
		
		public override ApiRequest CreateApiParams()
		{
			return new SummonLimitbreak (baseId, materialId);
		}
	}

	public class AchievementGetConnection : ApiConnection
	{
		/// <summary>
		/// The callback comes before the parent here, the reverse of most constructors in this
		/// file.
		/// </summary>
		public AchievementGetConnection(OnCompleteDelegate OnComplete, Transform parent)
		{
			Initialize (OnComplete, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new AchievementGet ();
		}
	}

	public class PresentListGetConnection : ApiConnection{
		public PresentListGetConnection(OnCompleteDelegate OnComplete, Transform parent){
			Initialize (OnComplete, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PresentListGet ();
		}
	}

	public class FriendListGetConnection : ApiConnection
	{
		private string[] fid_list;

		/// <summary>
		/// Callback-first like AchievementGetConnection and PresentListGetConnection; the fid_list
		/// array is kept by reference and forwarded to FriendListGet.
		/// </summary>
		public FriendListGetConnection(OnCompleteDelegate OnComplete, Transform parent, string[] fid_list)
		{
			this.fid_list = fid_list;
			Initialize (OnComplete, parent, true);
		}
		
		public override ApiRequest CreateApiParams()
		{
			return new FriendListGet (fid_list);
		}
	}

	public class PresentSendConnection : ApiConnection
	{
		/// <summary>
		/// The ids are handed to PresentSend as the body value i and are held by reference until
		/// CreateApiParams runs.
		/// </summary>
		private int[] i;
		
		public PresentSendConnection(Transform parent, OnCompleteDelegate callback, int[] i)
		{
			this.i = i;
			base.Initialize (callback, parent, true);
		}
		
		public override ApiRequest CreateApiParams()
		{
			return new PresentSend (i);
		}
	}

	public class NotificationConnection : ApiConnection
	{
		public NotificationConnection(Transform parent, OnCompleteDelegate callback){
			// The only connection in this file that passes false as the last Initialize argument;
			// every other one passes true.
			base.Initialize (callback, parent, false);
		}

		public override ApiRequest CreateApiParams()
		{
			return new NotificationGet ();
		}
	}

	public class PresentReceiveConnection : ApiConnection
	{
		private int[] i;

		public PresentReceiveConnection(Transform parent, OnCompleteDelegate callback, int[] i)
		{
			this.i = i;
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new PresentReceive (i);
		}
	}

	public class AchievementReceiveConnection : ApiConnection
	{
		/// <summary>
		/// A single int, unlike the int array used by the two present connections.
		/// </summary>
		private int i;

		public AchievementReceiveConnection(Transform parent, OnCompleteDelegate callback, int i)
		{
			this.i = i;
			base.Initialize (callback, parent, true);
		}

		public override ApiRequest CreateApiParams()
		{
			return new AchievementReceive (i);
		}
	}

	public class HeroPowerUpConnection : ApiConnection
	{
		private int paramType;
		/// <summary>
		/// paramType sits between parent and callback in this signature, so positional calls must
		/// follow that order.
		/// </summary>
		public HeroPowerUpConnection(Transform parent, int paramType, OnCompleteDelegate callback)
		{
			this.paramType = paramType;
			base.Initialize (callback, parent, true);
		}
		public override ApiRequest CreateApiParams()
		{
			return new HeroPowerUp (paramType);
		}
	}

	public class VehiclePowerUpConnection : ApiConnection
	{
		private int vehicleId;
		private int paramType;
		/// <summary>
		/// vehicleId and paramType are forwarded to VehiclePowerUp in that order.
		/// </summary>
		public VehiclePowerUpConnection(Transform parent, int vehicleId, int paramType, OnCompleteDelegate callback)
		{
			this.vehicleId = vehicleId;
			this.paramType = paramType;
			base.Initialize (callback, parent, true);
		}
		public override ApiRequest CreateApiParams()
		{
			return new VehiclePowerUp (vehicleId, paramType);
		}
	}

    public class FacebookGetConnection : ApiConnection
    {
        private string facebookId;

        public FacebookGetConnection(Transform parent, OnCompleteDelegate callback , string facebookId)
        {
            this.facebookId = facebookId;
            Initialize(callback, parent, true);
        }

        public override ApiRequest CreateApiParams()
        {
            return new FacebookGet(facebookId);
        }
    }
	public class FacebookFeedConnection : ApiConnection
	{
		public FacebookFeedConnection(Transform parent, OnCompleteDelegate callback)
		{
			Initialize(callback, parent, true);
		}
		
		public override ApiRequest CreateApiParams()
		{
			return new FacebookFeed ();
		}
	}

	public class FriendInviteConnection : ApiConnection
	{
		private int count;
		public FriendInviteConnection(Transform parent, OnCompleteDelegate callback, int count)
		{
			this.count = count;
			Initialize(callback, parent, true);
		}
		public override ApiRequest CreateApiParams()
		{
			return new FriendInvite (count);
		}
	}

	public class TutorialConnection : ApiConnection
	{
        private int t_state;
        /// <summary>
        /// Kept by reference and handed to Tutorial as is, so later edits to the caller's
        /// dictionary before CreateApiParams runs are carried along.
        /// </summary>
        private Dictionary<string, object> flags;

        /// <summary>
        /// Takes an error callback like SummonLevelUpConnection and uses the same four-argument
        /// Initialize overload.
        /// </summary>
        public TutorialConnection(Transform parent, OnCompleteDelegate callback , OnErrorDelegate error , int t_state, Dictionary<string, object> flags)
        {
            this.t_state = t_state;
            this.flags = flags;
            // The effect type is set before Initialize runs; no other connection in this file sets
            // one.
            SetConnectionEffectType(ConnectionEffectType.NowLoadingText);
            base.Initialize(callback , error , parent, true);
        }

        public override ApiRequest CreateApiParams()
        {
            return new Tutorial(t_state, flags);
        }
	}

	public class NewsInfoGetConnection : ApiConnection
	{
		public NewsInfoGetConnection(Transform parent, OnCompleteDelegate callback)
		{
			Initialize (callback, parent, true);
		}
		public override ApiRequest CreateApiParams()
		{
			return new NewsInfoGet ();
		}
	}
}
