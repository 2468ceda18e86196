/*
 * Shows an integer value out of a maximum as a row of GameObjects, switching on a share of blocks
 * proportional to value divided by max. Both property setters go through updateGauge, which clamps
 * the value, redraws the blocks and stores the result. Start re-applies the serialized value so
 * the initial state set in the inspector is drawn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ブロック型のゲージ表示部品
/// </summary>
public class BlockGauge : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> gaugeObjectList;

    //シリアライズしてインスペクタ上で初期値を確認できるようにしておく
    [SerializeField]
    private int m_value = 0;
    [SerializeField]
    private int m_maxValue = 0;

    //ゲージ表示が一度でも反映されたか
    private bool m_gaugeApplied = false;

    void Start()
    {
        //構築されたことを反映
        value = value;
    }

    /// <summary>
    /// 現在値
    /// </summary>
    public int value
    {
        set
        {
            updateGauge(value, this.maxValue);
        }
        get
        {
            return m_value;
        }
    }

    /// <summary>
    /// 最大値
    /// </summary>
    public int maxValue
    {
        set
        {
            updateGauge(this.value, value);
        }
        get
        {
            return m_maxValue;
        }
    }

    /// <summary>
    /// ゲージオブジェクト数
    /// </summary>
    public int GaugeBlockNum
    {
        get
        {
            return gaugeObjectList.Count;
        }
    }

    /// <summary>
    /// ゲージ更新
    /// </summary>
    private void updateGauge(int value, int maxValue)
    {
        //値に変更が無ければ何もしない
        if (m_gaugeApplied && value == this.value && maxValue == this.maxValue) return;

        //最小値と最大値で制限をかける
        int newValue = value;
        if (newValue < 0) newValue = 0;
        // Clamps the value to the range 0 to maxValue. When maxValue is 0 the value becomes 0 but
        // the ratio stays 1, so every block is shown.
        if (maxValue <= newValue) newValue = maxValue;

        //0除算の防止
        double ratio = 1;
        if (0 < maxValue) ratio = (double)newValue / (double)maxValue;

        // The cast truncates: with 10 blocks and value 7 of 20, the ratio is 0.35 and 3 blocks are
        // shown.
        int aliveGaugeNum = (int)(GaugeBlockNum * ratio);
        for (int i = 0; i < aliveGaugeNum; ++i)
        {
            gaugeObjectList[i].SetActive(true);
        }
        for (int i = aliveGaugeNum; i < GaugeBlockNum; ++i)
        {
            gaugeObjectList[i].SetActive(false);
        }

        m_value = newValue;
        m_maxValue = maxValue;
        m_gaugeApplied = true;
    }
}
