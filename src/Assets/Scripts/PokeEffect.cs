/*
 * Plays a short line burst. The first two lines grow to full height over 0.1 s, then the third and
 * fourth are turned by the fixed angle, the first two shrink back, and the object deactivates
 * itself.
 */
using UnityEngine;

public class PokeEffect : MonoBehaviour {
  public GameObject[] lineObjArray;

  /// <summary>
  /// Applied to the third and fourth lines partway through.
  /// </summary>
  private Vector3 knifeEffectLocalEulerAngles = new Vector3(0, 0, 180);

  public void PlayEffect() {
    LeanTween.scaleY(lineObjArray[0], 1f, 0.1f).setEase(LeanTweenType.easeInSine);
    LeanTween.scaleY(lineObjArray[1], 1f, 0.1f).setEase(LeanTweenType.easeInSine)
        .setOnComplete(()=>{
      lineObjArray[2].transform.localEulerAngles = knifeEffectLocalEulerAngles;
      lineObjArray[3].transform.localEulerAngles = knifeEffectLocalEulerAngles;

      LeanTween.scaleY(lineObjArray[0], 0, 0.1f).setEase(LeanTweenType.easeOutSine);
      LeanTween.scaleY(lineObjArray[1], 0, 0.1f).setEase(LeanTweenType.easeInSine)
          .setOnComplete(()=>{
        this.gameObject.SetActive(false);
      });
    });
  }
}
