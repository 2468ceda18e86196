/// <summary>
/// Tutorial flag keys, numbered 1 to 3, and their OFF 0 and ON 1 values.
/// </summary>
public enum TutorialFlagKey
{
    SummonLevelUp    = 1,
    SummonRankUp     = 2,
    SummonLimitBreak = 3,
}

public enum TutorialFlagValue
{
    OFF = 0,
    ON  = 1,
}
