/// <summary>
/// Count-down of a time stage: from time, minus interval every second; mode 0 only shows it, other modes fail the stage when it ends.
/// </summary>
public class TimeParameters
{
    public int time;
    public int interval;
    public int mode;

    public TimeParameters(int time, int interval, int mode)
    {
        this.time = time;
        this.interval = interval;
        this.mode = mode;
    }
}
