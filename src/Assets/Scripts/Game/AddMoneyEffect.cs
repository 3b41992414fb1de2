using UnityEngine;

/// <summary>
/// A popped item that pays coinPt coins when it appears.
/// </summary>
public class AddMoneyEffect : MonoBehaviour
{
    public int coinPt;

    void Start()
    {
        if (coinPt <= 0)
        {
            return;
        }
        GameScene.model.getCoinWaitCount += coinPt;
        if (!GameScene.model.isGettingCoin)
        {
            GameScene.model.StartCoroutine("GetCoinActionIE", false);
        }
    }
}
