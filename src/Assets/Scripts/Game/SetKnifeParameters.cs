/// <summary>
/// How many knives are set into the target, and at which angle the first one stands.
/// </summary>
public class SetKnifeParameters
{
    public int knifeCount;
    public int startAngle;

    public SetKnifeParameters(int knifeCount, int startAngle)
    {
        this.knifeCount = knifeCount;
        this.startAngle = startAngle;
    }
}
