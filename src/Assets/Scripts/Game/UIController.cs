/*
 * Sets the global time scale, so 0 stops scaled time and 1 restores normal speed.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    public void TimeScaleController(float timeScale)
    {
        Time.timeScale = timeScale;
    }
}
