/*
 * Holds one Facebook user's data. The JsonName-tagged fields map to the JSON keys named in their
 * attributes, while the sprite, user ID, present state, league and currency code have no key and
 * are set by code. Both constructors pass their values through Initialize, so every field is
 * assigned in one place.
 */
using UnityEngine;
using PEJson;

/// <summary>
/// Facebookユーザ情報データ.
/// </summary>
[System.Serializable]
public class FacebookInfo : JsonBase
{
	[JsonName( "id" )]											public string Id;				// ID
	[JsonName( "name" )]										public string Name;				// 名前
	[JsonName( "first_name" )]									public string FirstName;		// 名
	[JsonName( "last_name" )]									public string LastName;			// 姓
	[JsonName( "url" )]											public string PictureUrl;		// ユーザ画像URL
	public Sprite Picture;																		// Facebook画像
	public int UserId;																			// リーグpointID
	public int PresentState;																	// プレゼント受け取り状態	0：未返信　1：受信済み　2:返信済み
	public int League;																			// リーグID
	public string CurrencyCode;																	// 通貨コード


	/// <summary>
	/// デフォルトコンストラクタ.
	/// </summary>
	public FacebookInfo()
	{
		// Defaults are empty strings, a null sprite and zero numbers, so PresentState starts at 0
		// and Picture must be checked for null before it is drawn.
		this.Initialize
		(		
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			null,
			0,
			0,
			0,
			string.Empty
		);
	}

	/// <summary>
	/// 引数付きコンストラクタ.
	/// </summary>
	public FacebookInfo( 
		string _id,
		string _name,
		string _firstName,
		string _lastName,
		string _pictureUrl,
		Sprite _picture,
		int _userID,
		int _presentState,
		int _league,
		string _currencyCode
	 )
	{
		// Values are stored as given, with no range check on PresentState or League.
		this.Initialize
		(	
			_id,
			_name,
			_firstName,
			_lastName,
			_pictureUrl,
			_picture,
			_userID,
			_presentState,
			_league,
			_currencyCode
		);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Initialize
	(
		string _id,
		string _name,
		string _firstName,
		string _lastName,
		string _pictureUrl,
		Sprite _picture,
		int _userID,
		int _presentState,
		int _league,
		string _currencyCode
	 )
	{
		// <各値の設定>
		this.Id				= _id;
		this.Name			= _name;
		this.FirstName		= _firstName;
		this.LastName		= _lastName;
		this.PictureUrl		= _pictureUrl;
		this.Picture		= _picture;
		this.UserId			= _userID;
		this.PresentState	= _presentState;
		this.League			= _league;
		this.CurrencyCode	= _currencyCode;
		// </各値の設定>
	}
}
