public enum ItemEffectType
{
    /// <summary>
    /// None 0, StaminaAdd 1, ReagueStaminaAdd 2, VehicleResource 3.
    /// </summary>
    None,
    StaminaAdd,
    ReagueStaminaAdd,
    VehicleResource,
}
