/*
 * Controls one thrown knife. StartShot changes the shared rotation speed according to the stage
 * settings, may restart the tutorial shot hint, and tweens the knife through a wind-up rotation
 * into its travel toward the target, sometimes in slow motion on the last knife. OnTriggerEnter2D
 * detects contact with a knife already stuck in the target, passes both objects to the game model
 * and starts its fail coroutine at a spot above or below the target. State is shared through
 * static GameStatus fields and GameScene.model, and Start must have run before the landing
 * callback zeroes the collider offsets.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Knife : MonoBehaviour
{
    public int knifePokeOrder = 0;
    public bool isTopKnife = false;

    GhostSprites ghostSprites;
    PolygonCollider2D myPolygonCollider2D;
    /// <summary>
    /// Its offset is zeroed together with the knife's own collider when the knife lands.
    /// </summary>
    public PolygonCollider2D riskyPolygonCollider2D;

    public GameObject pokeEffectGroup;
    /// <summary>
    /// Set in Start only when pokeEffectGroup is assigned; PlayEffect needs it to be set.
    /// </summary>
    PokeEffect pokeEffect;

    /// <summary>
    /// Looked up on every access, so it follows the current stage order.
    /// </summary>
    private StageParameters nowParam
    {
        get
        {
            return OGTuner.stageParam[GameScene.model.nowStageOrder];
        }
    }

    void Start()
    {
        myPolygonCollider2D = GetComponent<PolygonCollider2D>();

        if (pokeEffectGroup != null)
        {
            pokeEffect = pokeEffectGroup.GetComponent<PokeEffect>();
        }
    }

    public void StartShot()
    {
        // Fetched at shot time rather than in Start; the ghost trail is enabled for the flight.
        ghostSprites = GetComponent<GhostSprites>();
        ghostSprites.enabled = true;

        //if target needing shotReverse
        if (nowParam.shotReverse == 1)
        {
            // A shotReverse stage reverses the spin direction on every shot.
            GameStatus.nowRotateSpeed *= -1;
        }

        //if target can shotSpeedChange
        if (OGTuner.stageParam[GameScene.model.nowStageOrder].shotSpeedChange == 1)
        {
            // Toggles between max and min magnitude while keeping the current direction: with
            // speed -200, max 200 and min 50, speed becomes -50, and the next shot makes it -200.
            if (Mathf.Abs(GameStatus.nowRotateSpeed) == Mathf.Abs(GameStatus.nowRotateMaxSpeed))
            {
                if ((GameStatus.nowRotateSpeed > 0 && GameStatus.nowRotateMinSpeed > 0) || (GameStatus.nowRotateSpeed < 0 && GameStatus.nowRotateMinSpeed < 0))
                {
                    GameStatus.nowRotateSpeed = GameStatus.nowRotateMinSpeed;
                }
                else
                {
                    GameStatus.nowRotateSpeed = -GameStatus.nowRotateMinSpeed;
                }
            }
            else
            {
                if ((GameStatus.nowRotateSpeed > 0 && GameStatus.nowRotateMaxSpeed > 0) || (GameStatus.nowRotateSpeed < 0 && GameStatus.nowRotateMaxSpeed < 0))
                {
                    GameStatus.nowRotateSpeed = GameStatus.nowRotateMaxSpeed;
                }
                else
                {
                    GameStatus.nowRotateSpeed = -GameStatus.nowRotateMaxSpeed;
                }
            }
        }

        //If the stage need tutorial light and won't run out knife
        if (OGTuner.stageParam[GameScene.model.nowStageOrder].shotLight == 1 &&
            GameStatus.canShotLight)
        {
            // The hint coroutine is stopped and the tweens on its shadow clones and Player-tagged
            // children are cancelled, so it restarts from the beginning.
            GameScene.main.StopCoroutine("ShotShow");
            foreach (Transform obj1 in GameScene.view.targetGroup.shadowImgGroup.transform)
            {
                if (obj1.name == "Knife Shadow(Clone)")
                {
                    LeanTween.cancel(obj1.gameObject);
                }
            }

            foreach (Transform obj2 in GameScene.view.targetGroup.rotateTransform)
            {
                if (obj2.tag == "Player")
                {
                    LeanTween.cancel(obj2.gameObject);
                }
            }

            GameScene.main.StartCoroutine("ShotShow");
        }

        // With no knives left there is a one-in-three chance of slow motion, since Range(0, 3)
        // returns 0, 1 or 2.
        bool isSlow = GameStatus.nowKnifeLeft == 0 && UnityEngine.Random.Range(0, 3) == 0;
        // The knife winds up to 120° in a quarter of the shot time, then rotates back to 0 while
        // moving to y = 120 - 170 × targetSize, which is -50 for size 1.
        LeanTween.rotateZ(gameObject, 120, GameStatus.nowShotTime * 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            if (isSlow && !GameStatus.isFail)
            {
                // Slow motion is skipped if the shot has already failed, but the landing callback
                // still restores timeScale whenever isSlow is set.
                Time.timeScale = 0.1f;
                ghostSprites.enabled = false;
            }

            LeanTween.rotateZ(gameObject, 0, GameStatus.nowShotTime).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocalY(gameObject, 120 - 170 * nowParam.targetSize, GameStatus.nowShotTime).setOnComplete(() => 
            {
                // Offsets are reset once the knife arrives.
                myPolygonCollider2D.offset = Vector2.zero;
                riskyPolygonCollider2D.offset = Vector2.zero;

                if (isSlow)
                {
                    Time.timeScale = 1.0f;
                }
            });
        });
    }

    public void PlayEffect()
    {
        pokeEffect.PlayEffect();
    }

    void OnTriggerEnter2D(Collider2D obj)
    {
        // Judging happens only while it is enabled and no fail or share-photo screen is active.
        if (GameStatus.canJudge &&
            !GameStatus.isFail &&
            !GameStatus.isSharePhotoShowing)
        {
            var tObj = obj.gameObject;

            // Only contact with a stuck knife, named "Player Static" and tagged Player, counts.
            if (tObj.name == "Player Static" && tObj.tag == "Player")
            {
                //clear ease effect
                if (nowParam.showingTime != 0)
                {
                    tObj.GetComponent<SpriteRenderer>().color = Color.white;
                    gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                }

                //stop future judging the same trigger event
                tObj.tag = "Untagged";
                // Untagging both objects keeps the same pair from triggering again.
                gameObject.tag = "Untagged";

                //for others script
                GameScene.model.touchPlayer[0] = gameObject;
                GameScene.model.touchPlayer[1] = tObj;

                if (!GameStatus.isSuccess &&
                    !GameStatus.isFail)
                {
                    // Cancelling both knives' tweens freezes them at the point of contact.
                    LeanTween.cancel(GameScene.model.touchPlayer[0]);
                    LeanTween.cancel(GameScene.model.touchPlayer[1]);

                    Vector3 _oriPos = transform.position;
                    // A hit above world y = 0 sets isTopFail, and nothing here clears it.
                    if (_oriPos.y > 0)
                    {
                        GameStatus.isTopFail = true;
                    }

                    if (GameStatus.isTopFail)
                    {
                        // The fail position is offset from the target by fixFailY scaled by
                        // targetSize: below the target for a top fail, above it otherwise.
                        GameScene.model.StartCoroutine("FailIE", new Vector3(GameScene.view.targetGroup.self.transform.localPosition.x, GameScene.view.targetGroup.self.transform.localPosition.y - GameModel.fixFailY * nowParam.targetSize, GameScene.view.targetGroup.self.transform.localPosition.z));
                    }
                    else
                    {
                        GameScene.model.StartCoroutine("FailIE", new Vector3(GameScene.view.targetGroup.self.transform.localPosition.x, GameScene.view.targetGroup.self.transform.localPosition.y + GameModel.fixFailY * nowParam.targetSize, GameScene.view.targetGroup.self.transform.localPosition.z));
                    }
                }
            }
        }
    }
}
