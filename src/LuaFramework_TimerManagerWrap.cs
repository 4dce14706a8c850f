/*
 * Exposes a TimerManager to Lua so scripts can add, remove, stop and start named timers. Each
 * wrapper takes the manager as argument 1 and a timer name as argument 2. It forwards the call and
 * returns 0 because nothing is pushed back. Any exception is turned into a Lua error by
 * toluaL_exception instead of escaping into native code.
 */
using System;
using LuaInterface;

public class LuaFramework_TimerManagerWrap
{
	public static void Register(LuaState L)
	{
		// BeginClass must come before any RegFunction and EndClass after the last, or the
		// functions land outside the class table.
		L.BeginClass(typeof(LuaFramework.TimerManager), typeof(Manager), null);
		L.RegFunction("AddTimer", new LuaCSFunction(LuaFramework_TimerManagerWrap.AddTimer));
		L.RegFunction("RemoveTimer", new LuaCSFunction(LuaFramework_TimerManagerWrap.RemoveTimer));
		L.RegFunction("StopTimer", new LuaCSFunction(LuaFramework_TimerManagerWrap.StopTimer));
		L.RegFunction("StartTimer", new LuaCSFunction(LuaFramework_TimerManagerWrap.StartTimer));
		L.RegFunction("__eq", new LuaCSFunction(LuaFramework_TimerManagerWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddTimer(IntPtr L)
	{
		int result;
		try
		{
			// A call with the wrong number of arguments fails here, before the manager or any
			// argument is read.
			ToLua.CheckArgsCount(L, 4);
			LuaFramework.TimerManager timerManager = (LuaFramework.TimerManager)ToLua.CheckObject<LuaFramework.TimerManager>(L, 1);
			string name = ToLua.CheckString(L, 2);
			LuaFunction func = ToLua.CheckLuaFunction(L, 3);
			// luaL_checknumber raises a Lua error for a non-number; the double is narrowed to
			// float, so very precise intervals lose digits.
			float interval = (float)LuaDLL.luaL_checknumber(L, 4);
			timerManager.AddTimer(name, func, interval);
			// Zero tells Lua that no return values were pushed.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RemoveTimer(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LuaFramework.TimerManager timerManager = (LuaFramework.TimerManager)ToLua.CheckObject<LuaFramework.TimerManager>(L, 1);
			string name = ToLua.CheckString(L, 2);
			timerManager.RemoveTimer(name);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StopTimer(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LuaFramework.TimerManager timerManager = (LuaFramework.TimerManager)ToLua.CheckObject<LuaFramework.TimerManager>(L, 1);
			string name = ToLua.CheckString(L, 2);
			timerManager.StopTimer(name);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int StartTimer(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LuaFramework.TimerManager timerManager = (LuaFramework.TimerManager)ToLua.CheckObject<LuaFramework.TimerManager>(L, 1);
			string name = ToLua.CheckString(L, 2);
			timerManager.StartTimer(name);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// Casting to UnityEngine.Object makes == use Unity's overloaded equality. An operand
			// that is not a UnityEngine.Object throws InvalidCastException, which the catch turns
			// into a Lua error.
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			LuaDLL.lua_pushboolean(L, lhs == rhs);
			// The single pushed boolean is the result of the Lua == comparison.
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}
}
