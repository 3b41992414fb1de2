// Stand-in for the platform store behind Unity IAP (UnityEngine.Purchasing): answers unpaid unless a test marks a product paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable
	}

	// The store the app buys from; answers on a later frame.
	public static class Store
	{
		// Frames the store takes to answer.
		const int AnswerFrames = 2;

		static readonly Dictionary<string, ProductType> paid = new Dictionary<string, ProductType>();

		// Buys productId: onDone(true, null) if it has been paid, else onDone(false, "Purchase failed: payment declined").
		public static void Purchase(string productId, Action<bool, string> onDone)
		{
			Debug.Log("[Store] purchase " + productId);
			Later.Frames(AnswerFrames, () =>
			{
				ProductType type = ProductType.Consumable;
				bool ok = productId != null && paid.TryGetValue(productId, out type);
				if (ok && type == ProductType.Consumable) paid.Remove(productId);
				Debug.Log("[Store] purchase " + productId + (ok ? ": paid" : ": failed, payment declined"));
				if (onDone != null) onDone(ok, ok ? null : "Purchase failed: payment declined");
			});
		}

		// Restores the account's paid non-consumables: onDone(true, their ids), empty when none is paid.
		public static void Restore(Action<bool, List<string>> onDone)
		{
			Debug.Log("[Store] restore");
			Later.Frames(AnswerFrames, () =>
			{
				List<string> restored = new List<string>();
				foreach (KeyValuePair<string, ProductType> p in paid)
					if (p.Value != ProductType.Consumable) restored.Add(p.Key);
				Debug.Log("[Store] restored " + restored.Count + " product(s)");
				if (onDone != null) onDone(true, restored);
			});
		}

		// For tests only: the player has paid for productId; the next purchase of it succeeds (a consumable once; others stay paid and restorable).
		public static void MarkPaid(string productId, ProductType type = ProductType.NonConsumable)
		{
			paid[productId] = type;
		}

		// For tests only: forgets every payment.
		public static void Clear()
		{
			paid.Clear();
		}
	}
}
