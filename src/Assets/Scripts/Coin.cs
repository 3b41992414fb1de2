/*
 * Handles a collectible coin: touching its trigger flies it to coinImgTrans, fades it and counts
 * it for the scene model, but if the game fails first it falls as a physics body and fades away.
 * Each collision plays a fall sound that gets quieter with every bounce.
 */
using System.Collections;
using UnityEngine;

public class Coin : MonoBehaviour {

    private float volume = 1f;//set sfx beat volume

    private void OnTriggerEnter2D(Collider2D other) {
        GetComponent<PolygonCollider2D>().enabled = false;
		StartCoroutine("GetCoin");
    }

    private void OnCollisionEnter2D(Collision2D col){
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinFall, "volume", volume);
        // With coinFallVolumeReduce at 0.5, successive hits play at 1, 0.5, 0.25 and so on.
        volume *= Singleton<GameMgr>.Instance.Audios.coinFallVolumeReduce;
    }

    IEnumerator GetCoin() {
        Transform originParent = transform.parent;
        transform.SetParent(GameScene.view.coinTempGroup);
        LeanTween.move(gameObject, GameScene.view.coinImgTrans.position, 0.4f).setEase(LeanTweenType.easeOutCubic);
        LeanTween.scale(gameObject, new Vector3(gameObject.transform.localScale.x * 1.6f, gameObject.transform.localScale.x * 1.6f, 1f), 0.4f).setEase(LeanTweenType.easeOutCubic);
        LeanTween.alpha(gameObject, 0f, 0.4f).setEase(LeanTweenType.easeInExpo).setOnComplete(() => {
            gameObject.SetActive(false);
            // Queues this coin and starts the model's collect routine only when one is not already
            // running, so quick pickups share one run.
            ++GameScene.model.getCoinWaitCount;
            if (!GameScene.model.isGettingCoin) {
                GameScene.model.StartCoroutine("GetCoinActionIE", true);
            }
        });

        // 게임 실패했으면 대기 해제
        yield return new WaitUntil(() => { return GameStatus.isFail; });

        // Unity stops this coroutine once the fade deactivates the coin, so the fall below runs
        // only if failure comes before that 0.4 s fade ends.
        yield return new WaitForSeconds(0.1f);
        LeanTween.cancel(gameObject);
        GetComponent<SpriteRenderer>().sortingOrder = 6;
        gameObject.GetComponent<SpriteRenderer>().color = Color.white;
        transform.eulerAngles = new Vector3(0, 0, Random.Range(20f, 30f));
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        LeanTween.delayedCall(gameObject, 0.6f, () => {
            GetComponent<PolygonCollider2D>().enabled = true;
        });

        LeanTween.delayedCall(gameObject, 1.5f, () => {
            LeanTween.alpha(gameObject, 0f, 0.5f).setEase(LeanTweenType.easeInSine).setOnComplete(() => {
                gameObject.SetActive(false);
            });
        });

        transform.SetParent(originParent);
    }//GetCoin
}
