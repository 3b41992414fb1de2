/*
 * On Awake, initializes the tech manager first and then the game manager.
 */
using UnityEngine;

public class OGRoot : MonoBehaviour {

	void Awake () {
        Singleton<TechMgr>.Instance.Init();
        Singleton<GameMgr>.Instance.Init();
    }
}
