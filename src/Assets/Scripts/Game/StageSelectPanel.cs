/// <summary>
/// The stage select panel's boss stage: the first boss stage not yet passed (order from 0), or -1 when none is left.
/// </summary>
public static class StageSelectPanel
{
    public static int bossStageOrder
    {
        get
        {
            foreach (int bossStageNum in OGTuner.globalParam.BossShowInStageNumList)
            {
                if (bossStageNum - 1 >= TechMgr.Datastore.GameDb.highestStageOrderStay)
                {
                    return bossStageNum - 1;
                }
            }
            return -1;
        }
    }
}
