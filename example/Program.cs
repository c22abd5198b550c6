// Plays the host's part for the first scene: points the engine stand-in and the client at this machine, sets up what the scene holds, starts _Main on it and runs frames.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		const float FrameTime = 1f / 30f;

		// Runs until the login waits for the player, or for at most the frames the first argument gives (600 by default).
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 600;
			Settings();
			_Main main = LoadScene();

			Stopwatch clock = Stopwatch.StartNew();
			int frame = 0;
			while (frame < maxFrames && !WaitsForPlayer())
			{
				Engine.Step(FrameTime);
				frame++;
				// Frames keep the game's pace of 30 a second, so the server's answers come within as many frames as on the phone.
				long ahead = (long)(frame * FrameTime * 1000f) - clock.ElapsedMilliseconds;
				if (ahead > 0)
					Thread.Sleep((int)ahead);
			}

			if (WaitsForPlayer())
				Console.WriteLine("example: the login waits for the player after " + frame + " frames");
			else
				Console.WriteLine("example: no login after " + frame + " frames (phase " + main.phase + ")");
			return 0;
		}

		// Where the Resources folder is, the server stand-in's host key, the data folder, and a development build's log; a value already set wins.
		static void Settings()
		{
			string root = FindCheckout(AppContext.BaseDirectory) ?? FindCheckout(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
			SetDefault("UNITY_RESOURCES_PATH", Path.Combine(root, "src", "Resources"));
			SetDefault("GAME_HOST_KEY", "local");
			SetDefault("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-example"));
			SetDefault("UNITY_DEBUG_BUILD", "1");
		}

		static void SetDefault(string name, string value)
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
				Environment.SetEnvironmentVariable(name, value);
		}

		// The folder that holds Game.slnx, at or above dir.
		static string FindCheckout(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.slnx")))
					return d.FullName;
			}
			return null;
		}

		// The first scene's objects, blank, with the components the scripts look up on them; _Main's fields point at them as the scene sets them.
		static _Main LoadScene()
		{
			// The NGUI camera that dialogs hang from; its listener serves the login screen.
			GameObject uiCamera = new GameObject("UI Camera");
			uiCamera.AddComponent<Camera>();
			uiCamera.AddComponent<UICamera>();
			uiCamera.AddComponent<AudioListener>();

			// Util.RPC finds the client by this name; _Main adds the RPCClient to it.
			GameObject rpcClientOwner = new GameObject("RPCClient");

			// _Main.Start adds the tracking module to it.
			new GameObject("_Kochava Analytics");

			// The prefabs the scene points at: none is on disk, so each is a blank one, kept out of the scene as the engine stand-in keeps its own.
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);

			_CommonObjects common = new GameObject("Common").AddComponent<_CommonObjects>();
			foreach (FieldInfo field in typeof(_CommonObjects).GetFields())
			{
				if (field.FieldType == typeof(GameObject) && !field.IsDefined(typeof(HideInInspector), false))
					field.SetValue(common, Prefab(prefabs, field.Name));
			}
			// The scripts the start reaches on those prefabs, with the children their fields must point at.
			Script<_modal_login_facebook>(common.FacebookLoginDialogPrefab, "Panel_Login", "Button_Login");
			// The splash that _Main.ShowSplash loads carries the tag the start waits on while it shows, and goes after its showing time.
			GameObject splash = (GameObject)Resources.Load("Prefabs_UI/splash_panel");
			ObjectTag splashTag = splash.AddComponent<ObjectTag>();
			splashTag.type = ObjectType.Environment;
			splashTag.tagName = "splash";
			splash.AddComponent<SplashShowing>();

			// The holders Unity fills from the scene: every serializable one stands, the shared ones (SH) are left to _Main.
			_BasecampObjects basecamp = new _BasecampObjects();
			basecamp.Cameras = CameraGroup("Basecamp Cameras");
			basecamp.FloorLight = Prefab(prefabs, "FloorLight");
			basecamp.UI = new _BasecampUIObjects();
			basecamp.TT = new _BasecampTooltipObjects();
			basecamp.FX = new _BasecampFXObjects();

			_BattlefieldObjects battlefield = new _BattlefieldObjects();
			battlefield.Cameras = CameraGroup("Battlefield Cameras");
			battlefield.UI = new _BattlefieldUIObjects();
			battlefield.TT = new _BattlefieldTooltipObjects();
			battlefield.FX = new _BattlefieldFXObjects();
			battlefield.GA = new _BattlefieldGameObjects();

			// Off while its fields are set, as a scene's scripts are filled before they wake.
			GameObject mainObject = new GameObject("_Main");
			mainObject.SetActive(false);
			_Main main = mainObject.AddComponent<_Main>();
			main.uiCameraObject = uiCamera;
			main.RPCClientOwner = rpcClientOwner;
			main.Common = common;
			main.FontObject = new _FontObjects();
			main.Basecamp = basecamp;
			main.Battlefield = battlefield;
			mainObject.SetActive(true);
			return main;
		}

		// A scene's camera group, whose Camera and CameraImpact _CameraObjects.Sync takes.
		static _CameraObjects CameraGroup(string name)
		{
			GameObject group = new GameObject(name);
			group.AddComponent<Camera>();
			group.AddComponent<CameraImpact>();
			_CameraObjects cameras = new _CameraObjects();
			cameras.groupObject = group;
			return cameras;
		}

		static GameObject Prefab(GameObject holder, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = holder.transform;
			return go;
		}

		// Gives the prefab its script and points each named GameObject field of it at a blank child of that name.
		static T Script<T>(GameObject prefab, params string[] children) where T : Component
		{
			T script = prefab.AddComponent<T>();
			foreach (string name in children)
				typeof(T).GetField(name).SetValue(script, Prefab(prefab, name));
			return script;
		}

		// The splash's showing time, as its animation plays on the phone: two seconds of frames, then it goes.
		public class SplashShowing : MonoBehaviour
		{
			public int frames = 60;

			void Update()
			{
				if (--frames <= 0)
					Destroy(gameObject);
			}
		}

		// The game tables are loaded and the login dialog is up with its script.
		static bool WaitsForPlayer()
		{
			GameObject dialog = WarcloudApp.Common != null ? WarcloudApp.Common.LoginDialog : null;
			return Util.RPC != null && Util.RPC.metadata_loaded
				&& dialog != null && dialog.activeInHierarchy && dialog.GetComponent<_modal_login_facebook>() != null;
		}
	}
}
