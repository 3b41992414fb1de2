/// <summary>
/// State of the AppLovin SDK start-up: how many times its initialization failed.
/// </summary>
public class ApplovinVoice
{
    /// <summary>
    /// One shared instance, created when the type is first used.
    /// </summary>
    public static ApplovinVoice instance = new ApplovinVoice();

    public int initializeFailTime;
}
