/*
 * Tracks the stamina shown in the UI and recovers it from elapsed time. Each Update copies the
 * player's stamina and skips tutorial-load, title and battle scenes. Otherwise it adds one point
 * per 1800-second interval elapsed since the player's stamina time, caps the total at the player's
 * maximum and keeps the time left until the next point. The text methods read only the values
 * Update last computed, so they change only after Update has run in a scene where stamina is
 * counted.
 */
using System;

public class StaminaManager : SingletonMonoBehaviour <StaminaManager>
{
    public int CurrentStamina
    {
        get{return currentStamina;}
    }

    public TimeSpan CurrentStaminaTimer
    {
        get{return currentStaminaTimer;}
    }
    
    public bool IsStaminaMax
    {
        get 
        { 
            Player player = PlayerData.Instance.GetPlayer();
            // Compares the cached playerStamina, not the displayed currentStamina, so this becomes
            // true only once the player data itself reaches the maximum.
            return playerStamina >= player.GetMaxStamina();
        }
    }

    private const double STAMINA_RECOVERY_SECOND = 1800;

    private int playerStamina;
    private int currentStamina;
    private TimeSpan currentStaminaTimer;



    private void Update()
    {
        Player player = PlayerData.Instance.GetPlayer();
        // プレイヤーのスタミナが変わったら計算をし直す
        if(playerStamina != player.GetStamina())
        {
            // The cache is refreshed before the scene checks, so it follows the player even in
            // scenes where the displayed value is frozen.
            playerStamina = player.GetStamina();
        }

        // チュートリアルロードではスタミナを減らさない
        if (SceneBase.GetSceneType() == SceneType.TutorialLoad)
        {
            return;
        }

        // タイトルシーンでは計算しない
        if (SceneBase.GetSceneType() == SceneType.Title)
        {
            return;
        }

        // バトルシーンでは計算しない
        if (SceneBase.GetSceneType() == SceneType.BattleStage)
        {
            return;
        }

        // スタミナがマックスでない
        if (!IsStaminaMax)
        {
            // プレイヤーデータのスタミナで計算しているとバグったときに見れないので、とりあえず表示用スタミナを用意
            currentStamina = playerStamina;

            // スタミナが回復する時間
            DateTime staminaTime = player.GetStaminaTime();

            // 現在の時間からstaminaTimeを引いて差を出す
            TimeSpan timeDifference = TimeKeeper.Now.Subtract(staminaTime);

            // 回復に必要な時間
            TimeSpan recoveryInterval = TimeSpan.FromSeconds(STAMINA_RECOVERY_SECOND);

            // 回復に必要な時間を超える時間を出す
            int addStamina = 0;
            // Counts the whole intervals that are strictly exceeded. With 70 minutes elapsed the
            // loop goes 70→40→10 and gives addStamina 2; with exactly 60 minutes it stops at 30
            // and gives 1.
            while(TimeSpan.Compare(timeDifference,recoveryInterval) == 1)
            {
                // After the loop the leftover is subtracted from the 30-minute interval, so 10
                // leftover minutes becomes a 20:00 timer.
                timeDifference = timeDifference.Subtract(recoveryInterval);
                addStamina++;
            }
            
            // 差分
            timeDifference = recoveryInterval.Subtract(timeDifference);

            // 次のスタミナ回復時間
            currentStaminaTimer = new TimeSpan(0,timeDifference.Minutes,timeDifference.Seconds);

            // プレイヤーのスタミナに回復した量を加算
            currentStamina += addStamina;

            // スタミナの方が大きかったら補正
            if(currentStamina > player.GetMaxStamina())
            {
                // Clamps so that recovery over a long absence never shows more than the maximum.
                currentStamina = player.GetMaxStamina();
            }

        }
        else
        {
            // スタミナが変わっていた
            if(currentStamina != playerStamina)
            {
                // At maximum no timer is computed, and the displayed value just follows the player
                // value.
                currentStamina = playerStamina;
            }
        }
    }

    public string GetStaminaText()
    {
        Player player = PlayerData.Instance.GetPlayer();
        return currentStamina.ToString() + "/" + player.GetMaxStamina().ToString();
    }

    public string GetStaminaTimerText()
    {
        string text = string.Empty;
        Player player = PlayerData.Instance.GetPlayer();

        // Returns empty text at or above the maximum, so the countdown disappears. Only the
        // minutes and seconds components are shown, formatted as two digits each.
        if(currentStamina < player.GetMaxStamina())
        {
            text = currentStaminaTimer.Minutes.ToString("00") +":"+ currentStaminaTimer.Seconds.ToString("00");
        }
        
        return text;
    }

}
