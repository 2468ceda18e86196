using UnityEngine;

/// <summary>
/// [概　要] Singleton実装クラス
/// [詳　細] このクラスを継承してSingletonクラスとなります
///         public class CSVParameterManager : SingletonMonoBehaviour <CSVParameterManager>
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance whose Awake ran; cleared by OnDestroy or RemoveInstance so a later
    /// instance can take its place.
    /// </summary>
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance != null)
                return m_Instance;

            return null;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected virtual void Awake()
    {
        // 既にインスタンス生成済みならば、後発を破棄
        if (m_Instance != null)
        {
            Debug.LogWarning(typeof(T) + "は既に生成されています。　作成したインスタンスを削除します。");
            // Destroys only this component, not its GameObject, so other components on a duplicate
            // object survive.
            Destroy(this);
            return;
        }

        // Singleton取得
        m_Instance = this as T;

        if (m_Instance != null)
            Debug.Log(m_Instance.ToString());
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    protected virtual void OnDestroy()
    {
        // 自身の破棄に合わせてSingleton情報クリア (a destroyed duplicate leaves the first instance in place)
        if (m_Instance == this)
            m_Instance = null;
    }

    public static void RemoveInstance()
    {
        if (m_Instance != null)
        {
            // Destroying the GameObject runs OnDestroy, which also clears the field; the null here
            // covers the frame before that happens.
            Destroy(m_Instance.gameObject);
            m_Instance = null;
        }
    }
}
