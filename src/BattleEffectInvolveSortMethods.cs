/*
 * Comparers for the chained sort in GetInvolveTargets: a negative result puts targetA first, and
 * zero defers to the next comparer.
 */
using UnityEngine;

public static class BattleEffectInvolveSortMethods {
    public static int SortNone(Vector3 finderPosition, UnitBase targetA, UnitBase targetB) {
        return 0;
    }

    public static int SortNear(Vector3 finderPosition, UnitBase targetA, UnitBase targetB) {
        // Nearer units in x come first. The difference is truncated to int, so units less than one
        // unit apart compare equal; e.g. distances 10.2 and 10.9 give 0.
        return (int)(Mathf.Abs(targetA.transform.localPosition.x - finderPosition.x) - Mathf.Abs(targetB.transform.localPosition.x - finderPosition.x));
    }

    public static int SortFlight(Vector3 finderPosition, UnitBase targetA, UnitBase targetB) {
        if (targetA.UnitStatus.DefenseType != targetB.UnitStatus.DefenseType) {
            if (targetA.UnitStatus.DefenseType == DefenseType.Air) {
                return -1;
            }
            else if(targetB.UnitStatus.DefenseType == DefenseType.Air ) {
                return 1;
            }
        }
        return 0;
    }

    public static int SortStrong(Vector3 finderPosition, UnitBase targetA, UnitBase targetB) {
        // Lower AP sorts first.
        return targetA.UnitStatus.AP - targetB.UnitStatus.AP;
    }
}
