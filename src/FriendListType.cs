/*
 * List kinds with explicit values; None is -1, so default(FriendListType) is Send.
 */
using UnityEngine;


//フレンド申請の一覧取得のFriendStatus用
public enum FriendListType

{
	None	= -1,
	Send	= 0,
    Invite  = 1,
}
