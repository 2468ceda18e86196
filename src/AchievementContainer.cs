/*
 * Holds one achievement record together with its process count. CreateInstance is the way to fill
 * both, because only the private Initialize sets them and the two properties are read-only.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AchievementContainer 
{
	/// <summary>
	/// アチーブメントデータ.
	/// </summary>
	private MasteAchievementRecord m_record;

	private int			m_process_cnt;	//!< 達成処理カウント
	
	public AchievementContainer(){
	}

	public MasteAchievementRecord AchievementRecord
	{
		get{ return m_record; }
	}

	public int ProcessCnt
	{
		get { return m_process_cnt; }
	}

	public static AchievementContainer CreateInstance( MasteAchievementRecord _record, int _process )
	{
		AchievementContainer instance = new AchievementContainer();
		instance.Initialize( _record, _process );
		return instance;
	}

	private void Initialize( MasteAchievementRecord _record, int _process )
	{
		m_record = _record;
		m_process_cnt = _process;
	}

}
