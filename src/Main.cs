/*
 * Start builds the Lua state, registers the manager wrappers, exposes both managers as Lua
 * globals, starts the worker thread and runs the script; each Update then ticks the timers and
 * delivers thread callbacks.
 */
using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
	public class Main : MonoBehaviour
	{
		public string scriptPath;
		public LuaState lua;
		public TimerManager timerManager;
		public ThreadManager threadManager;

		public void Start()
		{
			lua = new LuaState();
			timerManager = new TimerManager();
			threadManager = new ThreadManager();
			LuaFramework_TimerManagerWrap.Register(lua);
			LuaFramework_ThreadManagerWrap.Register(lua);
			lua["timerManager"] = timerManager;
			lua["threadManager"] = threadManager;
			threadManager.Start();
			lua.DoFile(scriptPath);
		}

		public void Update()
		{
			timerManager.Update();
			threadManager.Update();
		}
	}
}
