/*
 * Unit animation kinds, including two special attack variants, None at zero.
 */
using UnityEngine;

public enum UnitAnimationType
{
	None,

	Wait,
    Move,
    Moveback,

	Attack,
	SpecialAttack1,
	SpecialAttack2,

	Damage,
	Die,
    Win,
}
