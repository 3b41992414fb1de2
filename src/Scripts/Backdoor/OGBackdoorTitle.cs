/*
 * Clicking a title flips every object in its m_objs list between active and inactive, collapsing
 * or expanding that group.
 */
using System.Collections.Generic;
using UnityEngine;

public class OGBackdoorTitleScript : MonoBehaviour {
    public List<GameObject> m_objs;

    public void OnTitleClick() {
        if (m_objs != null && m_objs.Count > 0) {
            foreach(GameObject obj in m_objs) {
                obj.SetActive(!obj.activeSelf);
            }
        }
    }
}
