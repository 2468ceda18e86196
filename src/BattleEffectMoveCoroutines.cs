/*
 * Movement coroutines for effect drivers; each is started once and resumed every frame, and each
 * writes the driver's local position and rotation. Normal and StraightToTarget travel in a fixed
 * direction, Homing re-aims at a living target every frame, and ArchToTarget follows a parabola
 * and tells the driver to stop once it lands. Only ArchToTarget ends by itself; the others loop
 * until the driver stops stepping them.
 */
using System.Collections;
using UnityEngine;

public static class BattleEffectMoveCoroutines {
    public static IEnumerator Normal(BattleEffectDriver driver) {
        Vector3 effectLocalPosition = Vector3.zero;
        Vector3 moveDir = (Vector3)driver.EffectElement.MoveDir;
        // Both the position and the rotation below use the mirrored MoveDir.
        moveDir.x *= driver.FlipX;

        while (true) {
            // Position is an offset accumulated from zero, not from the driver's starting local
            // position, and grows by PixelsPerFrame each frame.
            effectLocalPosition += moveDir * driver.PixelsPerFrame;
            driver.EffectLocalPosition = effectLocalPosition;
            driver.EffectLocalRotaiton = Quaternion.FromToRotation(Vector3.right, moveDir);
            yield return null;
        }
    }

    public static IEnumerator Homing(UnitBase targetUnit, BattleEffectDriver driver) {
        Vector3 targetLocalPosition = Vector3.zero;
        Vector3 effectLocalPosition = Vector3.zero;
        // Starting heading is right, mirrored by FlipX; it is kept whenever there is no living
        // BattleUnit to aim at.
        Vector3 effectDir = Vector3.right * driver.FlipX;

        UnitInformation targetUnitInformation = null;
        BattleUnit targetBattleUnit = null;
        if (null != targetUnit) {
            targetUnitInformation = targetUnit.GetComponent<UnitInformation>();
            targetBattleUnit = targetUnit.GetComponent<BattleUnit>();
        }

        while (true) {
            // Acts as an if that can be left early: a dead or missing BattleUnit skips re-aiming,
            // so the effect keeps its last direction.
            while (null != targetBattleUnit) {
                if (targetBattleUnit.UnitActionType == UnitActionType.Die) {
                    break;
                }

                targetLocalPosition = BattleEffectUtilities.GetUnitCollisionPos(targetUnitInformation, driver.EffectElement.TargetCoordType);
                effectDir = (targetLocalPosition - driver.EffectPosition).normalized;
                break;
            }

            effectLocalPosition += effectDir * driver.PixelsPerFrame;
            driver.EffectLocalPosition = effectLocalPosition;
            driver.EffectLocalRotaiton = Quaternion.FromToRotation(Vector3.right, effectDir);
            yield return null;
        }
    }

