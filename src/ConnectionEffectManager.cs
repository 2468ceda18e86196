/*
 * Shows connection effect objects by reference count per effect type and blocks touches while any
 * of them is shown. Each show request raises the type's count and each hide request lowers it,
 * never below 0. The request that lifts a count above 0 sets the shown flag and starts a
 * coroutine, which keeps the object on until the flag clears and then holds it for a few extra
 * frames. A shared counter of running coroutines keeps TouchController active while at least one
 * coroutine runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Connection画面の表示非表示を管理するクラスです。
/// </summary>
public class ConnectionEffectManager : SingletonMonoBehaviour<ConnectionEffectManager>
{
    [SerializeField]
    private GameObject TouchController;

    // 同時に表示されている数
    private int showCount;

    [SerializeField]
    private List<GameObject> m_ConnectionEffectObjectList = new List<GameObject>();

    /// <summary>
    /// Holds one count per entry of the object list, indexed by the ConnectionEffectType value cast
    /// to int.
    /// </summary>
    private List<int> m_EffectShowRefCount = new List<int>();

    /// <summary>
    /// Set while a show is wanted; the core coroutine polls it to know when to stop.
    /// </summary>
    private List<bool> m_EffectShowFlagList = new List<bool>();

    protected override void Awake()
    {
        base.Awake();

        if (m_ConnectionEffectObjectList.Count == 0)
        {
            Debug.LogWarning("ConnectionEffectオブジェクトリストが設定されていません。　インスペクター設定をして下さい。");
        }

        // Warns when the list has fewer entries than the enum has names, less one. A type whose
        // value lies past the end of the list throws when indexed.
        if (m_ConnectionEffectObjectList.Count < Enum.GetNames(typeof(ConnectionEffectType)).Length - 1)
        {
            Debug.LogWarning("ConnectionEffectTypeの種類分のオブジェクトが設定されていません。 インスペクター設定をして下さい。");
        }

        for (int i = 0; i < m_ConnectionEffectObjectList.Count; i++)
        {
            m_EffectShowRefCount.Add(0);
            m_EffectShowFlagList.Add(false);
        }
    }

    /// <summary>
    /// ConnectionEffectの表示非表示を切り替えます。
    /// </summary>
    /// <param name="type">ConnectionEffectの表示モード</param>
    /// <param name="isActive">trueで表示 falseで非表示</param>
    public void SelectConnectionEffectActiveSwitch(ConnectionEffectType type, bool isActive)
    {
        // int型に変換
        int checkType = (int)type;

        // 表示参照数の加算制御
        if (isActive)
        {
            // Two show calls followed by one hide leave the count at 1, so the effect stays on. A
            // second hide brings the count to 0 and clears the flag.
            ++m_EffectShowRefCount[checkType];
        }
        else
        {
            --m_EffectShowRefCount[checkType];

            // 負の判定制御
            if (0 > m_EffectShowRefCount[checkType])
            {
                m_EffectShowRefCount[checkType] = 0;
            }
        }

        // 表示するかどうか
        bool isShowRequested = 0 < m_EffectShowRefCount[checkType];

        // 表示参照が1つ以上ある
        if (isShowRequested)
        {
            // 要求された表示要求のエフェクトが表示中であれば、表示要求は処理を行う必要はありません。
            if (m_EffectShowFlagList[checkType])
            {
                // A running coroutine already serves this type, and starting another would stack a
                // second one on the same object.
                return;
            }

            // 表示フラグをtrue
            m_EffectShowFlagList[checkType] = true;

            // エフェクト表示コルーチンの開始
            StartCoroutine(EffectShowCoroutine(type));
        }
        else                            
        {
            // 非表示要求のエフェクトが表示されていない場合、非表示要求の処理を行う必要はありません
            if (!m_EffectShowFlagList[checkType])
            {
                return;
            }

            // エフェクトの表示を終了する合図を送ります。
            m_EffectShowFlagList[checkType] = false;
        }
    }

    private IEnumerator EffectShowCoroutine(ConnectionEffectType type)
    {
        int typeIndex = (int)type;

        // タッチ用フラグをPlus
        showCount++;

        // TouchObjectの生成非生成
        TouchController.SetActive( 0 < showCount);

        // エフェクト表示の本体
        IEnumerator coreCoroutine = EffectShowCoroutineCore(type);
        // Drives the core coroutine by hand and passes each yielded value up, so the touch counter
        // is lowered only after the core has fully finished.
        while (coreCoroutine.MoveNext())
        {
            yield return coreCoroutine.Current;
        }

        // タッチ用フラグをMinus
        showCount--;

        // TouchObjectの生成非生成
        TouchController.SetActive(0 < showCount);
    }

    /// <summary>
    /// エフェクト表示の本体です。
    /// 処理をサブルーチンにまとめた理由は、
    /// ConnectionEffectが表示されている間、画面のタッチ判定を処理をブロックしたいです。
    /// そこで、作成したのが、表示と非表示を囲むメソッドを作ったので、それをメインルーチンにして、
    /// 中での処理を、新しいサブルーチンにわけました。
    /// </summary>
    private IEnumerator EffectShowCoroutineCore(ConnectionEffectType type)
    {
        int typeIndex = (int)type;

        // 表示中のフレーム数をカウンタ
        ulong effectCount = 0;

        // エフェクトオブジェクトの表示をオンにします。
        m_ConnectionEffectObjectList[typeIndex].SetActive(true);
        {
            // フラグがfalseになるまで待つ
            while (m_EffectShowFlagList[typeIndex])
            {
                yield return null;
                effectCount++;
            }

            // 最低でも 15フレーム間はエフェクトの表示を行います
            if (15 > effectCount)
            {
                // If the flag cleared after 5 frames, for example, tinyWait starts at 10 and the
                // loop yields 9 more frames. Once 15 or more frames have passed, no extra wait
                // happens.
                int tinyWait = 15 - (int)effectCount;

                // A new show request during this wait sets the flag again, and this coroutine
                // then leaves the object on for that request.
                while (0 < --tinyWait)
                {
                    yield return null;
                }
            }
        }
        // エフェクトオブジェクトの表示をオフにします。
        if (!m_EffectShowFlagList[typeIndex])
        {
            m_ConnectionEffectObjectList[typeIndex].SetActive(false);
        }
    }

    /// <summary>
    /// 指定タイプのConnectionの表示状態を取得する
    /// </summary>
    public bool IsConnectionEffectActive(ConnectionEffectType type)
    {
        int typeIndex = (int)type;

        // Reports the requested state, not whether the object is active. It turns false as soon as
        // the last hide arrives, while the object may still be showing for the extra frames.
        return m_EffectShowFlagList[typeIndex];
    }
}
