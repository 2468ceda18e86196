using System;

/// <summary>
/// A text (TextMaster), found by id or by name, with one column per LANGUAGE_KEY.
/// </summary>
[Serializable]
public class MasterTextRecord : MasterRecordBase
{
	public int text_master_id;
	public string name = string.Empty;
	public string ja = string.Empty;
	public string en = string.Empty;
	public string ko = string.Empty;
	public string zh = string.Empty;
	public string es = string.Empty;

	public MasterTextRecord()
	{
	}

	/// <summary>
	/// CSV columns: jp, en and cn fill ja, en and zh; field and tw are dropped.
	/// </summary>
	public MasterTextRecord(int text_master_id, string name, string field, string jp, string en, string cn, string tw)
	{
		this.text_master_id = text_master_id;
		this.name = name;
		this.ja = jp;
		this.en = en;
		this.zh = cn;
	}

	/// <summary>
	/// The text in the account's language; an empty column falls back to English, then Japanese.
	/// </summary>
	public string GetText()
	{
		string text;
		switch ((LANGUAGE_KEY)PlayerData.Instance.GetUserAccount().GetLanguage())
		{
			case LANGUAGE_KEY.JAPANESE: text = ja; break;
			case LANGUAGE_KEY.KOREAN: text = ko; break;
			case LANGUAGE_KEY.CHINESE: text = zh; break;
			case LANGUAGE_KEY.SPANISH: text = es; break;
			default: text = en; break;
		}
		if (string.IsNullOrEmpty(text))
		{
			text = string.IsNullOrEmpty(en) ? ja : en;
		}
		return text ?? string.Empty;
	}
}
