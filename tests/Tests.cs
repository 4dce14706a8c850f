/*
 * xUnit tests that write Lua code to temp files and start Main on them. They step frames through
 * Update with the stub's fixed 0.02 s deltaTime, then run a follow-up script whose Lua asserts
 * check the resulting state.
 */
using System;
using System.IO;
using System.Threading;
using LuaFramework;
using Xunit;

public class Tests
{
	static string Script(string code)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, code);
		return path;
	}

	static Main Start(string code)
	{
		Main main = new Main { scriptPath = Script(code) };
		main.Start();
		return main;
	}

	/// <summary>
	/// The follow-up script runs in the same Lua state, so it sees the globals set earlier; a
	/// failing assert throws out of DoFile.
	/// </summary>
	static void Frames(Main main, int frames, string then)
	{
		for (int i = 0; i < frames; i++)
		{
			main.Update();
		}
		main.lua.DoFile(Script(then));
	}

	[Fact]
	public void StartPlaysTheFramesWithManagersAtHand()
	{
		string script = Script("assert(tostring(timerManager) == 'LuaFramework.TimerManager' and timerManager ~= threadManager) n = 0 timerManager:AddTimer('f', function() n = n + 1 if n == 50 then error('frame 50') end end, 0.02)");
		// An interval equal to deltaTime fires on every frame, so the fiftieth and last frame
		// raises the Lua error, which escapes Player.Main as an exception.
		Assert.Contains("frame 50", Assert.ThrowsAny<Exception>(() => UnityEngine.Player.Main(new[] { script, "50" })).Message);
	}

	[Fact]
	public void WrongCallsRaiseLuaErrors()
	{
		Start(@"local ok, e = pcall(function() timerManager.AddTimer('t', print, 1) end)
			assert(e:find(':1: expected 4 arguments'))
			ok, e = pcall(timerManager.AddTimer, timerManager, 't', 'f', 1)
			assert(e:find('#3'))
			ok, e = pcall(threadManager.AddEvent, threadManager, 5, print)
			assert(e:find('ThreadEvent'))");
	}

	[Fact]
	public void TimerRepeatsPausesResumesAndIsRemoved()
	{
		Main main = Start("n = 0 timerManager:AddTimer('t', function() n = n + 1 end, 0.1)");
		// 25 frames of 0.02 s make 0.5 s, or five periods of 0.1; float rounding can leave the
		// fifth one short, hence four or five.
		Frames(main, 25, "assert(n >= 4 and n <= 5) timerManager:StopTimer('t') m = n");
		Frames(main, 25, "assert(n == m) timerManager:StartTimer('t')");
		Frames(main, 25, "assert(n > m) timerManager:RemoveTimer('t') m = n");
		Frames(main, 25, "assert(n == m)");
	}

	[Fact]
	public void CallbacksChangeTimers()
	{
		Main main = Start("timerManager:AddTimer('a', function() a = 1 timerManager:RemoveTimer('a') timerManager:AddTimer('b', print, 1) end, 0.02)");
		// StopTimer throws on an unknown name, so this passes only if the callback's AddTimer of
		// 'b' took effect during that single frame.
		Frames(main, 1, "timerManager:StopTimer('b') assert(a)");
	}

	[Fact]
	public void EventCallbackRunsInUpdate()
	{
		Main main = Start("");
		main.lua["ev"] = new ThreadEvent { name = "load", param = 7 };
		Frames(main, 0, "threadManager:AddEvent(ev, function(data) got = data end)");
		// The sleep gives the worker time to finish the job, yet got stays nil until Update drains
		// the queued callback.
		Thread.Sleep(200);
		Assert.Null(main.lua["got"]);
		main.Update();
		Assert.Equal(7, ((NotiData)main.lua["got"]).evParam);
	}
}
