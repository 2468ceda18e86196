using System;
using UnityEngine;
public sealed class Constants{
    public const int FRAME_RATE = 60;
#if UNITY_IOS
	public const string STORE_URL_EDITOR  = "https://search.itunes.apple.com/WebObjects/MZContentLink.woa/wa/link?mt=8&path=appstore";
	public const string STORE_URL_IOS     = "https://itunes.apple.com/app/clash-of-clans/idYOUR_APP_ID";
    public const string STORE_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.android.app";
    public const string STORE_URL_WEBGL   = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID";
#elif UNITY_ANDROID
    public const string STORE_URL_EDITOR  = "https://search.itunes.apple.com/WebObjects/MZContentLink.woa/wa/link?mt=8&path=appstore";
    public const string STORE_URL_IOS     = "https://itunes.apple.com/app/clash-of-clans/idYOUR_APP_ID";
    public const string STORE_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.android.app";
    public const string STORE_URL_WEBGL   = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID";
#elif UNITY_STANDALONE_WIN
	public const string STORE_URL_EDITOR  = "https://search.itunes.apple.com/WebObjects/MZContentLink.woa/wa/link?mt=8&path=appstore";
	public const string STORE_URL_IOS     = "https://itunes.apple.com/app/clash-of-clans/idYOUR_APP_ID";
    public const string STORE_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.android.app";
    public const string STORE_URL_WEBGL   = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID";
#else
	public const string STORE_URL_EDITOR  = "https://search.itunes.apple.com/WebObjects/MZContentLink.woa/wa/link?mt=8&path=appstore";
	public const string STORE_URL_IOS     = "https://itunes.apple.com/app/clash-of-clans/idYOUR_APP_ID";
    public const string STORE_URL_ANDROID = "https://play.google.com/store/apps/details?id=com.example.android.app";
    public const string STORE_URL_WEBGL   = "https://apps.facebook.com/YOUR_FACEBOOK_APP_ID";
#endif

	public const int MAX_SUMMON_NUM = 5;

    public const string RESOURCES_ROOT_PATH = "Assets/Resources/";

    public const string SCENE_PREFAB_PATH = "Prefabs/Scenes/";

	public const string SOUND_BGM_PATH = "Sounds/BGM/";

	public const string SOUND_SE_PATH = "Sounds/SE/";

	public const string SOUND_VOICE_PATH = "Sounds/Voice/";

    public const string SYSTEM_PREFABS_PATH = "Prefabs/System/";

    public const string UI_PREFABS_PATH = "Prefabs/UI/";

    public const string PREFABS_EFFECTS_PATH = "Prefabs/Effects/";

    public const string PREFABS_BATTLE_STAGE_ITEM_PATH = "Prefabs/BattaleStageItem/";

    public const string PREFABS_UNIT_PATH = "Prefabs/Unit/";

    public const string PREFABS_BACKGROUND_PATH = "Prefabs/Background/";


	public static readonly string[] QUEST_NAME_LIST = Enum.GetNames(typeof(QuestType));
	public static readonly int QUEST_NUM = Enum.GetNames(typeof(QuestType)).Length - 1;

	public const string GAME_SYSTEM_PREFAB_FULL_PATH = "Prefabs/System/GameSystem";
	public const string ROOT_PREFAB_FULL_PATH = "Prefabs/Root/Root";
    
    public const string UI_TEXTURE_PATH = "Graphics/Texture/UI";
    public const string UI_UNITICON_TEXTURE_ROOT_PATH = "Graphics/Texture/UI/UnitIcon/";
    public const string UI_UNITILLUST_TEXTURE_ROOT_PATH = "Graphics/Texture/UI/UnitIllust/";


    //VehiclePanelPrefabパス
    public const string VEHICLE_PANEL_PREFAB_PATH = "Prefabs/UI/VehiclePanel";

    public const string DIALOG_PATH = "Prefabs/UI/";
	
