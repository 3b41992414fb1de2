/// <summary>
/// Stage kinds; normal is the default value 0, time is 1.
/// </summary>
public enum StageType
{
    normal,
    time
}
