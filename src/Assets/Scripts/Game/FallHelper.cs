using UnityEngine;

/// <summary>
/// Drops an object along a jump arc from one point to another, landing between the walls.
/// </summary>
public static class FallHelper
{
    public static void Drop(GameObject obj, Transform parent, Vector3 from, Vector2 to, float height, Transform[] walls, float time)
    {
        if (walls != null && walls.Length >= 2)
        {
            float minX = Mathf.Min(walls[0].position.x, walls[walls.Length - 1].position.x);
            float maxX = Mathf.Max(walls[0].position.x, walls[walls.Length - 1].position.x);
            to.x = Mathf.Clamp(to.x, minX, maxX);
        }

        obj.transform.SetParent(parent, true);
        obj.transform.position = from;
        LeanTween.value(obj, (float t) =>
        {
            Vector3 pos = Vector3.LerpUnclamped(from, to, t);
            pos.y += height * 4f * t * (1f - t);
            obj.transform.position = pos;
        }, 0f, 1f, time);
    }
}
