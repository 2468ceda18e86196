/*
 * Wraps one FacebookInfo for a friend list entry. CreateInstance sets it through the private
 * Initialize and Info only reads it, so a bare new instance keeps info null.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FriendContainer
{
	/// <summary>
	/// フレンド情報.
	/// </summary>
	private FacebookInfo info;

	public FriendContainer()
	{
	}
	
	public FacebookInfo Info
	{
		get{ return info; }
	}
	
	public static FriendContainer CreateInstance( FacebookInfo _info)
	{
		FriendContainer instance = new FriendContainer();
		instance.Initialize( _info );
		return instance;
	}
	
	private void Initialize( FacebookInfo _info )
	{
		info = _info;
	}
}
