// Stand-in for Fabric and Crashlytics (FabricInit, CrashlyticsInit components and Fabric.Initialize): they log that they ran.
using UnityEngine;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
		void Awake()
		{
			Debug.Log("[Fabric] FabricInit on " + gameObject.name);
		}
	}
}

namespace Fabric.Internal.Crashlytics
{
	public class CrashlyticsInit : MonoBehaviour
	{
		void Awake()
		{
			Debug.Log("[Fabric] Crashlytics on " + gameObject.name);
		}
	}
}

namespace Fabric.Runtime
{
	public class Fabric
	{
		public static void Initialize()
		{
			Debug.Log("[Fabric] initialized");
		}
	}
}
