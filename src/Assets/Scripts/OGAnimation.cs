using System.Collections;
using UnityEngine;

/// <summary>
/// Shared animations.
/// </summary>
public class OGAnimation : Singleton<OGAnimation>
{
    /// <summary>
    /// Shakes an object around its place for sec seconds, value (world units) at most, then puts it back.
    /// </summary>
    /// <param name="isLock">lock the screen while shaking</param>
    public void Shake(GameObject obj, float value, float sec, bool isLock)
    {
        StartCoroutine(ShakeIE(obj, value, sec, isLock));
    }

    private IEnumerator ShakeIE(GameObject obj, float value, float sec, bool isLock)
    {
        if (isLock)
        {
            Scenes.ScreenLock(true);
        }

        Vector3 originPos = obj.transform.position;
        float time = 0f;
        while (time < sec && obj != null)
        {
            float power = value * (1f - time / sec);
            obj.transform.position = originPos + (Vector3)(Random.insideUnitCircle * power);
            yield return null;
            time += Time.deltaTime;
        }

        if (obj != null)
        {
            obj.transform.position = originPos;
        }

        if (isLock)
        {
            Scenes.ScreenLock(false);
        }
    }
}
