/// <summary>
/// Shared tuning values: screen size in pixels, flashlight radius, distance and energy limits, and
/// the boss injury time in seconds.
/// </summary>
public static class Constants
{
    public static readonly Godot.Vector2 ScreenSize = new Godot.Vector2(256, 192);
    /// <summary>
    /// (128, 96); DeathScreen adds it to turn camera-relative positions into screen positions.
    /// </summary>
    public static readonly Godot.Vector2 HalfScreenSize = ScreenSize / 2;
    public const float MaxFlashlightRadius = 32;
    public const float MinFlashlightRadius = 8;
    public const float MaxFlashlightDistance = 96;
    public const float MinFlashlightDistance = 16;
    public const float MaxFlashlightEnergy = 100;
    public const float FlashlightEnergyPerCharge = 40;
    public const float FlashlightDischargeModifier = 10;

    public const float BossInjureTimeout = 0.5f;
}
