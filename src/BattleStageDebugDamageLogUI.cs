/*
 * Appends numbered lines to a debug Text. When the text grows past 10,000 characters, its oldest
 * line is cut.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class BattleStageDebugDamageLogUI : SingletonMonoBehaviour<BattleStageDebugDamageLogUI>
{
	[SerializeField]
	private Text m_DamageLogText;

	private int m_LogCounter = 0;

    protected override void Awake()
    {
        base.Awake();
    }

    public void AddDamageLog(string damageLogString)
    {
		m_DamageLogText.text += (++m_LogCounter) + " : " + damageLogString + "\n";

		if (m_DamageLogText.text.Length > 10000)
		{
			// Removes everything up to and including the first newline, which is one line per
			// call.
			m_DamageLogText.text = m_DamageLogText.text.Remove(0, m_DamageLogText.text.IndexOf("\n") + 1);
		}
	}
}
