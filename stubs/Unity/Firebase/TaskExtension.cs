// Stand-in for Firebase.Extensions (TaskExtension.ContinueWithOnMainThread): runs the continuation on the frame loop.
using System;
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
			Later.When(() => task.IsCompleted, () =>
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
	}
}
