/// <summary>
/// Eight places in order, EARLY3 through NEXT4; CUR has value 3.
/// </summary>
public enum StageNumPlace
{
    EARLY3,
    EARLY2,
    EARLY,
    CUR,
    NEXT,
    NEXT2,
    NEXT3,
    NEXT4
}
