/*
 * Runs queued work on one background thread and hands the resulting callbacks back to whoever
 * calls Update. AddEvent queues a job. Once Start has run, the worker takes each job, builds
 * NotiData from the event's fields as they are at that moment, and queues the callback on done.
 * Update drains done on the calling thread, so Lua callbacks run inside the frame loop and never
 * on the worker.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

public class ThreadEvent
{
	public string name;
	public object param;
}

public class NotiData
{
	public string evName;
	public object evParam;
}

namespace LuaFramework
{
	public class ThreadManager : Manager
	{
		private Thread thread;
		private BlockingCollection<Action> events = new BlockingCollection<Action>();
		private ConcurrentQueue<Action> done = new ConcurrentQueue<Action>();

		public void Start()
		{
			if (thread == null)
			{
				// A background thread lets the process exit while the worker still blocks waiting
				// for jobs.
				thread = new Thread(Work) { IsBackground = true };
				thread.Start();
			}
		}

		private void Work()
		{
			foreach (Action work in events.GetConsumingEnumerable())
			{
				work();
			}
		}

		public void AddEvent(ThreadEvent ev, Action<NotiData> func)
		{
			events.Add(() =>
			{
				NotiData data = new NotiData { evName = ev.name, evParam = ev.param };
				// Lua is not safe across threads: Update makes the call.
				done.Enqueue(() => func(data));
			});
		}

		public void Update()
		{
			while (done.TryDequeue(out Action callback))
			{
				callback();
			}
		}
	}
}
