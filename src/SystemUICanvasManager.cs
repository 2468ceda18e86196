/*
 * Singleton that exposes the system UI Canvas and two inspector-assigned parent transforms, under
 * which common buttons and dialogs can be placed.
 */
using UnityEngine;


/// <summary>Canvas上で表示物の管理を行うクラス</summary>
public class SystemUICanvasManager : SingletonMonoBehaviour<SystemUICanvasManager>
{
    [SerializeField]
    private Canvas systemUICanvas;
    [SerializeField]
    private Transform commonParent;
    [SerializeField]
    private Transform systemDialogParent;


    /// <summary>Canvasコンポーネントを返す</summary>
    public Canvas SystemUICanvas { get { return systemUICanvas; } }

    /// <summary>全Window共通ボタン配置UIの親トランスフォームを返す</summary>
    public Transform CommonParent { get { return commonParent; } }

    /// <summary>通知等の上下キーで通知を変更する場合に一番上に表示される様にするための親トランスフォームを返す</summary>
    public Transform SystemDialogParent { get { return systemDialogParent; } }

    protected override void Awake()
    {
        base.Awake();

        // Falls back to a Canvas on this same GameObject when none was assigned; base.Awake runs
        // before this.
        if(null == systemUICanvas)
        {
            systemUICanvas = GetComponent<Canvas>();
        }
    }

    // Use this for initialization
    void Start ()
    {
    }
}
