/// <summary>
/// Names of TextMaster rows passed to MasterTextTable.GetText(string).
/// </summary>
public static class MasterText
{
	public const string CURRENCY_GEM = "CURRENCY_GEM";
	public const string DESCRIPTION_BESTSCORE = "DESCRIPTION_BESTSCORE";
	public const string DESCRIPTION_BESTSCOREEVER = "DESCRIPTION_BESTSCOREEVER";
	public const string BUTTON_CHECKREWARD = "BUTTON_CHECKREWARD";
	public const string DESCRIPTION_INVITEDFRIENDS = "DESCRIPTION_INVITEDFRIENDS";
	public const string DESCRIPTION_INVITEFRIENDS = "DESCRIPTION_INVITEFRIENDS";
	public const string DESCRIPTION_FACEBOOKLOGINREBOOT = "DESCRIPTION_FACEBOOKLOGINREBOOT";
}
