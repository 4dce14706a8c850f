/*
 * Keeps named repeating Lua timers. Each Update adds Time.deltaTime to every running timer and
 * calls its function once the sum reaches the interval. AddTimer with a name already in use
 * replaces that timer and restarts its count. StopTimer and StartTimer pause and resume a timer
 * without resetting its count, and they throw on unknown names.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
	public class TimerManager : Manager
	{
		private class Timer
		{
			public LuaFunction func;
			public float interval;
			public float elapsed;
			public bool stopped;
		}

		private Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

		public void AddTimer(string name, LuaFunction func, float interval)
		{
			timers[name] = new Timer { func = func, interval = interval };
		}

		public void RemoveTimer(string name)
		{
			timers.Remove(name);
		}

		public void StopTimer(string name)
		{
			timers[name].stopped = true;
		}

		public void StartTimer(string name)
		{
			timers[name].stopped = false;
		}

		public void Update()
		{
			// A copy, as callbacks may change the timers; one removed meanwhile is skipped.
			foreach (Timer timer in new List<Timer>(timers.Values))
			{
				// Stopped timers gain no time, because the addition comes after the checks. A
				// timer that an earlier callback in this Update replaced through AddTimer is
				// skipped as well.
				if (!timer.stopped && timers.ContainsValue(timer) && (timer.elapsed += Time.deltaTime) >= timer.interval)
				{
					// Subtracting rather than zeroing carries any overshoot into the next period.
					// With interval 0.1 and steps of 0.02, the timer fires on about every fifth
					// frame, though float rounding can shift a firing by a frame. It fires at most
					// once per Update.
					timer.elapsed -= timer.interval;
					timer.func.Call();
				}
			}
		}
	}
}
