public enum ItemEffectType
{
    /// <summary>
    /// None 0, StaminaAdd 1, ReagueStaminaAdd 2, VehicleResource 3, MaterialVehicleAllCategory01 4 (vehicle material).
    /// </summary>
    None,
    StaminaAdd,
    ReagueStaminaAdd,
    VehicleResource,
    MaterialVehicleAllCategory01,
}
