/*
 * Drives a small unit on the camp map. Init places it at its tile; Update then walks it toward
 * random tiles around a fixed map point and counts down to periodic horizontal flips. SetUnitInfo
 * and SetAnimation configure the body offset, shadow, collider and animation from unit data.
 * AddToCamp, RemoveFromCamp and MoveCamp keep the camp's tile registry in step with tileX and
 * tileY. Flip runs through Util.StartCoroutine, and isFlipping stops a second flip from starting
 * while one is underway.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;

public class SmallUnitTK : MonoBehaviour 
{
	public Unit unit_;
    /// <summary>
    /// Reads through unit_, so unit_ must be assigned before SetAnimation uses this.
    /// </summary>
    public JsonUnit ju_ { get { return unit_.jvalue_; } }
	public float moveSpeed = 60f;
	
	[HideInInspector]
	public int unitSize = 1;
	public int tileX = 25;
	public int tileY = 25;
	
	Vector3 targetPos;
	float resetTargetTime = 0;
	
	[HideInInspector]
	public string unitID;
	
	public float flipDelayMin = 10f;
	public float flipDelayMax = 30f;
	/// <summary>
	/// Countdown in seconds; Update flips the unit when it reaches zero and then draws a new delay.
	/// Init starts it only for size-1 units.
	/// </summary>
	public float flipDelay;
	bool isFlipping = false;
	
	public tk2dAnimatedSprite body;
	public tk2dSprite shadow;
	
	// Use this for initialization
	void Start () {
		Init ();
	}

	public bool mInit = false;
	
	public void Init()
	{
		if (false == mInit)
		{
			Vector3 pixelPos = WarcloudApp.mapBuildingHelper.GetPixelPos(new Vector3(tileX, tileY, 0));
			Util.GetBuildingBottomPos(pixelPos);
			gameObject.transform.position = pixelPos;
			
			// default facing direction
			if (UnityEngine.Random.Range(0,2) == 0)
			{
				Vector3 scale = gameObject.transform.localScale;
				scale.x = -scale.x;
				gameObject.transform.localScale = scale;
			}
			
			if (unitSize == 1)
				SetFlipDelay();
			
			UpdateDepth();
			
			mInit = true;
		}
	}

	void SetFlipDelay()
	{
		flipDelay = UnityEngine.Random.Range(flipDelayMin, flipDelayMax);
	}
	
	public void UpdateDepth()
	{
		float depthLow   = Util.GetBuildingDepth(body.gameObject);
		// The body is placed unitSize above its current depth, and the shadow always at 30.
		Util.ApplyBuildingDepth(body.gameObject, depthLow+unitSize);
		Util.ApplyBuildingDepth(shadow.gameObject, 30f);
	}
	
	public void SetUnitInfo(JsonUnit _ju, int _unitSize)
	{
        var unit = Mode.Player.Units.GetByID(_ju.id);
        // unit_ is replaced only when the player's units contain this id; otherwise it keeps its
        // previous value.
        if (unit != null) unit_ = unit;
		unitID = _ju.id.ToString();
		unitSize = _unitSize;
		float bodyShiftTile = 0;
		// Size-2 bodies are raised by (unitSize-1)*TileHeight/2, which is half a tile. The
		// collider is shifted down by the same amount through bodyShiftTile.
		if (unitSize == 2)
		{
			Vector3 bodyPos = body.transform.localPosition;
			float gap = (unitSize-1) * WarcloudApp.TileHeight * 0.5f;
			bodyPos.y += gap;
			body.transform.localPosition = bodyPos;
			bodyShiftTile = -gap;
		}
		
		UnitShadow unitShadow = shadow.gameObject.AddComponent<UnitShadow>();
		unitShadow.SetUnitType(_ju.unit_type);
		
		MeshCollider meshCollider = (body.gameObject.GetComponent("MeshCollider") as MeshCollider);
		if (meshCollider != null)
		{
			float scaleRatio = 320f;
			// The collider height offset is minus half a tile, plus the body shift, which is zero
			// for size 1.
			float heightRatio = -WarcloudApp.TileHeightHalf + bodyShiftTile;
			Mesh mesh = Util.GetIsometricTileMesh(unitSize, scaleRatio, heightRatio);
			meshCollider.sharedMesh = mesh;
		}
	}
	
	public static string GetUnitKind(string category)
	{
		// Only "armor" and "artillery" map to special kinds; any other category, including null,
		// yields "unit". The strings are returned exactly as spelled.
		if (category == "armor")
		{
			return "tank";
		}
		else if( category == "artillery" )
		{
			return "atillery";
		}
		else
		{
			return "unit";
		}
	}
	
	public void SetAnimation(string unit_type)
	{
		JsonUnitType jut;
		// Unknown unit types return early and leave the current animation untouched.
		if (!Mode.meta.unitTypes.TryGetValue( unit_type, out jut ))
			return;

		string category		= jut.category;
		string path			= string.Empty;
		
		try
		{
            path = Util.GetUnitAnimationPath(unit_type, category);
            
			AssetBundle asset  = _Main.GetAsset ("anim");	
			GameObject origPrefab = (asset.Load(path)) as GameObject;
			
			if (origPrefab != null)
			{
				tk2dSpriteAnimation anim = origPrefab.GetComponent<tk2dSpriteAnimation>();
				body.anim = anim;
                // Unique units are tinted once their animation loads.
                if (ju_ != null && ju_.isUnique)
                {
                    body.color = Util.ColorUniqueUnit;
                }
			}
		}
		catch (Exception e)
		{
			// Any load failure forces a dump send; logging and the error report happen only when
			// logging is enabled.
			DebugHelper.SetForceSendDump();
			if( DebugHelper.enableLog )
			{
				Debug.LogWarning( "SetAnimation:" + path + ":" + e );
                DebugHelper.AppendDump("SetAnimation:" + path + ":" + e);
                BaseExternalAPICaller.CallFlurryError("SMALLUNITTK", e.ToString(), "EXCEPTION");
			}
		}
	}
	
	public void ShowShadow(bool show)
	{
		if (shadow != null)
		{
			shadow.renderer.enabled = show;
		}
	}
	
	public void RemoveFromCamp(bool temporary)
	{
		WarcloudApp.BC.camp.RemoveUnit(unitID, tileX, tileY, unitSize, temporary);
	}
	
	public void AddToCamp(int _tileX, int _tileY)
	{
		tileX = _tileX;
		tileY = _tileY;
		WarcloudApp.BC.camp.AddUnit(unitID, tileX, tileY, unitSize);
	}
	
	public void MoveCamp(int _tileX, int _tileY)
	{
		// Removal uses the old coordinates, so the fields are updated only after both registry
		// calls.
		WarcloudApp.BC.camp.RemoveUnit(unitID, tileX, tileY, unitSize);
		WarcloudApp.BC.camp.AddUnit(unitID, _tileX, _tileY, unitSize);
		tileX = _tileX;
		tileY = _tileY;
	}
	
	public void Flip()
	{
		if (!isFlipping)
			Util.StartCoroutine(ProcessFlip());
	}
	
	IEnumerator ProcessFlip()
	{
		isFlipping = true;
		
		Vector3 startScale;
		try
		{
			startScale = gameObject.transform.localScale;
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(e);
			}
			yield break;
		}
		
		
		float targetX = -startScale.x;
		// Flipping animates the x scale from s to -s; step is -2s.
		float step = targetX - startScale.x;
		
		float skipScale = 0.65f;
		bool flipDone = false;
		while (true)
		{
			try
			{
				Vector3 curScale = gameObject.transform.localScale;
				float flipSpeed = 1.5f;
				float newX = curScale.x + step*flipSpeed*Time.deltaTime;
				// Both clauses test the same band. Any newX inside [-0.65, 0.65] jumps to the far
				// edge in the travel direction, so the unit never looks paper-thin. Example: s = 1
				// at 60 fps moves by -0.05 per frame, so 0.7 goes to 0.65, lands in the band and
				// becomes -0.65.
				if ((step < 0 && newX <= skipScale && newX >= -skipScale) || 
					(step > 0 && newX <= skipScale && newX >= -skipScale))
				{
					newX = Mathf.Sign(step) * skipScale;
				}
				
				// Overshoot is clamped to the exact target, and the loop ends after this frame's
				// write.
				if ((step < 0 && newX <= targetX) || (step > 0 && newX >= targetX))
				{
					newX = targetX;
					flipDone = true;
				}
				gameObject.transform.localScale = new Vector3(newX, curScale.y, curScale.z);
			}
			catch (Exception e)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(e);
				}
				yield break;
			}
			if (flipDone)
				break;
			yield return null;
		}
		isFlipping = false;
	}
	
	void Update()
	{
		// The timer only runs while positive, so a zero delay disables flipping.
		if (flipDelay > 0)
		{
			flipDelay -= Time.deltaTime;
			if (flipDelay <= 0)
			{
				Flip();
				SetFlipDelay();
			}
		}
		
		// A moveSpeed of 0 turns off wandering but not flipping.
		if (moveSpeed == 0)
			return;
			
		resetTargetTime -= Time.deltaTime;
		if (resetTargetTime < 0)
		{
			// Integer Random.Range excludes its maximum, so targets are tiles 20–29 by 15–24; a
			// new target is picked every 5 seconds.
			int tX = 25 + UnityEngine.Random.Range(-5, 5);
			int tY = 20 + UnityEngine.Random.Range(-5, 5);
			targetPos = WarcloudApp.mapBuildingHelper.GetPixelPos(new Vector3(tX, tY, 0));
			resetTargetTime = 5;
		}
		Vector3 currentPos = gameObject.transform.position;
		Vector3 dir = targetPos - currentPos;
		float fMagnitude = dir.magnitude;
		if (fMagnitude > 0)
		{
			dir.Normalize();
			float fMove = moveSpeed*Time.deltaTime;
			// The step is clamped so the unit stops exactly on the target instead of oscillating.
			if (fMove >= fMagnitude)
			{
				fMove = fMagnitude;
			}
			Vector3 move = dir*fMove;
			Vector3 nextPos = currentPos + move;
			gameObject.transform.position = nextPos;
			UpdateDepth();
		}
	}
	void OnTouchBalloon()
	{
		if(DebugHelper.enableLog)
		  Debug.Log("OnTouchBalloon: " + gameObject.name);

		// If a scale tween exists, the scale first snaps to that tween's end value. The bounce
		// then starts at 1.5 times that scale and eases back over 0.2 s.
		TweenScale tween = GetComponent<TweenScale>();
        if (tween != null)
		  	transform.localScale = tween.to;
        Vector3 to = gameObject.transform.localScale;
        gameObject.transform.localScale *= 1.5f;
        TweenScale.Begin(gameObject, 0.2f, to).method = UITweener.Method.EaseInOut;
	}
}
