/*
 * Singleton that, in boss knock-down mode, keeps its icon set to the current boss's icon each
 * frame, assigning the sprite only when it differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStageHP_GaugeUI_TopIcon : SingletonMonoBehaviour<BattleStageHP_GaugeUI_TopIcon>
{
	[SerializeField]
	private Image m_Icon = default;     ///< 敵画像

	public Image Icon { get { return m_Icon; } }

	// Update is called once per frame
	void Update () 
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		if (null == battleStageScene) { return; }
		if (!battleStageScene.IsBossKnockDownMode) { return; }

		// ボスがいなければ抜ける.
		if (null == battleStageScene.BossUnit) { return; }

        // ボスがいれば画像差し替え
        if (m_Icon.sprite != battleStageScene.BossUnit.UnitIcon)
        {
            m_Icon.sprite = battleStageScene.BossUnit.UnitIcon;
        }
    }
}
