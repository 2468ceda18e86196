/*
 * Static helpers build UI strings from the master text table, which they reach through
 * PlayerData's master data manager: a two-unit time span, an item or unit name with a count, a
 * feature name for an unlock flag, and {X}/{Y} placeholder substitution. One more helper finds the
 * next date that falls on a given weekday. UIHighlight, in the same file, lifts one target above a
 * tutorial black screen and keeps the target and its former parent so Restore can put it back.
 * Highlight calls Restore first, so a target lifted earlier by the same instance is returned
 * before a new one is lifted.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIUtility
{
    //------------------------------------------------------------------------
    public static string
    GetTimeSpanText(
        TimeSpan span
    )
    {
        // All four unit suffixes are read from the master text table on every call, although the
        // chosen branch uses only two of them.
        MasterDataManager managet = PlayerData.Instance.GetMasterDataManager();
        string timeDayText = managet.GetMasterTextTable().GetText("DESCRIPTION_TIMEDAY");
        string timeHourText = managet.GetMasterTextTable().GetText("DESCRIPTION_TIMEHOUR");
        string timeMinuteText = managet.GetMasterTextTable().GetText("DESCRIPTION_TIMEMINUTE");
        string timeSecondText = managet.GetMasterTextTable().GetText("DESCRIPTION_TIMESECOND");

        string date = string.Empty;
        // Only the two largest units are shown, with no zero padding, and smaller units are
        // dropped. For example, 1 day 3 h 20 min gives "1" + day text + "3" + hour text. A span
        // under one minute gives "0" minutes plus seconds. A negative span has no positive Days or
        // Hours, so it takes the last branch.
        if (span.Days > 0)
        {
            date = span.Days.ToString() + timeDayText +
                    span.Hours.ToString() + timeHourText;
        }
        else if( span.Hours > 0 )
        {
            date = span.Hours.ToString() + timeHourText +
                    span.Minutes.ToString() + timeMinuteText;
        }
        else
        {
            date = span.Minutes.ToString() + timeMinuteText +
                    span.Seconds.ToString() + timeSecondText;
        }
        return date;
    }

    //日付を獲得
    public static DateTime GetNearestDayOfWeek(DateTime day, DayOfWeek wantDayOfWeek)
    {
        var dayOfWeek = day.DayOfWeek;
        if (dayOfWeek == wantDayOfWeek)
        {
            return day;
        }
        // These are the days forward to the wanted weekday, 1 to 6 here because the same-day case
        // returned above; the time of day is kept. Example: Monday (1) wanting Wednesday (3) gives
        // ((6 - 1 + 3) % 7) + 1 = 2.
        int addDays = ((6 - (int)day.DayOfWeek + (int)wantDayOfWeek) % 7) + 1;

        return day.AddDays(addDays);
    }

    //------------------------------------------------------------------------
    //テキストの置き換え
    //------------------------------------------------------------------------
    public static string
    GetTextReplaceX(
        string originText,
        string replaceText
    )
    {
        // Replace substitutes every "{X}", not just the first one; a null originText throws here.
        if (originText.Contains("{X}"))
        {
            return originText.Replace("{X}", replaceText);
        }

        return originText;
    }

    public static string
    GetTextReplaceY(
        string originText,
        string replaceText
    )
    {
        if (originText.Contains("{Y}"))
        {
            return originText.Replace("{Y}", replaceText);
        }

        return originText;
    }

    public static string
    GetTextReplaceXY(
        string originText,
        string replaceTextX,
        string replaceTextY
    )
    {
        string sendText;

        sendText = originText;
        // X is replaced first and the Y check runs on the result, so a "{Y}" inside replaceTextX
        // is also replaced by replaceTextY.
        if (originText.Contains("{X}"))
        {
            sendText = originText.Replace("{X}", replaceTextX);
        }
        if (sendText.Contains("{Y}"))
        {
            sendText = sendText.Replace("{Y}", replaceTextY);
        }
        return sendText;
    }


    //--追加用
    public static string GetItemText(int itemid, int amount)
    {
        MasterDataManager managet = PlayerData.Instance.GetMasterDataManager();
        MasterTextTable masterText = managet.GetMasterTextTable();
        MasterItemTable masterItemTable = managet.GetMasterItemTable();

        int masterItemText = masterItemTable.Find(itemid).text_id;

        string itemName = masterText.GetText(masterItemText);
            
        // Each line ends in a newline so that several calls can be concatenated into a list;
        // amount 3 gives the name, " x 3" and a line break.
        return itemName + " x " + amount.ToString() + System.Environment.NewLine;
    }

    public static string GetUnitText(int id, int amount)
    {
        MasterDataManager managet = PlayerData.Instance.GetMasterDataManager();
        MasterTextTable masterText = managet.GetMasterTextTable();
        MasterUnitTable masterUnitTable = managet.GetMasterUnitTable();

        int masterUnitText = masterUnitTable.Find(id).text_id;

        string unitName = masterText.GetText(masterUnitText);

        return unitName + " x " + amount.ToString() + System.Environment.NewLine;
    }

    //--解放条件共通処理
    public static string GetUnlockText (string flg)
    {
        string sendtext = string.Empty;

        MasterDataManager managet = PlayerData.Instance.GetMasterDataManager();
        MasterTextTable masterText = managet.GetMasterTextTable();

        // Flags are matched case-sensitively against the exact strings below, and each known flag
        // maps to the text key of the feature it unlocks.
        switch (flg)
        {
            //レベルアップ合成画面解放フラグ
            case "levelupfusion":
                sendtext = masterText.GetText("DESCRIPTION_SUMMONLEVELUP");
                break;

            //タワーメニュー解放フラグ
            case "challenge":
                sendtext = masterText.GetText("BUTTON_TOWER");
                break;

            //アドベントメニュー解放フラグ
            case "advent":
                sendtext = masterText.GetText("BUTTON_EVENTDUNGEON");
                break;
 
           //防衛メニュー解放フラグ
            case "defensive":
                sendtext = masterText.GetText("BUTTON_DEFENSE");
                break;

           //PvPメニュー解放フラグ
            case "pvp":
                sendtext = masterText.GetText("BUTTON_CHAMPIONS");
                break;

            //ランクアップ合成解放フラグ
            case "rankupfusion":
                sendtext = masterText.GetText("DESCRIPTION_SUMMONRANKUP");
                break;

            //リミットブレイク画面解放フラグ
            case "limitbreak":
                sendtext = masterText.GetText("DESCRIPTION_SUMMONLIMITBREAK");
                break;

            default:
                // An unknown flag returns a fixed diagnostic string with the flag appended, not a
                // master-text lookup.
                sendtext = "アンロックフラグ名が間違ってます。fig:" + flg;
                break;
        }
        return sendtext;
    }
}

/// <summary>
/// The tutorial highlight of one screen (a scene or a dialog): shows the screen's black screen and
/// moves the target above it under highlightParent, with the guide arrow on the target's
/// "GuideAnchor"; Restore puts the target back and hides the black screen. Without a black
/// screen neither does anything.
/// </summary>
public class UIHighlight
{
    /// <summary>
    /// Created on the first Highlight whose target has a GuideAnchor child, then kept and reused.
    /// </summary>
    private GameObject m_guideArrow;
    /// <summary>
    /// Set only after a successful Highlight. Restore does nothing until both fields are set and
    /// never clears them, so repeated Restore calls repeat the same moves.
    /// </summary>
    private Transform m_HighlightRestoreTargetTransform;
    private Transform m_HighlightRestoreParentTransform;
	public bool Highlight(Image blackScreen, Transform target, Transform highlightParent)
	{
		if(null == blackScreen)
		{
			return false;
		}

		if( null == target)
		{
			return false;
		}

		if( null == highlightParent )
		{
			return false;
		}

		Transform restoreTransform = target.parent;

		// 前回の変更が残っていたら、元に戻す
		Restore(blackScreen);

		blackScreen.gameObject.SetActive(true);
		// Passing true keeps the world position, so the target stays where it was on screen under
		// its new parent.
		target.SetParent(highlightParent, true);
        // Looks only among the target's direct children; without an anchor no arrow is shown.
        Transform guideAnchor = target.FindChild("GuideAnchor");
        if(null != guideAnchor)
        {
            if(null == m_guideArrow)
            {
                m_guideArrow = UnityEngine.Object.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_tutorial_arrow")) as GameObject;
            }
            m_guideArrow.transform.SetParent(guideAnchor);
            // Resetting the local transform after reparenting pins the arrow exactly on the anchor
            // at unit scale.
            m_guideArrow.transform.localPosition = Vector3.zero;
            m_guideArrow.transform.localRotation = Quaternion.identity;
            m_guideArrow.transform.localScale = Vector3.one;
            m_guideArrow.SetActive(true);
        }
        m_HighlightRestoreTargetTransform = target;
        m_HighlightRestoreParentTransform = restoreTransform;
		return true;
	}

	public void Restore(Image blackScreen)
	{
		if(null == blackScreen)
		{
			return ;
		}
        
		if( null == m_HighlightRestoreTargetTransform)
		{
			return ;
		}
        
		if( null == m_HighlightRestoreParentTransform )
		{
			return ;
		}

		blackScreen.gameObject.SetActive(false);
        m_HighlightRestoreTargetTransform.SetParent(m_HighlightRestoreParentTransform, true);
        if (null != m_guideArrow)
        {
            // The arrow leaves the anchor and is hidden, so the next Highlight can reuse it.
            m_guideArrow.transform.SetParent(m_HighlightRestoreParentTransform);
            m_guideArrow.SetActive(false);
        }
	}
}
