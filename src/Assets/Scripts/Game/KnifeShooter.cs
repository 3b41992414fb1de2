/*
 * Moves the object each unpaused frame along one axis, in local space, at speed units per second,
 * until stopTime seconds of flight pass; enabling it again restarts that clock.
 */
using UnityEngine;

/// <summary>
/// A knife that flies in along its orientation (Direction l/r/u/d) at its speed, and stops after stopTime seconds.
/// </summary>
public class KnifeShooter : MonoBehaviour
{
    [System.Serializable]
    public struct Parameters
    {
        public int orientation;
        public float stopTime;
        public float speed;
    }

    public Parameters parameters;

    private float _flyTime;

    void OnEnable()
    {
        _flyTime = 0f;
    }

    void Update()
    {
        // Paused frames neither move the knife nor count toward stopTime.
        if (GameStatus.isPause || _flyTime >= parameters.stopTime)
        {
            return;
        }
        _flyTime += Time.deltaTime;

        Vector3 dir;
        // Values 0, 1 and 2 map to l, r and u; 3 and any other int move down.
        switch ((Direction)parameters.orientation)
        {
            case Direction.l:
                dir = Vector3.left;
                break;
            case Direction.r:
                dir = Vector3.right;
                break;
            case Direction.u:
                dir = Vector3.up;
                break;
            default:
                dir = Vector3.down;
                break;
        }
        transform.localPosition += dir * parameters.speed * Time.deltaTime;
    }
}
