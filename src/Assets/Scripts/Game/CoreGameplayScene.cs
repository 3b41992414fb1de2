/// <summary>
/// Whether the player's taps are taken in the core gameplay (off while a reward or coin animation runs).
/// </summary>
public static class CoreGameplayScene
{
    public static bool isControllable = true;
}