	public const string QUESTTOP_DIALOG_PATH = "Prefabs/UI/QuestTopDialog";
	public const string UNITTOP_DIALOG_PATH = "Prefabs/UI/UnitTopDialog";
	public const string UNITMIXEFFECT_DIALOG_PATH = "Prefabs/UI/UnitMixEffectDialog";
	public const string UNITMIXRESULT_DIALOG_PATH = "Prefabs/UI/UnitMixResultDialog";
    public const string AROUSALMIX_DIALOG_PATH = "Prefabs/UI/ArousalMixDialog";
    public const string EVOLUTIONMIX_DIALOG_PATH = "Prefabs/UI/EvolutionMixDialog";
	public const string UNITLIST_DIALOG_PATH = "Prefabs/UI/UnitListDialog";
	public const string SUMMONLIST_DIALOG_PATH = "Prefabs/UI/SummonListDialog";
	public const string HEROTOP_DIALOG_PATH = "Prefabs/UI/HeroTopDialog";
	public const string HEROPOWERUP_DIALOG_PATH = "Prefabs/UI/HeroPowerUpDialog";
	public const string SETTING_DIALOG_PATH = "Prefabs/UI/SettingDialog";
	public const string NORMALQUEST_DIALOG_PATH = "Prefabs/UI/NormalQuestDialog";
    public const string QUESTPREPARE_DIALOG_PATH = "Prefabs/UI/QuestPrepareDialog";
    public const string VEHICLESETTING_DIALOG_PATH = "Prefabs/UI/VehicleSettingDialog";
    public const string VEHICLEPOWERUPSELECT_DIALOG_PATH = "Prefabs/UI/VehiclePowerUpSelectDialog";
    public const string VEHICLEPOWERUP_DIALOG_PATH = "Prefabs/UI/VehiclePowerUpDialog";
    public const string SUMMONSETTING_DIALOG_PATH = "Prefabs/UI/SummonSettingDialog";
    public const string LEVELUP_MIX_DIALOG_PATH = "Prefabs/UI/LevelUpMixDialog";
	public const string SUMMON_DETAILS_DIALOG_PATH = "Prefabs/UI/SummonDetailsDialog";
	public const string LEVELUPCHECK_DIALOG_PATH = "Prefabs/UI/LevelUpCheckDialog";
	public const string CONTINUE_DIALOG_PATH = "Prefabs/UI/ContinueDialog";
	public const string GACHAGETEFFECT_DIALOG_PATH = "Prefabs/UI/GachaGetEffectDialog";
	public const string GACHAGETRESULT_DIALOG_PATH = "Prefabs/UI/GachaGetResultDialog";
    public const string DEFENSEPREPARE_DIALOG_PATH = "Prefabs/UI/DefensePrepareDialog";
    public const string DEFENSEINFORMATION_DIALOG_PATH = "Prefabs/UI/DefenseInformationDialog";
    public const string PVPPREPARE_DIALOG_PATH = "Prefabs/UI/PvPPrepareDialog";
    public const string PVPINFORMATION_DIALOG_PATH = "Prefabs/UI/PvPInformationDialog";
	public const string PVPCLASSCHANGE_DIALOG_PATH = "Prefabs/UI/PvPClassChangeDialog";
	public const string SHOP_DIALOG_PATH = "Prefabs/UI/ShopDialog";
	public const string PURCHASECONFIRM_DIALOG_PATH = "Prefabs/UI/PurchaseConfirmDialog";
	public const string PURCHASECOMPLETION_DIALOG_PATH = "Prefabs/UI/PurchaseCompletionDialog";
	public const string WARNING_DIALOG_PATH = "Prefabs/UI/WarningDialog";
    public const string LOGIN_BONUS_DIALOG_PATH = "Prefabs/UI/LoginBonusDialog";
	public const string ACHIEVEMENT_DIALOG_PATH = "Prefabs/UI/AchievementDialog";
	public const string RECEIVEBOX_DIALOG_PATH = "Prefabs/UI/ReceiveBoxDialog";

    public const string BATTLE_STAGE_BACKGROUND_PATH = "Graphics/Texture/Background/BattleStage/";

	public const string STAGELIST_DIALOG_PATH = "Prefabs/UI/StageListDialog";
	public const string FRIENDLIST_DIALOG_PATH = "Prefabs/UI/FriendListDialog";
	public const string TUTORIAL_MIX_DIALOG_PATH = "Prefabs/UI/TutorialMixDialog";
	public const string INHERITING_DIALOG_PATH = "Prefabs/UI/InheritingDialog";
	public const string NEWS_DIALOG_PATH = "Prefabs/UI/NewsDialog";

    public const string ASSETBUNDLE_ROOT_PATH = "Assets/AssetBundle/";

    //クエストを継続するのに必要なジェム数.
    public const int QUEST_CONTINUE_GEMS = 1;
}
