// Stand-in for Fabric and Crashlytics (FabricInit, CrashlyticsInit components and Fabric.Initialize): they record that they ran.
using UnityEngine;

namespace Fabric.Internal
{
	public class FabricInit : MonoBehaviour
	{
		public static bool Started { get; private set; }

		void Awake()
		{
			Started = true;
			Debug.Log("[Fabric] FabricInit on " + gameObject.name);
		}
	}
}

namespace Fabric.Internal.Crashlytics
{
	public class CrashlyticsInit : MonoBehaviour
	{
		public static bool Started { get; private set; }

		void Awake()
		{
			Started = true;
			Debug.Log("[Fabric] Crashlytics on " + gameObject.name);
		}
	}
}

namespace Fabric.Runtime
{
	public class Fabric
	{
		public static bool Initialized { get; private set; }

		public static void Initialize()
		{
			Initialized = true;
			Debug.Log("[Fabric] initialized");
		}
	}
}
