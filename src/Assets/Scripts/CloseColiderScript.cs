/*
 * When a collider whose parent is on layer 10 enters, it restarts the scene's
 * ButtonActionCoroutine, provided the game hasn't failed and fewer knives remain than the stage's
 * knifeLeft.
 */
using UnityEngine;

public class CloseColiderScript : MonoBehaviour {

    private void OnTriggerEnter2D(Collider2D obj) {
        if(GameStatus.nowKnifeLeft < OGTuner.stageParam[TechMgr.Datastore.GameDb.nowStageOrder].knifeLeft && !GameStatus.isFail && obj.transform.parent.gameObject.layer == 10) {
			GameScene.model.StopCoroutine("ButtonActionCoroutine");
			GameScene.model.StartCoroutine("ButtonActionCoroutine");
        }
    }
}
