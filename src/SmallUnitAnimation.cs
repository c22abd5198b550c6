/*
 * Cycles a UISprite through frame names prefix0 up to prefix(frameCount-1) at a fixed interval.
 * Frames advance only while the sprite's bounds intersect the main camera's planes. Init retries
 * every frame until a sprite is found.
 */
using UnityEngine;

public class SmallUnitAnimation : MonoBehaviour
{
	public UISprite sprite;

	string[] aniNames;

	public string prefix = "us_medic_idle_";
	public int	 frameCount = 6;
	public float	frameSpeed = 0.2f;
	
	private int	curFrame;
	private float	curFrameTime;

	void setAnimation(string _prefix, int _frameCount, float _frameSpeed)
	{
		prefix		= _prefix;
		frameCount	= _frameCount;
		frameSpeed	= _frameSpeed;

		aniNames = new string[frameCount];
		for (int i = 0; i < frameCount; ++i) {
			// D1 pads to at least one digit, giving "prefix0", "prefix1", and so on; frame 10
			// becomes "prefix10".
			aniNames[i] = prefix + string.Format("{0:D1}", i);
		}
		
		// Starting at -1 makes the NextFrame call below show frame 0 at once.
		curFrame		= -1;
		curFrameTime	= 0;
		NextFrame();
	}

	// Use this for initialization
	void Start () {
		Init();
	}

	bool mInit = false;

	void Init()
	{
		if (!mInit)
		{
			if (null == sprite)
				sprite = GetComponent<UISprite>();

			if (null != sprite)
			{
				setAnimation (prefix, frameCount, frameSpeed);
				mInit = true;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (false == mInit)
			Init();
		
		//	Visible check
		if (null != sprite)
		{
			// Off-screen sprites return early, so neither their frame nor their timer advances.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(sprite.panel.cachedTransform, sprite.transform);

			if (false == GeometryUtility.TestPlanesAABB(WarcloudApp.BC.MainCameraPlanes, b))
			{
				return ;
			}
		}

		curFrameTime += Time.deltaTime;
		// At most one frame per Update; NextFrame zeroes the timer, so leftover time is dropped.
		if (curFrameTime >= frameSpeed)
		{
			NextFrame();
		}
	}
	
	void NextFrame()
	{
		if (null != sprite)
		{
			if (++curFrame >= frameCount)
				curFrame = 0;
		
			sprite.spriteName = aniNames[curFrame];

			sprite.MakePixelPerfect ();
		}
		
		curFrameTime = 0;
	}
}
