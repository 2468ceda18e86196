/*
 * Collects the units an effect touches. GetInvolveTargets filters a candidate list by the excluded
 * unit, death, a horizontal reach limit and rectangle overlap, then orders the survivors with a
 * chain of comparers. The two public searches differ only in where candidates come from: the
 * side-specific BattleUnit lists, or every UnitBase in the scene. GetInvolveUnitsMethod hands out
 * one of them through GetInvolveUnitsDelegate. Results are written into a caller-supplied buffer
 * so repeated searches can reuse it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BattleEffectFindUnits {
    public delegate List<UnitBase> GetInvolveUnitsDelegate(Vector3 finderPosition, float findLimitOffsetX, UnitBase leaveUnit, Friend_or_Foe effectFriend_or_Foe,
                                                            UnitTargetCoordType findTargetCoordType, Rect collisionRect, InvolveSortMethod[] involveSortMethodArray, List<UnitBase> bufferList );

    public delegate int InvolveSortMethod(Vector3 finderPosition, UnitBase targetA, UnitBase targetB);

    private delegate bool CheckUnitDieDelegate(UnitBase unit);
    /// <summary>
    /// Shared scratch list refilled by each GetInvolveUnitBases call; its contents are only valid
    /// until the next call.
    /// </summary>
    static List<UnitBase> unitBaseList = null;

    /// <summary>
    /// Returns bufferList itself after clearing and refilling it, or a new list with a warning when
    /// the buffer is null. A caller that keeps the result must not pass the same buffer to another
    /// search while still using it.
    /// </summary>
    public static List<UnitBase> GetInvolveTargets<T>(Vector3 finderPosition, float findLimitOffsetX, UnitBase leaveUnit, List<T> findUnitList,
                                                        UnitTargetCoordType findTargetCoordType, Rect collisionRect, InvolveSortMethod[] involveSortMethodList, List<UnitBase> bufferList) where T : UnitBase {
        int findUnitNum = findUnitList.Count;
        List<UnitBase> retList = bufferList;
        if (retList == null) {
            Debug.LogWarning("影響ユニットリスト取得の為にユニットリストが作成されています。");
            retList = new List<UnitBase>();
        }
        retList.Clear();
        if (findUnitNum == 0) {
            return retList;
        }

        // Grows capacity to the candidate count up front, so the Adds below never reallocate.
        if (retList.Capacity < findUnitNum) {
            retList.Capacity = findUnitNum;
        }

        CheckUnitDieDelegate checkUnitDieMethod = CheckBattleUnitDie;
        // Plain UnitBase items have no action state, so the death check is skipped; for any other
        // T, CheckBattleUnitDie casts each item to BattleUnit.
        if(typeof(T) == typeof(UnitBase)) {
            checkUnitDieMethod = CheckUnitBaseDie;
        }

        for (int i = 0; i < findUnitNum; ++i) {
            T findUnit = findUnitList[i];
            if (leaveUnit == findUnit) {
                continue;
            }
            if (checkUnitDieMethod(findUnit)) {
                continue;
            }

            UnitInformation targetUnitInformation = findUnit.GetComponent<UnitInformation>();
            if (null == targetUnitInformation) {
                continue;
            }

            // Zero means no reach limit. A positive offset keeps targets whose front point is at
            // or left of finder x + offset, and a negative one keeps those at or right of it; e.g.
            // finder x 100 and offset 50 drop a target whose front point is at 160.
            if (findLimitOffsetX != 0f) {
                if (0f < findLimitOffsetX) {
                    if ((finderPosition.x + findLimitOffsetX) < targetUnitInformation.FrontPointPosition.x) {
                        continue;
                    }
                }
                else {
                    if ((finderPosition.x + findLimitOffsetX) > targetUnitInformation.FrontPointPosition.x) {
                        continue;
                    }
                }
            }

            // The unit's collision rectangle, in the coordinate type asked for, must overlap the
            // effect's rectangle.
            Rect findUnitCollision = BattleEffectUtilities.GetUnitCollision(targetUnitInformation, findTargetCoordType);
            if (false == (collisionRect.Overlaps(findUnitCollision))) {
                continue;
            }

            retList.Add(findUnit);
        }

        if (0 == retList.Count) {
            return retList;
        }
        if (null == involveSortMethodList) {
            return retList;
        }
        int methodNum = involveSortMethodList.Length;
        if (0 < methodNum) {
            // Comparers are tried in order and the first non-zero result decides, so later methods
            // only break ties. List.Sort is not stable, so units that every comparer rates equal
            // may come out in any order.
            retList.Sort((UnitBase a, UnitBase b) => {
                int compare = 0;
                for (int i = 0; i < methodNum; ++i) {
                    compare = involveSortMethodList[i](finderPosition, a, b);
                    if (0 != compare) {
                        break;
                    }
                }
                return compare;
            });
        }

        return retList;
    }

    public static List<UnitBase> GetInvolveBattleUnits(Vector3 finderPosition, float findLimitOffsetX, UnitBase leaveUnit, Friend_or_Foe effectFriend_or_Foe,
                                                        UnitTargetCoordType findTargetCoordType, Rect collisionRect, InvolveSortMethod[] involveSortMethodArray, List<UnitBase> bufferList) {

        List<UnitBase> resultList = null;
        // Any side value other than Player or Enemy searches every BattleUnit.
        List<BattleUnit> involveUnitList = BattleUnit.BattleUnitList;
        switch (effectFriend_or_Foe) {
            case Friend_or_Foe.Player:
                involveUnitList = BattleUnit.PlayerBattleUnitList;
                break;

            case Friend_or_Foe.Enemy:
                involveUnitList = BattleUnit.EnemyBattleUnitList;
                break;
        }
        resultList = GetInvolveTargets(finderPosition, findLimitOffsetX, leaveUnit, involveUnitList, findTargetCoordType, collisionRect, involveSortMethodArray, bufferList);

        return resultList;
    }

    public static List<UnitBase> GetInvolveUnitBases(Vector3 finderPosition, float findLimitOffsetX, UnitBase leaveUnit, Friend_or_Foe effectFriend_or_Foe,
                                                        UnitTargetCoordType findTargetCoordType, Rect collisionRect, InvolveSortMethod[] involveSortMethodArray, List<UnitBase> bufferList) {

        List<UnitBase> resultList = null;

        // UnitBaseはオブジェクト数が安定しないのでその都度リスト作成し、一時利用する
        if(null == unitBaseList) {
            unitBaseList = new List<UnitBase>();
        }
        unitBaseList.Clear();
        // Every UnitBase in the scene is gathered on each call; effectFriend_or_Foe plays no part
        // in this search.
        UnitBase[] unitBaseArray = UnityEngine.Object.FindObjectsOfType<UnitBase>();
        int unitBaseArrayLength = unitBaseArray.Length;
        for (int i = 0; i < unitBaseArrayLength; ++i) {
            unitBaseList.Add(unitBaseArray[i]);
        }
        resultList = GetInvolveTargets(finderPosition, findLimitOffsetX, leaveUnit, unitBaseList, findTargetCoordType, collisionRect, involveSortMethodArray, bufferList);

        return resultList;
    }

    public static GetInvolveUnitsDelegate GetInvolveUnitsMethod(bool findFromBattleUnitList) {
        // Returns the BattleUnit search, or the UnitBase search when the flag is false.
        if (!findFromBattleUnitList) {
            return GetInvolveUnitBases;
        }
        return GetInvolveBattleUnits;
    }

    static bool CheckUnitBaseDie(UnitBase unit) {
        return false;
    }

    /// <summary>
    /// Throws if the unit is not a BattleUnit; GetInvolveTargets only uses it when T is not
    /// UnitBase itself.
    /// </summary>
    static bool CheckBattleUnitDie(UnitBase unit) {
        return ((BattleUnit)unit).UnitActionType == UnitActionType.Die;
    }
}
