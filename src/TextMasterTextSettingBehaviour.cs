/*
 * Localises a list of UI Text components once. On Awake, unless m_StopAwake is set, Apply runs
 * every TextSettingData entry and then removes this component. Each entry fetches the master text
 * for its ID and may replace the font size with the size given for the user's language. With
 * m_StopAwake set, a caller can fill the list through SetTextSettingList and call Apply itself;
 * once Apply has run the component is gone, so the list cannot be applied again through it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextMasterTextSettingBehaviour : MonoBehaviour {

    [SerializeField]
    private bool m_StopAwake = false;   
    [SerializeField]
    private List<TextSettingData> m_TextSettingDataList = new List<TextSettingData>();

    /// <summary>
    /// Stores the given list reference rather than a copy, so later changes to that list are seen
    /// by Apply.
    /// </summary>
    public void SetTextSettingList(List<TextSettingData> list)
    {
        this.m_TextSettingDataList = list;
    }

    public List<TextSettingData> GetSettingList()
    {
        return m_TextSettingDataList;
    }

    private void Awake()
    {
        if(m_StopAwake == true)
        {
            return;
        }
        
        this.Apply();
    }

    public void Apply()
    {
        for(int i = 0; i < m_TextSettingDataList.Count; i++)
        {
            m_TextSettingDataList[i].Setting();
        }

        // Destroys only this component, not its GameObject; the Text components keep the text and
        // sizes set above.
        Destroy(this);
    }

    [System.Serializable]
    public class TextSettingData
    {
        [SerializeField]
        private Text m_Text;
        [SerializeField]
        private string m_TextID;
        [SerializeField]
        private int m_BeforeFontSize = 0;

        // 各言語の文字サイズ(改行用)

        // セットするサイズのデータ
        [SerializeField]
        private SetFontSizeData m_SetFontSizeData = new SetFontSizeData();

        /// <summary>
        /// One font size per supported language. A size of 0 means the Text keeps whatever size it
        /// already has.
        /// </summary>
        [System.Serializable]
        public struct SetFontSizeData
        {
            public int m_Japanese;
            public int m_English;
            public int m_Korean;
            public int m_Chinese;
            public int m_Spanish;

            public SetFontSizeData(int japanese, int english, int korean, int chinese, int spanish)
            {
                this.m_Japanese = japanese;
                this.m_English = english;
                this.m_Korean = korean;
                this.m_Chinese = chinese;
                this.m_Spanish = spanish;
            }
        }

        /// <summary>
        /// Builds an entry in code, for example before handing a list to SetTextSettingList.
        /// </summary>
        public TextSettingData(Text text, string textIDStr, SetFontSizeData fontsize)
        {
            this.m_Text = text;
            this.m_TextID = textIDStr;
            this.m_SetFontSizeData = fontsize;

        }

        public Text text
        {
            get {return m_Text;}
            set {this.m_Text = value;}
        }

        public string textIdStr
        {
            get {return m_TextID;}
        }

        public SetFontSizeData FontSizeData
        {
            get{return m_SetFontSizeData;}
            set{m_SetFontSizeData = value;}
        }

        /// <summary>
        /// Does nothing when no Text is assigned, so empty entries in the list are harmless.
        /// </summary>
        public void Setting()
        {
            if(m_Text == null)
            {
                return;
            }

            m_Text.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(this.m_TextID);
            // Records the size from before any language override; it is overwritten on every call.
            m_BeforeFontSize = m_Text.fontSize;

            // The stored language number is cast directly to LANGUAGE_KEY; a value that matches no
            // case leaves the font size untouched.
            int key = PlayerData.Instance.GetUserAccount().GetLanguage();

            switch((LANGUAGE_KEY)key)
                {
                    // 日本語
                    case LANGUAGE_KEY.JAPANESE:
                        if(m_SetFontSizeData.m_Japanese != 0)
                        {
                            m_Text.fontSize = m_SetFontSizeData.m_Japanese;
                        }
                        break;
                    // 英語
                    case LANGUAGE_KEY.ENGLISH:
                        if(m_SetFontSizeData.m_English != 0)
                        {
                            m_Text.fontSize = m_SetFontSizeData.m_English;
                        }
                        break;
                    // 繁体語
                    case LANGUAGE_KEY.CHINESE:
                        if(m_SetFontSizeData.m_Chinese != 0)
                        {
                            m_Text.fontSize = m_SetFontSizeData.m_Chinese;
                        }
                        break;
                    // 韓国語
                    case LANGUAGE_KEY.KOREAN:
                        if(m_SetFontSizeData.m_Korean != 0)
                        {
                            m_Text.fontSize = m_SetFontSizeData.m_Korean;
                        }
                        break;
                    // スペイン語
                    case LANGUAGE_KEY.SPANISH:
                        if(m_SetFontSizeData.m_Spanish != 0)
                        {
                            m_Text.fontSize = m_SetFontSizeData.m_Spanish;
                        }
                        break;
                }
        }
    }
}
