// Stand-in for tolua's LuaInterface on KeraLua. A Lua error raised in C# jumps over managed frames, so
// toluaL_exception returns the message and RegFunction's Lua wrapper raises it.
using System;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

	public class LuaState
	{
		private Lua lua = new Lua();

		/// <summary>
		/// The name argument is ignored in this stub, unlike tolua, which registers the class under
		/// that name; here a class exists only as a registry metatable keyed by the type's full
		/// name.
		/// </summary>
		public void BeginClass(Type type, Type baseType, string name)
		{
			lua.NewMetaTable(type.FullName);
			lua.PushCopy(-1);
			lua.SetField(-2, "__index");
			lua.SetMetaTable(baseType.FullName);
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			KeraLua.LuaFunction function = new KeraLua.LuaFunction(func);
			// Kept alive for Lua.
			GCHandle.Alloc(function);
			lua.LoadString("local f = ... return function(...) local r, e = f(...) if e then error(e, 2) end return r end");
			lua.PushCFunction(function);
			lua.Call(1, 1);
			lua.SetField(-2, name);
		}

		public void EndClass()
		{
			lua.Pop(1);
		}

		public object this[string name]
		{
			get
			{
				lua.GetGlobal(name);
				object o = ToLua.ToObject(lua.Handle, -1);
				lua.Pop(1);
				return o;
			}
			set
			{
				ToLua.Push(lua, value);
				lua.SetGlobal(name);
			}
		}

		public void DoFile(string fileName)
		{
			if (lua.DoFile(fileName))
			{
				throw new Exception(lua.ToString(-1));
			}
		}
	}

	public class LuaFunction
	{
		public Lua lua;
		public int reference;

		public void Call(object arg = null)
		{
			lua.RawGetInteger(LuaRegistry.Index, reference);
			ToLua.Push(lua, arg);
			if (lua.PCall(1, 0, 0) != LuaStatus.OK)
			{
				string message = lua.ToString(-1);
				lua.Pop(1);
				throw new Exception(message);
			}
		}
	}

	public static class ToLua
	{
		public static void CheckArgsCount(IntPtr L, int count)
		{
			if (Lua.FromIntPtr(L).GetTop() != count)
			{
				throw new ArgumentException("expected " + count + " arguments");
			}
		}

		public static object CheckObject<T>(IntPtr L, int index)
		{
			object o = ToObject(L, index);
			Check(o is T, index, typeof(T).Name);
			return o;
		}

		public static string CheckString(IntPtr L, int index)
		{
			Check(Lua.FromIntPtr(L).IsString(index), index, "string");
			return Lua.FromIntPtr(L).ToString(index);
		}

		public static LuaFunction CheckLuaFunction(IntPtr L, int index)
		{
			Lua lua = Lua.FromIntPtr(L);
			Check(lua.IsFunction(index), index, "function");
			lua.PushCopy(index);
			return new LuaFunction { lua = lua.MainThread, reference = lua.Ref(LuaRegistry.Index) };
		}

		public static Delegate CheckDelegate<T>(IntPtr L, int index)
		{
			return Delegate.CreateDelegate(typeof(T), CheckLuaFunction(L, index), typeof(LuaFunction).GetMethod("Call"));
		}

		public static void Check(bool ok, int index, string expected)
		{
			if (!ok)
			{
				throw new ArgumentException("bad argument #" + index + " (" + expected + " expected)");
			}
		}

		public static object ToObject(IntPtr L, int index)
		{
			Lua lua = Lua.FromIntPtr(L);
			return lua.Type(index) == LuaType.UserData ? GCHandle.FromIntPtr(Marshal.ReadIntPtr(lua.ToUserData(index))).Target : null;
		}

		public static void Push(Lua lua, object o)
		{
			if (o == null)
			{
				lua.PushNil();
				return;
			}
			Marshal.WriteIntPtr(lua.NewUserData(IntPtr.Size), GCHandle.ToIntPtr(GCHandle.Alloc(o)));
			lua.SetMetaTable(o.GetType().FullName);
		}

		public static int op_ToString(IntPtr L)
		{
			Lua.FromIntPtr(L).PushString(ToObject(L, 1).ToString());
			return 1;
		}
	}

	public static class LuaDLL
	{
		public static double luaL_checknumber(IntPtr L, int index)
		{
			ToLua.Check(Lua.FromIntPtr(L).IsNumber(index), index, "number");
			return Lua.FromIntPtr(L).ToNumber(index);
		}

		public static void lua_pushboolean(IntPtr L, bool b)
		{
			Lua.FromIntPtr(L).PushBoolean(b);
		}

		public static int toluaL_exception(IntPtr L, Exception e)
		{
			Lua lua = Lua.FromIntPtr(L);
			lua.PushNil();
			lua.PushString(e.Message);
			return 2;
		}
	}
}
