/*
 * Counts frames in windows of about one second and shows the last count in a GUI label. This runs
 * only while debug and FPS display are both enabled, and only once Util.RPC reports its metadata
 * loaded.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour {
	private float timePrev;
	private int fps;
	private int lastFPS;
	
	private string display;

	
	void Start ()
	{
		timePrev = Time.timeSinceLevelLoad;
	}
	
	
	void Update ()
	{
		if (null == Util.RPC || (false == Util.RPC.metadata_loaded))
		{
			return;
		}

		if((DebugConfig.enableDebug == true) &&
		   (ContentsConfig.showFPS == true))
		{
			if (Time.timeSinceLevelLoad - timePrev <= 1)
			{
				fps++;
			}
			else
			{
				// The +1 counts the current frame, which ends the window.
				lastFPS = fps+1;
				timePrev = Time.timeSinceLevelLoad;
				fps=0;
				
				display = lastFPS.ToString();
			}
		}
	}
	
	
	void OnGUI()
	{
		if((DebugConfig.enableDebug == true) &&
		   (ContentsConfig.showFPS == true))
		{
			GUILayout.Label(display);
		}
	}
}
