/*
 * Exposes a ThreadManager to Lua scripts. Register declares the class under its Manager base and
 * binds AddEvent, equality and string conversion. Each bound function reads its arguments from the
 * Lua stack, calls the managed object and returns the count of values it pushed.
 */
using System;
using LuaInterface;

public class LuaFramework_ThreadManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(LuaFramework.ThreadManager), typeof(Manager), null);
		L.RegFunction("AddEvent", new LuaCSFunction(LuaFramework_ThreadManagerWrap.AddEvent));
		L.RegFunction("__eq", new LuaCSFunction(LuaFramework_ThreadManagerWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddEvent(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LuaFramework.ThreadManager threadManager = (LuaFramework.ThreadManager)ToLua.CheckObject<LuaFramework.ThreadManager>(L, 1);
			ThreadEvent ev = (ThreadEvent)ToLua.CheckObject<ThreadEvent>(L, 2);
			// The third Lua argument must convert to an Action<NotiData>; the object arriving on
			// each event is passed to it.
			Action<NotiData> func = (Action<NotiData>)ToLua.CheckDelegate<Action<NotiData>>(L, 3);
			threadManager.AddEvent(ev, func);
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
			// ToObject is used rather than CheckObject, so nil operands reach the comparison as
			// null.
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			LuaDLL.lua_pushboolean(L, lhs == rhs);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}
}
