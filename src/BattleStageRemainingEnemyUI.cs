/*
 * Each frame, updates the remaining-enemy text from the battle scene's state, and skips the update
 * when there is no scene instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStageRemainingEnemyUI : SingletonMonoBehaviour<BattleStageRemainingEnemyUI>
{
	#region serialized members
	[SerializeField]
	private Image m_Icon;
	public Image Icon
	{
		get { return m_Icon; }
	}

	[SerializeField]
	private Text m_RemainingEnemyText;
	public Text RemainingEnemyText
	{
		get { return m_RemainingEnemyText; }
	}
	#endregion

	void Update()
	{
		BattleStageScene battleStageSceneIns = BattleStageScene.BattleStageSceneInstance;
		
		if (null == battleStageSceneIns)
			return;

		// Remaining count is the number of spawn entries minus dead enemies: for example, 10
		// entries with 3 died gives "X7".
		m_RemainingEnemyText.text = "X" + (battleStageSceneIns.EnemySpawnUnitContainerArray.Length - battleStageSceneIns.GetTotalDiedCount(Friend_or_Foe.Enemy));
	}
}