    public static IEnumerator ArchToTarget(UnitBase targetUnit, BattleEffectDriver driver) {
        // Without a target, the effect lands 200 units ahead (scaled and mirrored by the root
        // creator's localScale.x), with the ground height taken as the root creator's local y
        // minus the effect's global y.
        float groundHeight = driver.RootCreatorTransform.localPosition.y - driver.EffectGlobalPosition.y;

        Vector3 targetLocalPosition = driver.EffectLocalPosition + Vector3.right * driver.RootCreatorTransform.localScale.x * 200f;

        // Breakable block that runs once: when there is a target, the landing point and ground
        // height come from the target instead.
        while (null != targetUnit) {
            UnitInformation targetUnitInformation = targetUnit.GetComponent<UnitInformation>();
            BattleUnit targetBattleUnit = targetUnit.GetComponent<BattleUnit>();
            targetLocalPosition = BattleEffectUtilities.GetUnitCollisionPos(targetUnitInformation, driver.EffectElement.TargetCoordType) - driver.EffectGlobalPosition;
            groundHeight = targetUnit.transform.localPosition.y;
            break;
        }

        // The apex sits halfway between the start and landing point in x, at ArchTopHeight.
        Vector2 topCoord = new Vector2((targetLocalPosition.x - driver.EffectLocalPosition.x) * 0.5f + driver.EffectLocalPosition.x, driver.EffectElement.ArchTopHeight);
        // Flight time in frames, with 1 as the minimum; e.g. LandingTime 0.5 at 60 fps gives 30
        // frames, and a 300 unit horizontal gap then moves 10 per frame.
        int landingFrameNum = (int)(driver.EffectElement.LandingTime * Application.targetFrameRate);
        if (landingFrameNum == 0) {
            landingFrameNum = 1;
        }
        float pixelPerFrame = (targetLocalPosition.x - driver.EffectLocalPosition.x) / landingFrameNum;
        System.Func<float, float, bool> checkOverMiddleX;
        // The direction of travel decides which side of the apex counts as past it. With no
        // horizontal distance the arch cannot be built, so the driver is told it has arrived and
        // must exit.
        if (0f < pixelPerFrame) {
            checkOverMiddleX = (float middleX, float nowX) => {
                if (middleX < nowX) {
                    return true;
                }
                return false;
            };
        }
        else if (0f > pixelPerFrame) {
            checkOverMiddleX = (float middleX, float nowX) => {
                if (middleX > nowX) {
                    return true;
                }
                return false;
            };
        }
        else {
            Debug.LogError("アーチ移動が出来ませんでした。");
            driver.SendMessage(BattleEffectDriveMessage.ArriveTheTarget);
            driver.SendMessage(BattleEffectDriveMessage.ForceExit);
            yield break;
        }

        // Coefficients of y = a x² + b x + c for the curve through start, apex and landing point,
        // held in x, y and z and used that way below.
        Vector3 quadraticParameters = BattleEffectUtilities.CalcQuadraticFunctionParameters(driver.EffectLocalPosition, topCoord, targetLocalPosition);
        Vector3 nowLocalPosition = driver.EffectLocalPosition;

        while (true) {
            // Landing is only tested once past the apex, so the rising half never ends the flight
            // even if it starts below the ground height.
            if (checkOverMiddleX(topCoord.x, nowLocalPosition.x)) {
                if ((groundHeight) > driver.EffectPosition.y) {
                    break;
                }
            }

            // The step is scaled by both the game's and Unity's time scale, so either one at zero
            // halts the arc.
            nowLocalPosition.x += pixelPerFrame * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
            nowLocalPosition.y = nowLocalPosition.x * nowLocalPosition.x * quadraticParameters.x + nowLocalPosition.x * quadraticParameters.y + quadraticParameters.z;
            // Rotation is taken from the previous position, so it is set before the new position
            // is stored.
            driver.EffectLocalRotaiton = Quaternion.FromToRotation(Vector3.right, (nowLocalPosition - driver.EffectLocalPosition).normalized);
            driver.EffectLocalPosition = nowLocalPosition;
            yield return null;
        }

        driver.SendMessage(BattleEffectDriveMessage.ArriveTheTarget);
        driver.SendMessage(BattleEffectDriveMessage.ForceExit);
    }

    public static IEnumerator StraightToTarget(UnitBase targetUnit, BattleEffectDriver driver) {
        UnitInformation targetUnitInformation = null;
        BattleUnit targetBattleUnit = null;
        if (null != targetUnit) {
            targetUnitInformation = targetUnit.GetComponent<UnitInformation>();
            targetBattleUnit = targetUnit.GetComponent<BattleUnit>();
        }

        // Fallback heading, used when there is no living target or the target sits exactly on the
        // effect.
        Vector3 moveDir = Vector3.right * driver.FlipX;

        while (null != targetUnit) {
            targetUnitInformation = targetUnit.GetComponent<UnitInformation>();
            targetBattleUnit = targetUnit.GetComponent<BattleUnit>();

            if (null != targetBattleUnit) {
                if (targetBattleUnit.UnitActionType == UnitActionType.Die) {
                    break;
                }
            }

            Vector3 targetPosition = BattleEffectUtilities.GetUnitCollisionPos(targetUnitInformation, driver.EffectElement.TargetCoordType);
            Vector3 newMoveDir = targetPosition - driver.EffectPosition;
            // Skips a zero vector, which would leave the effect with no direction.
            if (newMoveDir != Vector3.zero) {
                moveDir = newMoveDir.normalized;
            }
            break;
        }

        // Direction and rotation are fixed once here; the effect does not follow the target
        // afterwards.
        driver.EffectLocalRotaiton = Quaternion.FromToRotation(Vector3.right, moveDir);
        while (true) {
            driver.EffectLocalPosition += moveDir * driver.PixelsPerFrame;
            yield return null;
        }
    }
}
