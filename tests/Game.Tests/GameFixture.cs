using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The client against the game server stand-in: the settings the example uses, the server started as a
	// child process on the port of host key `local`, and the few scene objects that the tested paths read.
	public class GameFixture : IDisposable
	{
		const float FrameTime = 1f / 30f;
		const int Port = 8088;

		readonly Process mServer;
		readonly string mDataPath;

		public RPCClient Rpc { get; private set; }

		public GameFixture()
		{
			mDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Setting("ResourcesPath"));
			Environment.SetEnvironmentVariable("GAME_HOST_KEY", "local");
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", mDataPath);
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");

			mServer = StartServer(Setting("GameServerPath"));

			Engine.Reset();
			// Util.RPC finds the client by this name.
			Rpc = new GameObject("RPCClient").AddComponent<RPCClient>();
			_CommonObjects common = new GameObject("Common").AddComponent<_CommonObjects>();
			common.LoadingWait = new GameObject("LoadingWait");
			WarcloudApp.Common = common;
			// The splash is over, as _Main.ShowSplash leaves it.
			Util.isBeforeSplash = false;
			// The object that Util.Initialize makes for Util's coroutines, with its request queue running; the rest of that start-up stays off.
			typeof(Util).GetField("empty_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new GameObject("Empty").AddComponent<Empty>());
			Util.StartCoroutine(Util.UpdateRPCRequests());
		}

		static string Setting(string key)
		{
			return Path.GetFullPath(typeof(GameFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value);
		}

		static Process StartServer(string dll)
		{
			if (Answers())
				throw new InvalidOperationException("port " + Port + " is taken: the tests start their own game server stand-in there");
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			info.ArgumentList.Add(dll);
			info.ArgumentList.Add("--port");
			info.ArgumentList.Add(Port.ToString());
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			Process server = Process.Start(info);
			server.OutputDataReceived += delegate { };
			server.ErrorDataReceived += delegate { };
			server.BeginOutputReadLine();
			server.BeginErrorReadLine();

			Stopwatch clock = Stopwatch.StartNew();
			while (!Answers())
			{
				if (server.HasExited || clock.Elapsed.TotalSeconds > 60)
				{
					server.Kill(true);
					throw new InvalidOperationException("the game server stand-in did not start on port " + Port + " (" + dll + ")");
				}
				Thread.Sleep(100);
			}
			// Another process may have taken the port meanwhile: then ours fails to bind and ends.
			if (server.WaitForExit(1000))
				throw new InvalidOperationException("the game server stand-in ended (exit code " + server.ExitCode + "): port " + Port + " answers for another process");
			return server;
		}

		static bool Answers()
		{
			try
			{
				using (TcpClient client = new TcpClient())
				{
					client.Connect("127.0.0.1", Port);
					return true;
				}
			}
			catch (SocketException)
			{
				return false;
			}
		}

		// Runs frames until the routine, run as a coroutine of the client, has ended; the server's answers come in real time.
		public void Run(IEnumerator routine, double seconds = 30)
		{
			bool done = false;
			Rpc.StartCoroutine(Wrap(routine, () => done = true));
			RunUntil(() => done, seconds);
		}

		public void Send(RPCRequest req, RPCClient.OKHandler onOK = null, RPCClient.ErrorHandler onError = null)
		{
			Run(Rpc.Send(req, onOK, onError, true));
		}

		// The game tables, loaded once for the tests that need them.
		public void LoadMetadata()
		{
			if (!Rpc.metadata_loaded)
				Run(Rpc.CheckMetadata());
			Assert.True(Rpc.metadata_loaded, "the metadata did not load");
		}

		public void RunUntil(Func<bool> done, double seconds = 30)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "no end after " + seconds + "s");
				Engine.Step(FrameTime);
				Thread.Sleep((int)(FrameTime * 1000));
			}
		}

		IEnumerator Wrap(IEnumerator routine, Action done)
		{
			yield return Rpc.StartCoroutine(routine);
			done();
		}

		public void Dispose()
		{
			if (!mServer.HasExited)
				mServer.Kill(true);
			mServer.WaitForExit();
			mServer.Dispose();
			Engine.Reset();
			// The engine saves its preferences there when the process exits: the folder goes after that.
			string dataPath = mDataPath;
			AppDomain.CurrentDomain.ProcessExit += delegate
			{
				if (Directory.Exists(dataPath))
					Directory.Delete(dataPath, true);
			};
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
