/*
 * Sets up the battle mini-map: an enemy summon gauge whose maximum is the number of enemy spawn
 * entries, plus one slider per boss marking where that boss sits in the spawn order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class BattleStageMiniMapBehaviour : SingletonMonoBehaviour<BattleStageMiniMapBehaviour>
{
    //サブゲーム的な指標に変更するときの為に
    [SerializeField]
    private List<Slider> m_EnemyBossPoint;

    [SerializeField]
    private Slider m_EnemySummonedGauge;

    public List<Slider> EnemyBossPoint
    {
        get
        {
            return m_EnemyBossPoint;
        }
    }

    public Slider EnemySummonedGauge
    {
        get
        {
            return m_EnemySummonedGauge;
        }
    }

    /// <summary>
    /// For example, 10 spawn entries with bosses at indices 4 and 9 turn on two boss sliders, each
    /// with max 10, at values 4 and 9.
    /// </summary>
    public void SetMiniMap()
    {
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        // 最大召喚ユニット数
        m_EnemySummonedGauge.maxValue = battleStageScene.EnemySpawnUnitContainerArray.Length;

        // ボスユニット位置の把握
        List<UnitStatus> unitStatusList = new List<UnitStatus>();
        for (int i = 0; i < battleStageScene.EnemySpawnUnitContainerArray.Length; i++)
        {
            unitStatusList.Add(battleStageScene.EnemySpawnUnitContainerArray[i].UnitStatus);
        }

        int unitLengh = 0;
        int bossInfoLengh = 0;
        for (; unitLengh < unitStatusList.Count; unitLengh++)
        {
            if (false == unitStatusList[unitLengh].IsBoss)
            {
                continue;
            }

            // Stops, keeping the sliders already placed, once the boss index exceeds 3 or no
            // slider is left for it; later bosses get no marker.
            if (bossInfoLengh > 3 || bossInfoLengh > m_EnemyBossPoint.Count - 1)
            {
                Debug.LogWarning("ボスユニットが３体以上含まれています。　これ以上ボスの召喚位置の表示をサポートしません。");
                return;
            }

            m_EnemyBossPoint[bossInfoLengh].gameObject.SetActive(true);

            // 最大召喚ユニット数
            m_EnemyBossPoint[bossInfoLengh].maxValue = unitStatusList.Count;
            m_EnemyBossPoint[bossInfoLengh].value = (float)unitLengh;

            bossInfoLengh++;
        }


    }
}
