// Stand-in for Firebase.Extensions (TaskExtension.ContinueWithOnMainThread): runs the continuation on the frame loop.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
	public static class TaskExtension
	{
		// Calls continuation on the main thread, in the first frame after the task has finished.
		public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
		{
			TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
			MainThreadRunner.Enqueue(() => task.IsCompleted, () =>
			{
				try
				{
					continuation(task);
					done.SetResult(true);
				}
				catch (Exception e)
				{
					done.SetException(e);
					Debug.LogException(e);
				}
			});
			return done.Task;
		}

		sealed class MainThreadRunner : MonoBehaviour
		{
			static MainThreadRunner runner;
			static readonly List<KeyValuePair<Func<bool>, Action>> pending = new List<KeyValuePair<Func<bool>, Action>>();

			internal static void Enqueue(Func<bool> ready, Action action)
			{
				if (runner == null)
				{
					GameObject host = new GameObject("~FirebaseMainThread");
					DontDestroyOnLoad(host);
					runner = host.AddComponent<MainThreadRunner>();
				}
				pending.Add(new KeyValuePair<Func<bool>, Action>(ready, action));
			}

			void Update()
			{
				foreach (KeyValuePair<Func<bool>, Action> p in pending.ToArray())
				{
					if (!p.Key()) continue;
					pending.Remove(p);
					p.Value();
				}
			}
		}
	}
}
