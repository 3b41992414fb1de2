/// <summary>
/// Four directions; KnifeShooter casts its int orientation to these, 0 to 3.
/// </summary>
public enum Direction
{
    l,
    r,
    u,
    d
}
