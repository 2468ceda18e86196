using UnityEngine;

/// <summary>ガチャの種類</summary>
public enum GachaType
{
	/// <summary>
	/// Explicit values. Rarity4 to Rarity6 are 6 to 8, while the ItemType tickets for them are 15
	/// to 17.
	/// </summary>
	None				= 0,		//未指定
	Event				= 1,		//Summon.EVENT
	Event2              = 2, 	    //Summon.EVENT2
	Normal				= 3,		//Summon.NORMAL
	Premium				= 4,		//Summon.PREMIUM
	Dragon              = 5,		//Summon.DRAGON
    Rarity4             = 6,                                        // 星４確定10連召喚
    Rarity5             = 7,                                        // 星5確定10連召喚
    Rarity6             = 8,                                        // 星6確定10連召喚
}
