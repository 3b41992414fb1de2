/*
 * Handles a knife striking the target. The 2D trigger stops the knife's tweens and hands it to
 * OnKnifePoke. While the round is neither won nor lost, OnKnifePoke applies the current stage's
 * gimmicks, pins the knife to the rotating group and counts it. Reaching the stage's knifeLeft
 * count starts the model's success routine.
 */
using UnityEngine;
public class Target : MonoBehaviour
{
    private StageParameters nowParam => OGTuner.stageParam[GameScene.model.nowStageOrder];

    void OnTriggerEnter2D(Collider2D knife)
    {
        GameStatus.canJudge = true;

        // Cancelling the knife's tweens first stops its flight before it is reparented.
        LeanTween.cancel(knife.gameObject);

        OnKnifePoke(knife.gameObject);
    }


    void OnKnifePoke(GameObject knife)
    {
        if (!GameStatus.isSuccess && !GameStatus.isFail)
        {
            #region 기믹 로직
            #region  기믹 변수설정
            // A gimmick value of 2 switches each effect on: reversing spin, toggling speed, or
            // restarting the shot show.
            switch (nowParam.shotReverse)
            {
                case 2:
                    MainGame.nowRotateSpeed *= -1;
                    break;
            }
            switch (nowParam.shotSpeedChange)
            {
                case 2:

                    // Toggles between max and min speed magnitude while keeping the spin
                    // direction. At -5, with max 5 and min 2, the speed is at max and differs in
                    // sign from min, so it becomes -2; the next hit turns -2 into -5.
                    if(Mathf.Abs(GameStatus.nowRotateSpeed) == Mathf.Abs(GameStatus.nowRotateMaxSpeed))
                    {
                        if((GameStatus.nowRotateSpeed > 0 && GameStatus.nowRotateMinSpeed > 0) || (GameStatus.nowRotateSpeed < 0 && GameStatus.nowRotateMinSpeed < 0))
                        {
                            GameStatus.nowRotateSpeed = GameStatus.nowRotateMinSpeed;
                        }
                        else
                        {
                            GameStatus.nowRotateSpeed = -GameStatus.nowRotateMinSpeed;
                        }
                    }
                    else if ((GameStatus.nowRotateSpeed > 0 && GameStatus.nowRotateMaxSpeed > 0) || (GameStatus.nowRotateSpeed < 0 && GameStatus.nowRotateMaxSpeed < 0))
                    {
                        GameStatus.nowRotateSpeed = GameStatus.nowRotateMaxSpeed;
                    }
                    else
                    {
                        GameStatus.nowRotateSpeed = -GameStatus.nowRotateMaxSpeed;
                    }
                    break;
            }

            // The coroutine is stopped and the tweens on shadows and pinned knives are cancelled,
            // so that the show restarts from the beginning.
            if (nowParam.shotLight == 2)
            {
                GameScene.main.StopCoroutine("ShotShow");

                foreach (Transform t in GameScene.view.targetGroup.shadowImgGroup.transform)
                {
                    if (t.name == "Knife Shadow(Clone)") LeanTween.cancel(t.gameObject);
                }

                foreach (Transform k in GameScene.view.targetGroup.rotateTransform)
                {
                    if (k.tag == "Player") LeanTween.cancel(k.gameObject);
                }
                GameScene.main.StartCoroutine("ShotShow");
            }
            #endregion

            // The knife moves to layer 10 and its close collider to layer 8, and its ghost trail
            // is removed.
            knife.layer = 10;
            knife.transform.Find("CloseColider").gameObject.layer = 8;
            Destroy(knife.GetComponent<GhostSprites>());
            GameMgr.Instance.Audios.PlaySfx(GameMgr.Instance.Audios.Poke);

            // Regular knives count toward the goal and bounce the target from y 300 to 330 and
            // back once over 0.05 seconds; the top knife is only turned 180 degrees.
            if (!knife.GetComponent<Knife>().isTopKnife)
            {
                GameStatus.nowKnifePoked++;
                LeanTween.cancel(GameScene.view.targetGroup.self);
                GameScene.view.targetGroup.self.transform.localPosition = new Vector3(0f, 300f, 0f);
                LeanTween.moveLocalY(GameScene.view.targetGroup.self, 330f, 0.05f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
            }
            else
            {
                knife.transform.eulerAngles = new Vector3(0f, 0f, 180f);
            }
            
            // A top knife takes the current count without raising it.
            knife.GetComponent<Knife>().knifePokeOrder = GameStatus.nowKnifePoked;
            // Parented to the rotating transform, the knife turns with the target; the Player tag
            // lets the shot show's loop find it.
            knife.transform.SetParent(GameScene.view.targetGroup.rotateTransform);
            knife.gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero; 
            knife.gameObject.GetComponent<PolygonCollider2D>().isTrigger = true; 
            knife.gameObject.name = "Player Static";
            knife.gameObject.tag = "Player";

            GameScene.model.SetKnifeShadow(knife);

            // Only a counted knife can finish the stage.
            if (GameStatus.nowKnifePoked == nowParam.knifeLeft && !knife.GetComponent<Knife>().isTopKnife)
            {
                GameScene.model.StartCoroutine("SuccessIE", true);
            }

            if(TechMgr.Datastore.GameDb.highestStageOrderStay >= OGTuner.globalParam.GiftShowFromStageNum + 1)
            {
                GiftMgr.instance.giftBarAddCount++;
            }
            
            knife.GetComponent<Knife>().PlayEffect();

            // Cleared last, because the checks above read it.
            knife.GetComponent<Knife>().isTopKnife = false;
            #endregion
        }
    }
}
