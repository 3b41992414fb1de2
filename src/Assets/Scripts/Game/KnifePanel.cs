using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The knife count panel: one bubble per knife left in the set.
/// </summary>
public class KnifePanel : MonoBehaviour
{
    public List<GameObject> bubbleList;

    private int _knifeCount;
    private int _usedCount;

    public void Init(int knifeCount, int usedCount)
    {
        _knifeCount = knifeCount;
        _usedCount = usedCount;
    }

    public void BubbleActiveByset()
    {
        for (int i = 0; i < bubbleList.Count; i++)
        {
            bubbleList[i].SetActive(i < _knifeCount - _usedCount);
        }
    }
}
