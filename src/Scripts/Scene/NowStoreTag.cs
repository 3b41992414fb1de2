/// <summary>
/// Store categories with fixed int values 0, 1 and 2.
/// </summary>
public enum NowStoreTag
{
    Fruit = 0,
    Knife = 1,
    Wall = 2
}
