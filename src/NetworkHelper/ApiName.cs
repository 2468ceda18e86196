namespace NetworkHelper
{
	/// <summary>
	/// The APIs of the game's server. Each member's identifier is its URL path (ApiNameExtension.ToName).
	/// </summary>
	public enum ApiName
	{
		echo,
		gameInit,
		facebookSet,
		facebookGet,
		facebookFeed,
		friendInvite,
		friendListGet,
		menuEnter,
		questClearGet,
		questStart,
		questContinue,
		questResult,
		pvpEnter,
		pvpStart,
		pvpResult,
		unitOrganize,
		shopInfoGet,
		shopBuy,
		paymentPre,
		paymentBuy,
		summonLevelUp,
		summonRankUp,
		summonLimitbreak,
		heroPowerUp,
		vehiclePowerUp,
		achievementGet,
		achievementReceive,
		presentListGet,
		presentSend,
		presentReceive,
		notificationGet,
		tutorial,
		newsInfoGet,
	}
}
