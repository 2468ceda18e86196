/*
 * Maps days to integers: Monday is 1 through Sunday 7, 0 means none, and 8 means both weekend
 * days.
 */
using UnityEngine;

public class GameWeek {

	public const int None = 0;
	public const int Monday = 1;
	public const int Tuesday = 2;
	public const int Wednesday = 3;
	public const int Thursday = 4;
	public const int Friday = 5;
	public const int Saturday = 6;
	public const int Sunday = 7;
	public const int SaturdayAndSunday = 8;

}
