/*
 * Waits out the element's shake delay, then issues one screen shake request.
 */
using System.Collections;
using UnityEngine;

public static class BattleEffectScreenShakeCoroutines {
    public static IEnumerator VerticalShake(BattleEffectDriver driver) {
        if(driver.EffectElement.ShakeStrengthType == ScreenShakeStrengthType.None) {
            yield break;
        }

        // Delay in frames, e.g. 0.5 seconds at 60 fps gives 30. Each frame it drops by the
        // combined game and Unity time scale, so it stalls while either is zero.
        float startTime = driver.EffectElement.ShakeStartTime * Application.targetFrameRate;

        while(0 < startTime) {
            startTime -= SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
            yield return null;
        }

        SingletonMonoBehaviour<ScreenShakeManager>.Instance.RequestShake(driver.EffectElement.ShakeDirectionType, driver.EffectElement.ShakeStrengthType, driver.EffectElement.ShakeLifeTime);
    }
}
