/*
 * Serializable settings for one stage, plus a nested per-knife record, with no logic of their own.
 * On a new instance every number is 0 and every bool false, except targetSize, which starts at 1.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StageParameters
{
    public int order;

    public int knifeLeft;
    public int staticKnifeCount;
    public int space;
    public float targetSize = 1f;
    public int timer;
    public int extraKnife;
    public float extraKnifeTime;

    public float rotateSpeedMin;
    public float rotateSpeedMax;
    public float reverseTime;
    public float speedSwitchTime;
    public float showingTime;
    public float hidingTime;

    public bool shotTop;
    public int shotLight;
    public int shotReverse;
    public int shotSpeedChange;

    /// <summary>
    /// Starts as an empty list, so it is not null on a new instance; staticKnifeParam has no
    /// initializer and starts null.
    /// </summary>
    public List<int> angleList = new List<int>();

    public int coinQty;
    public int color;
    public int dir;
    public int MaxHeart;

    public int type;
    public int timeMode;
    public int sweepCount;
    public int editListCount;
    public int editMode;
    public int wallAppearTimes;
    public int wallDisappearTimes;
    public int firecrackerCount;
    public int target2Mode;
    public int realKnifeCount;
    public StaticKnifeParam[] staticKnifeParam;

    [System.Serializable]
    public class StaticKnifeParam
    {
        public int orientation;
        public float stopTime;
        public float speed;
        public int playerAmount;
    }
}
