/*
 * Shows the entries recorded by DebugLogRecorder in a scrolling text field, rebuilding the text
 * each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デバッグログコンソールクラス
/// </summary>
public class DebugLogConsole : MonoBehaviour
{
    /// <summary>表示するテキスト</summary>
    [SerializeField]
    private Text textField;

    /// <summary>テキストフィールドのRectTransform</summary>
    private RectTransform textFieldRectTransform;

    /// <summary>ScrollViewのRectTransform</summary>
    private RectTransform scrollViewRectTransform;

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// 有効
    /// </summary>
    private void OnEnable()
    {
        UpdateView();
    }

    /// <summary>
    /// 表示を更新する
    /// </summary>
    private void UpdateView()
    {
        // Requires a child at "Mask/ScrollView"; if Find returns null, reading .gameObject throws.
        GameObject scrollView = this.transform.Find("Mask/ScrollView").gameObject;
        scrollViewRectTransform = scrollView.GetComponent<RectTransform>();

        textFieldRectTransform = textField.gameObject.GetComponent<RectTransform>();
        textFieldRectTransform.sizeDelta = new Vector2(scrollViewRectTransform.rect.width, 500);

        if (null != textField)
        {
            DebugLog[] logArray = DebugLogRecorder.Logs.ToArray();
            string text = string.Empty;
            // Walks the array from its end, so the newest entry is listed first.
            for (int i = logArray.Length; --i >= 0;)
            {
                DebugLog log = logArray[i];
                string str = log.ToString();
                text += str + "\n";
            }

            textField.text = text;

            var sizeDelta = new Vector2(scrollViewRectTransform.rect.width, textField.preferredHeight);

            textFieldRectTransform.sizeDelta = sizeDelta;
            // The height follows preferredHeight after the text is set. Moving the field down by
            // half that height places its center below the scroll view's origin.
            textFieldRectTransform.localPosition = new Vector3(0, -textField.preferredHeight / 2, 0);
        }
    }
}
