// Plain stand-in for the Unity engine, with a player that plays Main: dotnet run -- SCRIPT FRAMES
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
	}

	public class MonoBehaviour : Object
	{
	}

	public static class Time
	{
		public static float deltaTime = 0.02f;
	}

	public static class Player
	{
		public static void Main(string[] args)
		{
			LuaFramework.Main main = new LuaFramework.Main { scriptPath = args[0] };
			main.Start();
			for (int i = 0; i < int.Parse(args[1]); i++)
			{
				Thread.Sleep(20);
				main.Update();
			}
		}
	}
}
