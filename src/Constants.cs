/// <summary>
/// Shared tuning constants: horizontal force and speed cap, gravity, a platform height ratio, a
/// platform count and tween durations in seconds.
/// </summary>
public class Constants
{
    public const float yPosPlatformRatio = 0.2f;
    public const float X_velocityForceAxis = 300;
    public const float yGravity = 0;
    public const float X_VelocityMax = 1000;
    public const float playerAnimTime = 0.5f;
    public const float platformAnimTime = 0.3f;
    public const int minPLatformUpAlwaysAvailable = 2;
    public const float backgroundAnimTime = 0.5f;
}
