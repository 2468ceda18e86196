/*
 * Named skeleton control bones, with none as the default zero value.
 */
using UnityEngine;

public enum BoneName
{
    none,
    ctrl_center,
    ctrl_top,
    ctrl_shadow,
    ctrl_weapon_1,
    ctrl_skill_action_1,
    ctrl_skill_action_2,
    ctrl_skill_action_3,
    ctrl_skill_action_4,
    ctrl_skill_action_5,
}
