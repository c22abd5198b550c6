/*
 * Quits the app after disposing the current process's thread objects; an exception during that
 * pass is logged only when logging is on, and Quit still runs.
 */
using UnityEngine;

using System.Diagnostics;

namespace Helper
{
	public static class Play
	{
		public static void Quit()
		{
			// 남아있는 쓰레드들을 삭제한다.
			try
			{
				ProcessThreadCollection collection = Process.GetCurrentProcess().Threads;
				foreach(ProcessThread thread in collection)
					thread.Dispose();
			}
			catch(System.Exception e)
			{
				if(DebugHelper.enableLog) UnityEngine.Debug.Log(e);
			}
			
			// application을 종료 한다.
			Application.Quit();
		}
	}
}
