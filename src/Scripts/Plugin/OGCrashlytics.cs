/*
 * Sets up crash reporting by cloning the "Fabric" prefab from Resources under this plugin's
 * object, ensuring its first two children carry the Fabric and Crashlytics init components, then
 * starting the Fabric runtime.
 */
using Fabric;
using UnityEngine;

public class OGCrashlytics : BasePlugin, IOGCrashlytics {	
	public OGCrashlytics () {
	}

	public override void Init () {
		GameObject go = UnityEngine.Object.Instantiate<GameObject> (Resources.Load<GameObject>("Fabric"), gameObject.transform);
		// "Fabric(Clone)" becomes "~Fabric".
		go.name = "~" + go.name.Replace ("(Clone)", string.Empty);
		
		if (go.transform.GetChild (0).GetComponent<Fabric.Internal.FabricInit> () == null) {
			go.transform.GetChild (0).gameObject.AddComponent<Fabric.Internal.FabricInit>();
		}
		
		if (go.transform.GetChild (1).GetComponent<Fabric.Internal.Crashlytics.CrashlyticsInit> () == null) {
			go.transform.GetChild (1).gameObject.AddComponent<Fabric.Internal.Crashlytics.CrashlyticsInit>();
		}
		
		Fabric.Runtime.Fabric.Initialize ();
	}
}
