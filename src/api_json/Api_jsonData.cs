using UnityEngine;
using System;
using System.Collections.Generic;
using PEJson;

namespace api_json
{
	/// <summary>
	/// ドロップアイテム.
	/// </summary>
	public class drop_item : JsonBase
	{
		public UInt64 unique_id;
		public int item_type;
		public int master_id;
		public int value;
		public int rarity;
		public int level;

		/// <summary>
		/// ドロップアイテムのタイプ.
		/// </summary>
		/// <value>The type of the drop item.</value>
		public DropItemType DropItemType
		{
			// Gives the raw item_type as the enum without checking it, so an unknown number still
			// comes through as a DropItemType value.
			get { return (DropItemType)item_type; }
		}
	}
	
	/// <summary>
	/// 倒した敵からのドロップアイテム.
	/// </summary>
	public class drop_item_enemy : drop_item
	{
		public UInt64 spawn_no;
	}

	/// <summary>
	/// アチーブメント
	/// </summary>
	public class achievement_data : JsonBase
	{
		public int id;		//!< マスターID
		public int value;	//!< 進捗カウント
		public int state;	//!< 状態 0 未達成 1 達成で報酬未受取り 2 報酬受け取り済み

		public enum State
		{
			NOT_COMPLETED,
			COMPLETED,
			SECEIVED,
		}
	}

	/// <summary>
	/// プレゼント.
	/// </summary>
	public class present_data : JsonBase
	{
		public int serial_id;	//!< シリアルID
		public int n;			//!< 数量
		public int text_id;		//!< プロデュース文
		public string f_id;		//!< FacebookID
		public DateTime etime;		//!< 期限
		public int item_type;	//!< ItemType
		public int item_id;		//!< Item Master ID
		public int l;			//!< レベル
		public int r;			//!< レアリティ
	    public int arg_tid;
	    public string arg_txt;
	}

	/// <summary>
	/// ステージ
	/// </summary>
	public class stage_info : JsonBase
	{
		public int[] n; // 倒した数
		public int[] s; // 出現した数
		public int[] c; // コインの数

		/// <summary>
		/// Initializes a new instance of the <see cref="api_json.stage_info"/> class.
		/// </summary>
		public stage_info()
		{
			n  = new int[1];
			s  = new int[1];
			c  = new int[1];
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="api_json.stage_info"/> class.
		/// </summary>
		/// <param name="n">倒した数.</param>
		/// <param name="s">出現した数.</param>
		/// <param name="c">コインの数.</param>
		public stage_info( int[] n, int[] s, int[] c )
		{
			// The arrays are then replaced by the given arrays, so this instance shares them with
			// the caller; a change made through one shows in the other.
			this.n  = new int[ n.Length ];
			this.s  = new int[ s.Length ];
			this.c  = new int[ c.Length ];
			this.n  = n;
			this.s  = s;
			this.c  = c;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="api_json.stage_info"/> class.
		/// </summary>
		/// <param name="info">Info.</param>
		public stage_info( stage_info info )
		{
			// The new arrays are filled with copies of info's values, so the two instances do not
			// share data.
			n  = new int[ info.n.Length ];
			s  = new int[ info.s.Length ];
			c  = new int[ info.c.Length ];
			Array.Copy( info.n, this.n, info.n.Length );
			Array.Copy( info.s, this.s, info.s.Length );
			Array.Copy( info.c, this.c, info.c.Length );
		}
		
	}

	/// <summary>
	/// お気に入りフレンド状態
	/// </summary>
	public class friend_data : JsonBase
	{
		public int uid; // UID
		public int state; // 状態
		public int l; // ラベル
	}
	
	/// <summary>
	/// PvPのプレイヤー情報.
	/// </summary>
	
	public class pvp_player : JsonBaseIliegalType
	{
		public int uid; // UID
		public string facebook_id; // FacebookID
		public int pvp_rank; // ランク
		public int pvp_score; // スコア
		public int l; // ラベル
		
		void JsonBaseIliegalType.Build(object o)
		{
			var val = o as List<object>;
			Debug.Log(string.Empty + val[0].GetType());
			// Numbers in the array are expected to arrive boxed as Int64; any other box makes the
			// cast throw.
			uid = (int)(Int64)val[0];
			facebook_id = val[1] as string;
			pvp_rank = (int)(Int64)val[2];
			pvp_score = (int)(Int64)val[3];
			l = (int)(Int64)val[4];
		}
		
		object JsonBaseIliegalType.Serialize()
		{
			var data = new List<object>();
			data.Add( uid );
			data.Add( facebook_id );
			data.Add( pvp_rank );
			data.Add( pvp_score );
			data.Add( l );
			return data;
		}
	}
	
	/// <summary>
	/// テディー引き継ぎデータ.
	/// </summary>
	public class inheriting_data : JsonBase
	{
		public int s;			//!< 引き継ぎしたユニット状態の個数
		public DateTime t;		//!< 引き継ぎした時間
		public DateTime l;		//!< 最後に引き継ぎをした時間
	}

	/// <summary>
	/// ニュースデータ.
	/// </summary>
	public class news_data : JsonBase
	{
	    public int master_id;
	    public DateTime open_time;   //!< ニュース掲載開始時間
        public int title_text;   //!< タイトルテキスト
        public int descript_text;   //!<テキスト本文
        public string banner;   //!<背景画像
	}

	/// <summary>
	/// アンロック情報
	/// エフェクトが表示されてよいかは、
	/// すべてここで分岐させる.
	/// </summary>
	public class unlock_data : JsonBase
	{
		public int levelupfusion;	//!< レベルアップ合成
		public int rankupfusion;	//!< レアリティアップ合成
		public int limitbreak;		//!< 限界突破
		public int advent;			//!< 降臨
		public int defensive;		//!< クエスト
		public int challenge;		//!< チャレンジ
		public int pvp;				//!< PvP
	}
}
