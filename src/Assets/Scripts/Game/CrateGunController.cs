using UnityEngine;

/// <summary>
/// The crate gun: pops in once, then moves to a point and sets the crates (children of the clock's cliff group) it is given.
/// </summary>
public class CrateGunController : MonoBehaviour
{
    public void DebutPlayGun()
    {
        gameObject.SetActive(true);
        // Any running tween is cancelled so the pop-in scale starts cleanly from zero.
        LeanTween.cancel(gameObject);
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Unlock);
    }

    /// <param name="crateRange">first and last crate order to set, or null for none</param>
    public void PlayGun(Vector2 position, int[] crateRange)
    {
        gameObject.SetActive(true);
        // Cancelled so an earlier move or pop-in does not fight the new move.
        LeanTween.cancel(gameObject);
        LeanTween.move(gameObject, position, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
        {
            // The shot sound plays on arrival even when no crates are given.
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Shot);
            if (crateRange == null)
            {
                return;
            }
            Transform cliffGroup = GameScene.view.clockGroup.cliffGroup.transform;
            // Only the first and last entries are read. The range is cut at the child count, e.g.
            // {2, 5} with 4 children turns on children 2 and 3.
            for (int i = crateRange[0]; i <= crateRange[crateRange.Length - 1] && i < cliffGroup.childCount; i++)
            {
                cliffGroup.GetChild(i).gameObject.SetActive(true);
            }
        });
    }
}
