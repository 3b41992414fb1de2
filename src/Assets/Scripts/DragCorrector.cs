/*
 * Scales the EventSystem drag threshold by screen density.
 */
using UnityEngine;

public class DragCorrector : MonoBehaviour {

	public int dragTH;
	public int baseTH = 6;
	public int basePPI = 210;
	
	void Start () {
		// Integer math: at 420 dpi, 6 * 420 / 210 = 12 pixels; an unreported dpi of 0 gives 0.
		dragTH = baseTH * (int)Screen.dpi / basePPI;

		UnityEngine.EventSystems.EventSystem system = GetComponent<UnityEngine.EventSystems.EventSystem>();
		if(system) {
		 	system.pixelDragThreshold = dragTH;
		}
	}

}
