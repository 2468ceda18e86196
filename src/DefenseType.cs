/*
 * Defense kinds a unit may have, with None as the zero default.
 */
using UnityEngine;

public enum DefenseType
{
	None,
	Shield,
	Fog,
	Air
}
