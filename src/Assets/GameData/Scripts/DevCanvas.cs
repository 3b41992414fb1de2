/*
 * A developer-only panel that destroys itself at Start unless OGKey.IsDevMode is set. Its buttons
 * restart or clear the stage by starting GameScene.model coroutines by name.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DevCanvas : MonoBehaviour
{
    public Text consoleText;
    WaitForSeconds waitSecond = new WaitForSeconds(1);

    int stageFailCount;
    int StageTime
    {
        set { stageTime = value; }
        get { return stageTime; }
    }
    int stageTime;
    int nowRotateSpeed;

    void Start()
    {
        // Outside dev mode the whole object is destroyed, so none of its buttons remain.
        if (!OGKey.IsDevMode)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Polls once a second, copying the current stage's fail count and MainGame.nowRotateSpeed,
    /// truncated to int, into the fields above when they differ.
    /// </summary>
    IEnumerator ConsoleUpdate()
    {
        while (true)
        {
            if (stageFailCount != GameStatus.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].failCount)
            {
                stageFailCount = GameStatus.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].failCount;
            }
            if (nowRotateSpeed != (int)MainGame.nowRotateSpeed)
            {
                nowRotateSpeed = (int)MainGame.nowRotateSpeed;
            }
            yield return waitSecond;
        }
    }

    public void OnTestBtnDown()
    {
        // NewStage is started with true and the held coin count is cleared; OnTestBtn2Down does
        // exactly the same.
        GameScene.model.StartCoroutine("NewStage", true);
        GameScene.model.coinHoldCount = 0;
    }

    public void OnBtnDown()
    {
    }

    public void OnClearBtnDown()
    {
        // SuccessIE is started by name with true as its argument.
        GameScene.model.StartCoroutine("SuccessIE", true);
    }

    public void OnTestBtn2Down()
    {
        GameScene.model.StartCoroutine("NewStage", true);
        GameScene.model.coinHoldCount = 0;
    }
}
