/// <summary>
/// Holds analytics event and parameter names and the tutorial lines shown during play. The fields
/// are static but not readonly, so any code can reassign them.
/// </summary>
public static class StringConst
{
    public static string NdEventLevelWin = "Level_Win";
    public static string FirebaseEventParameterLevelOrder = "Level_Order";

    public static string[] TutorialText =
    {
        "Tap to throw the knife",
        "Hit the fruit, not the knives",
        "Nice! Keep going",
        "Throw all the knives to clear the level",
        "Grab the coins with your knife",
    };

    public static string[] FirstTutorialText =
    {
        "Tap anywhere to throw",
        "Wait for a gap, then tap",
        "Great throw!",
        "You got it!",
    };
}
