/*
 * Drives the on-field look and feel of one battle unit: its sprite, shadow, sound effects,
 * particle effects, buff shaders and a speech bubble. SetBattleUnit binds the unit data, and Init
 * (run once, from Start or from the first Show call) caches the body's original scale, material
 * and shader. The Show methods start coroutines that tween the body sprite or the whole object,
 * and several coroutines check flags such as dropping, showKill and isPlayAction so that only one
 * of each kind runs at a time. Timed effects are destroyed after a delay, while looping effects
 * are kept by name in FXDict until removed. Speech bubbles come from a static pool shared by all
 * units, and Update frees this unit's bubble once its timer runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUnitControl : UI.ScriptBase
{
	public enum DropType
	{
		NormalDrop,
		FirstDrop,
		ParachuteDrop,
	}
	
	/// <summary>
	/// Unit data bound by SetBattleUnit; many checks below treat null as "no data" rather than
	/// failing.
	/// </summary>
	BattleUnit bu_;
	
	public tk2dAnimatedSprite body = null;
	public GameObject shadow = null;
	
	public bool showKill = false;
	public bool dropping = false;
	public bool isMoving = false;
	
	/// <summary>
	/// Local offset of the confusion effect holder under the body; only its x and z are reused when
	/// confusion is shown, because y is recomputed from the sprite bounds.
	/// </summary>
	public Vector3 confusionEffectPos = new Vector3(0, 140, -20); 
	
	public Shader originalShader;
	public Shader invincibleShader;
	public Shader confusionShader;
	public GameObject confusionEffectObject;

	[HideInInspector] public SoundPlayRandom	KilledSound = null;
	[HideInInspector] public SoundPlayRandom	AttackedSound = null;
	[HideInInspector] public SoundPlayRandom	CombatSound = null;
	
	private float		soundPitch = 1.0f;

	private enum ShaderType
	{
		Original,
		Confusion,
		Invincible,
		ShaderTypeMax,
	}
	
	/// <summary>
	/// Active buff categories; at most one entry per category, because ShowBuff returns early when
	/// the requested state already matches.
	/// </summary>
	List<string> mBuffs = new List<string>();

	public tk2dSprite parachuteSprite = null;

	GameObject mConfusionEffectObject = null;
	/// <summary>
	/// Last state chosen by SetShaderType, read again by OnUpdateMaterial whenever the sprite asks
	/// for its material to be refreshed.
	/// </summary>
	ShaderType mCurShaderType = ShaderType.Original;
	
	Texture grad2DTex = null;
	
	/// <summary>
	/// Body scale captured by Init; the drop, move and level-up tweens scale relative to this value
	/// rather than the current scale, so a pop that is cut short cannot compound.
	/// </summary>
	Vector3 mOrgBodyScale = Vector3.one;
	Material mOrgMaterial = null;
	Shader mOrgShader = null;
	
	bool mInit = false;
	
	public Material promotedShadowShader = null;

	/// <summary>
	/// Looping effects keyed by name (FX_Fury, FX_FurySmall, FX_Fire); created lazily by
	/// AddInfinityFX.
	/// </summary>
	Dictionary<string, GameObject> FXDict = null;

	bool isInfantry
	{
		// A unit with no bound data counts as infantry, so chat, hit sounds and infantry-only
		// effects still apply to it.
		get { return bu_==null || bu_.Type.category_=="infantry"; }
	}
	public bool isFemale
	{
		get { return bu_!=null && bu_.IsFemale(); }
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Records the state and switches materials: Original restores the cached material and shader
	/// and hides the confusion holder; Confusion shows the holder and builds its children on first
	/// use; Invincible only hides the holder. OnUpdateMaterial then applies the special shader.
	/// </summary>
	void SetShaderType(ShaderType type)
	{
		mCurShaderType = type;
		switch (type)
		{
			case ShaderType.Original:
				body.renderer.material = mOrgMaterial;
				body.renderer.material.shader = mOrgShader;
				Util.SetActiveRecursively(mConfusionEffectObject, false);
				break;

			case ShaderType.Confusion:
				{
					Util.SetActiveRecursively(mConfusionEffectObject, true);
					// The three orbiting copies are built only once and then reused each time
					// confusion returns.
					if (mConfusionEffectObject.transform.GetChildCount() == 0)
					{
						for (int i = 0; i < 3; ++i)
						{
							GameObject prefab = Instantiate(confusionEffectObject) as GameObject;
							prefab.transform.parent = mConfusionEffectObject.transform;
							prefab.transform.localPosition = confusionEffectObject.transform.position;
							Vector3 scale = confusionEffectObject.transform.localScale;
							scale.x *= mOrgBodyScale.x;
							scale.y *= mOrgBodyScale.y;
							scale.z *= mOrgBodyScale.z;
							prefab.transform.localScale = scale;
							
							ConfusionEffectAni aniComp = prefab.GetComponent<ConfusionEffectAni>();
							// Spaces the three copies about a third of a turn apart: start angles
							// of 0, about 2.07 and about 4.15 radians.
							aniComp.startAngle = ( (Mathf.PI*2)*0.33f )*i;
							// Orbit width is 80% of the sprite's half-width; for example, a
							// half-width of 50 gives a range of 40.
							aniComp.range_x = body.GetBounds().extents.x * 0.8f;
						}
					}

					Vector3 parentPos = new Vector3();
					parentPos.x = confusionEffectPos.x;
					// Places the holder at 1.8 half-heights above the pivot, which is 90% of the
					// sprite height; a half-height of 100 puts it at y 180.
					parentPos.y = (body.GetBounds().extents.y * 1.8f);
					parentPos.z = confusionEffectPos.z;
					mConfusionEffectObject.transform.localPosition = parentPos;
				}
				break;

			default:
				Util.SetActiveRecursively(mConfusionEffectObject, false);
				break;
		}

		OnUpdateMaterial();
	}

	/// <summary>
	/// Also registered as the sprite's onUpdateMaterial callback. It swaps in the confusion or
	/// invincible shader only when that shader is set and supported, and sets the gradient texture
	/// only if the swap actually took effect. In the Original state it changes nothing.
	/// </summary>
	void OnUpdateMaterial()
	{
		switch (mCurShaderType)
		{
			case ShaderType.Confusion:
				if (confusionShader != null && confusionShader.isSupported && body.renderer.material.shader != confusionShader)
				{
					body.renderer.material.shader = confusionShader;
				}
				
				if (body.renderer.material.shader == confusionShader)
				{
					body.renderer.material.SetTexture("_GradTex", grad2DTex);
				}
				break;
				
			case ShaderType.Invincible:
				if (invincibleShader != null && invincibleShader.isSupported && body.renderer.material.shader != invincibleShader)
				{
					body.renderer.material.shader = invincibleShader;
				}
				
				if (body.renderer.material.shader == invincibleShader)
				{
					body.renderer.material.SetTexture("_GradTex", grad2DTex);
				}
				break;
		}
	}
	
	/// <summary>
	/// Idempotent because of mInit; the Show methods call it as well, since they can run before
	/// Start.
	/// </summary>
	void Init()
	{
		if (mInit == false)
		{
			mInit = true;
			mOrgBodyScale = body.transform.localScale;
			
			grad2DTex = Resources.Load("Shaders/ShaderRes/gradient_1") as Texture;

			// Caches the body's own material before anything modifies it, so the Original shader
			// state can restore it later.
			mOrgMaterial = body.renderer.material;
			mOrgShader = mOrgMaterial.shader;
			body.onUpdateMaterial = OnUpdateMaterial;
			
			if (parachuteSprite != null)
			{
				UIHelper.SetActive(parachuteSprite.gameObject, false);
			}
			
			// Holder for the confusion effects, parented to the body so that it follows the
			// sprite.
			mConfusionEffectObject = new GameObject("confusionEffects");
			mConfusionEffectObject.transform.parent = body.transform;
			mConfusionEffectObject.transform.localPosition = confusionEffectPos;
			
			OnUpdateMaterial();

			// Sound sets are chosen by gender, which is false when there is no unit data, so
			// SetBattleUnit must run before Init for the female sets to be picked.
			KilledSound     = UnitSoundTable.GetKilledSound(isFemale);
			AttackedSound   = UnitSoundTable.GetAttackedSound(isFemale);
			CombatSound     = UnitSoundTable.GetCombatSound(isFemale);
			
			if( ContentsConfig.enable_unit_addon == true
			&& bu_ != null
			&& bu_.Type.id_ == "sniper" )
			{
				UnitAddonHelper.Attach( body.gameObject, "sunglass" );
			}
			
			// Promotion can be flagged either on the unit's own value or on the combat value;
			// either one switches the shadow to the promoted material.
			if( bu_ != null
			&& ((bu_.GetUnit() != null && bu_.GetUnit().jvalue_ != null && bu_.GetUnit().jvalue_.wasPromote == true)
			|| (bu_.jcvalue_ != null && bu_.jcvalue_.wasPromote == true)) )
			{
			    SetPromoteMaterial();
			}
		}
	}
	
	public void SetPromoteMaterial()
	{
		// Each unit gets its own copy of the promoted shadow material, so the texture stays per
		// unit.
		Material orgMaterial = shadow.renderer.sharedMaterial;
		
		// Only the _MainTex of the current shadow material carries over to the new material; all
		// other properties come from promotedShadowShader.
		Material promotedMat = new Material(promotedShadowShader);
		promotedMat.SetTexture("_MainTex", orgMaterial.GetTexture("_MainTex"));
		shadow.renderer.sharedMaterial = promotedMat;
	}

	public void SetBattleUnit(BattleUnit _bu)
	{
		bu_ = _bu;
		
		string kind = _bu.Type.id_;
		if (ContentsConfig.combatHiddenDeploy)
		{
			string category = _bu.Type.jvalue_.category;
			if (category == "artillery")
			{
				kind = "m3-bofors-37";
			}
			else if (category == "armor")
			{
				kind = "m8-greyhound";
			}
			else
			{
				kind = "rifleman";
			}
		}

		// unique
		if( ((bu_.jcvalue_ != null && bu_.jcvalue_.isUnique == true)
		|| (bu_.GetUnit() != null && bu_.GetUnit().jvalue_ != null && bu_.GetUnit().jvalue_.isUnique == true))
		)
		{
		    // Unique units, flagged on either data source, get a distinct tint on the body.
		    body.color = Util.ColorUniqueUnit;
		}
		
		WDirection.ResetShadow(gameObject, kind);
	}

	float mHideBattleChatDelay = 0f;

	/// <summary>
	/// Counts down the bubble timer set by ShowChat; the bubble is freed on the frame the timer
	/// reaches zero or below.
	/// </summary>
	void Update()
	{
		if (mHideBattleChatDelay > 0f)
		{
			mHideBattleChatDelay -= Time.deltaTime;
			if (mHideBattleChatDelay <= 0f)
				HideChat();
		}
	}

	void OnDestroy()
	{
		HideChat();
	}
	
	public bool isDummy
	{
		// True when the current animation library's name contains "Dummy" anywhere.
		get { return body.anim.name.IndexOf("Dummy") >= 0; }
	}
	
	/// <summary>
	/// Hides the shadow, bubble, confusion holder and looping effects, but leaves the body renderer
	/// as it is.
	/// </summary>
	public void Hide()
	{
		if (shadow != null)
		{
			shadow.renderer.enabled = false;
		}
		
		if (mBattleChat != null)
		{
			HideChat();
		}
		
		if (mConfusionEffectObject != null) Util.SetActiveRecursively(mConfusionEffectObject, false);
		
		HideAllInfinityFXs();
	}
	
	public void ShowLevelUpVisual()
	{
		Init();
		StartCoroutine( CO_LevelUpVisual( ) );
	}
	
	/// <summary>
	/// Skipped while a drop is running. The body rises 40 units and grows to 1.2 times its original
	/// scale, then snaps back to the position and scale it had when the coroutine started.
	/// </summary>
	IEnumerator CO_LevelUpVisual()
	{
		if( dropping == true )
		{
			yield break;
		}
		
		UnitSoundTable.GetHappySound(isFemale).PlaySFX(gameObject, soundPitch);
		
		AttachFX(WarcloudApp.BF.FX.UnitLevelUpPrefab);

		Vector3 startBodyScale = body.transform.localScale;
		Vector3 orgPos = body.transform.localPosition;
		
		// scale -> y축 0->40
		float duration = 0.5f * ContentsValue.battleSpeed;
		
		Vector3 pos = orgPos;
		pos.y += 40;
		TweenPosition tp = TweenPosition.Begin(body.gameObject, duration, pos);
		tp.method = UITweener.Method.EaseInOut;

		Vector3 scale = mOrgBodyScale;
		scale *= 1.2f;
		TweenScale ts = TweenScale.Begin( body.gameObject, duration, scale );
		ts.method = UITweener.Method.EaseInOut;
		
		yield return new WaitForSeconds( duration );
		
		// The tweens are disabled before they are destroyed, so neither can write another frame
		// over the snap-back below.
		tp.enabled = false;
		ts.enabled = false;
		
		Destroy( tp );
		Destroy( ts );
		
		body.transform.localScale = startBodyScale;
		body.transform.localPosition = orgPos;
	}
	
	/// <summary>
	/// Spawned units parachute in; any other unit gets NormalDrop, which skips the descent and only
	/// plays the landing pop.
	/// </summary>
	public void ShowIncomingVisual()
	{
        ShowDropVisual( bu_.jcvalue_.wasSpawned == true ? DropType.ParachuteDrop : DropType.NormalDrop );
        ShowChat("incoming");
	}
	
	public void ShowDropVisual( DropType dt )
	{
		StartCoroutine( CO_DropVisual( dt ) );
	}
	
	public void ShowDropVisual()
	{
		StartCoroutine( CO_DropVisual( DropType.NormalDrop ) );
	}
	
	/// <summary>
	/// The dropping flag guards against overlapping drops, and the level-up and miss visuals also
	/// refuse to run while it is set. The descent depends on the type, and every type then ends
	/// with the same landing pop.
	/// </summary>
	IEnumerator CO_DropVisual( DropType dropType )
	{
		if( dropping == true )
		{
			yield break;
		}

		dropping = true;
		
		Init();
		
		switch( dropType )
		{
			case DropType.FirstDrop:
				{
					CombatSound.PlaySFX(gameObject, soundPitch);
				
					Vector3 orgPos = body.transform.localPosition;
					Vector3 startPos = orgPos;
					// FirstDrop starts 400 units above and 600 toward the camera, and falls in a
					// fixed 0.3 seconds that ignores battleSpeed.
					startPos.y += 400f;
					startPos.z -= 600f;
				
					body.transform.localPosition = startPos;
			
					float duration = 0.3f;
					TweenPosition tp = TweenPosition.Begin( body.gameObject, duration, orgPos );
					tp.method = UITweener.Method.EaseInOut;

					yield return new WaitForSeconds( duration );
					
					body.transform.localPosition = orgPos;
					Destroy(tp);
				}
				break;
				
			case DropType.ParachuteDrop:
				if ( parachuteSprite != null )
				{
					UIHelper.SetActive(parachuteSprite.gameObject, true);
					
					// Removes any fade left over from an earlier parachute drop and restores full
					// alpha, so the chute shows up opaque.
					TKTweenAlpha ta = parachuteSprite.gameObject.GetComponent<TKTweenAlpha>();
					if (ta != null)
					{
						Destroy(ta);						
					}

					Color color = parachuteSprite.color;
					color.a = 1;
					parachuteSprite.color = color;
				}

				CombatSound.PlaySFX(gameObject, soundPitch);

				Vector3 orgPos2 = body.transform.localPosition;
				Vector3 startPos2 = orgPos2;
				// The parachute starts 800 up and 400 toward the camera, and descends over 3 ×
				// battleSpeed seconds, so with battleSpeed 0.5 it takes 1.5 seconds.
				startPos2.y += 800f;
				startPos2.z -= 400f;
			
				body.transform.localPosition = startPos2;

				{
					float duration = 3f * ContentsValue.battleSpeed;
					TweenPosition tp = TweenPosition.Begin( body.gameObject, duration, orgPos2 );
					tp.method = UITweener.Method.EaseInOut;
				
					yield return new WaitForSeconds( duration );
				
					body.transform.localPosition = orgPos2;
					Destroy(tp);
				}
				break;
				
			default:
				break;
		}

		AttachDropFX();
		
		SFXTable.Play( SFX.CLICK_1 );
		 
		// Landing pop: the body starts at 1.1 times its original scale and eases back to it in 0.2
		// seconds. The 0.35 second wait leaves time for that to finish.
		body.transform.localScale = mOrgBodyScale * 1.1f; 
		
		TweenScale ts = TweenScale.Begin( body.gameObject, 0.2f, mOrgBodyScale );
		ts.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds( 0.35f );

		if( dropType == DropType.ParachuteDrop )
		{
			if(parachuteSprite != null)
			{
				// The chute fades over 0.5 × battleSpeed seconds, and the wait matches that before
				// the chute is deactivated.
				TKTweenAlpha.Begin(parachuteSprite.gameObject, 0.5f * ContentsValue.battleSpeed, 0.0f);			
			}

			yield return new WaitForSeconds( 0.5f * ContentsValue.battleSpeed );
		}

		if( dropType == DropType.ParachuteDrop )
		{
			if ( parachuteSprite != null )
			{
				UIHelper.SetActive(parachuteSprite.gameObject, false);
			}
		}
		
		dropping = false;
	}
	
	public void ShowMoveVisual(Vector3 targetPos)
	{
		StartCoroutine( CO_MoveVisual(targetPos) );
	}
	
	/// <summary>
	/// Tweens the whole unit object, not just the body, to the target, then plays the landing dust
	/// and a pop from the current scale back to the original. isMoving stays true until the pop
	/// ends.
	/// </summary>
	IEnumerator CO_MoveVisual( Vector3 targetPos )
	{
		isMoving = true;

		CombatSound.PlaySFX(gameObject, soundPitch);

		float moveDuration = 0.3f * ContentsValue.battleSpeed;
		TweenPosition tp = TweenPosition.Begin( gameObject, moveDuration, targetPos );
		tp.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds( moveDuration );

		AttachDropFX();

		body.transform.localScale *= 1.1f;
		TweenScale ts = TweenScale.Begin( body.gameObject, 0.2f * ContentsValue.battleSpeed, mOrgBodyScale );
		ts.method = UITweener.Method.EaseInOut;
		
		yield return new WaitForSeconds( 0.3f );
		
		isMoving = false;
	}
	
	public void ShowHitVisual()
	{
		Init();

		AttachHitFX();

		// Roughly a 25% chance of a damage line, since Random.Range(0, 100) returns 0 to 99.
		if (Random.Range(0, 100) < 25)
		{
			ShowChat("damage");
		}
	}

	public void ShowMineVisual()
	{
		GameObject prefab = WarcloudApp.BF.GA.BattleMinePrefab;
		GameObject obj = (GameObject)Instantiate(prefab);
		// The marker is parented and positioned only when the prefab carries a sprite; the chat
		// line is shown either way.
		tk2dSprite spr = obj.GetComponent<tk2dSprite>();
		if (spr != null)
		{
			spr.spriteId = spr.GetSpriteIdByName("mine_mark");
			obj.transform.parent = body.transform;
			obj.transform.localPosition = prefab.transform.localPosition;
		}
		
		ShowChat("mine");
	}

	public void ShowMissVisual()
	{
		StartCoroutine( CO_MissVisual() );
	}
	
	/// <summary>
	/// If a position tween is already on the body, its start point is used as home, so a dodge
	/// during another motion returns to the right spot. The body jumps up to 30 units sideways and
	/// 35 to 50 units up or down, holds, then snaps home after 0.6 × battleSpeed.
	/// </summary>
	IEnumerator CO_MissVisual()
	{
		if( dropping == true )
		{
			yield break;
		}
		
		Vector3 orgPos = body.transform.localPosition;
		{
			TweenPosition oldTP = body.gameObject.GetComponent<TweenPosition>();
			if (oldTP != null)
			{
				orgPos = oldTP.from;
			}
		}


		yield return new WaitForSeconds(0.1f * ContentsValue.battleSpeed);

		Vector3 newPos = orgPos;
		newPos.x += Random.Range(-30f, 30f);
		newPos.y += ((Random.Range(0, 2) == 0) ? 1 : -1) * Random.Range(35f, 50f);

		TweenPosition tp = TweenPosition.Begin( body.gameObject, 0.1f * ContentsValue.battleSpeed, newPos );
		tp.method = UITweener.Method.EaseInOut;
		tp.from = orgPos;
		
		yield return new WaitForSeconds( 0.6f * ContentsValue.battleSpeed );

		body.transform.localPosition = orgPos;
	}
	
	public void ShowKilledVisual()
	{
		// Only infantry can bounce, with about a 50% chance from the parity of 0 to 99. Everything
		// else takes the fade-out path.
		bool isBounce = isInfantry && ( (Random.Range(0, 100) % 2) == 0);
		
		// A kill that is already playing is ignored.
		if( showKill == false )
		{
			if (Random.Range(0, 100) < 30)
			{
				ShowChat("dead");
			}
			StartCoroutine(CO_KillVisual(isBounce));
		}
	}
	
	IEnumerator CO_KillVisual( bool bounce )
	{
		showKill = true;
		
		KilledSound.PlaySFX(gameObject, soundPitch);

		body.Play( "shot" );
		
		AttachFX(WarcloudApp.BF.FX.UnitDeadPrefab);
		if (!isInfantry)
		{
			AttachGroundFX(WarcloudApp.BF.FX.ArmorCrashPrefab);
		}
		
		body.renderer.enabled = true;
		
		if( bounce == true )
		{
			SFXTable.Play(SFX.OBJECT_DROP_3);
			
			float bounceDuration = 0.6f * ContentsValue.battleSpeed;
			float remainTime = bounceDuration;
			
			Vector3 startPos = body.transform.localPosition;
			Vector3 targetPos = startPos;
			
			float xSign = Random.Range(0, 2) == 0 ? -1f : 1.0f;
			// The body lands 300 to 449 units to one side and 50 to 149 units up or down; these
			// are integer ranges, so the maximum is exclusive.
			targetPos.x += Random.Range(300, 450) * xSign;
			targetPos.y += Random.Range(50, 150) * (Random.Range(0, 2) == 0 ? -1 : 1);
			
			float height = Random.Range(200, 250);
			
			Quaternion q = body.transform.localRotation;
			Vector3 localRot = q.eulerAngles;
			
			Vector3 targetRot = localRot;
			// Tilt and bounce are both in the parent's (mirrored) local space, so xSign alone sets the fall.
			targetRot.z = xSign > 0 ? -90f : 90f;

			TweenRotation tr = TweenRotation.Begin( body.gameObject, 0.5f * ContentsValue.battleSpeed, Quaternion.Euler(targetRot) );
			tr.method = UITweener.Method.EaseInOut;
			
			if (shadow != null)
			{
				shadow.renderer.enabled = false;
			}
			
			do
			{
				remainTime -= Time.deltaTime;
				
				// Horizontal progress uses an ease-out sine, and height uses a half sine that
				// peaks at mid-flight. With a height of 220 and ratio 0.5, the body sits 220 above
				// the line between start and target, and at ratio 1 it lands on target exactly
				// because of the clamp.
				float ratio = Mathf.Clamp(1f - (remainTime / bounceDuration), 0, 1);
				float signRatio		= Mathf.Sin(ratio * Mathf.PI*0.5f);
				float heightRatio	= Mathf.Sin(ratio * Mathf.PI);
				
				Vector3 newPos = PMath.Lerp(startPos, targetPos, signRatio);
				float curHeight = height * heightRatio;
				newPos.y += curHeight;
				
				body.transform.localPosition = newPos;
				
				// The do-while runs at least one frame and stops once the elapsed time covers
				// bounceDuration.
				yield return null;
			}while( remainTime > 0f );
		}
		else
		{
			// Fade path: alpha goes to 0 over 2 × battleSpeed while the body jumps to 1.3 times
			// its scale and bounces down to 0.6 times, wobbles between -20 and 20 degrees, and
			// rises 120 units.
			float duration = 2f * ContentsValue.battleSpeed;

			TKTweenAlpha.Begin( body.gameObject, duration, 0 );
			
			if (shadow != null)
			{
				shadow.renderer.enabled = false;
			}
			
			Vector3 scaleNow = body.transform.localScale;
			Vector3 scaleTo = scaleNow * 0.6f;
			body.transform.localScale = scaleNow * 1.3f;
			TweenScale ts = TweenScale.Begin( body.gameObject, 0.7f * ContentsValue.battleSpeed, scaleTo );
			ts.method = UITweener.Method.BounceIn;

			Vector3 localRot = body.transform.localRotation.eulerAngles;
			Vector3 targetRot = localRot;
			targetRot.z = 20;
			localRot.z = -20;
			body.transform.localRotation = Quaternion.Euler(localRot);
			
			TweenRotation tr = TweenRotation.Begin( body.gameObject, 0.25f * ContentsValue.battleSpeed, Quaternion.Euler(targetRot) );
			tr.style = UITweener.Style.PingPong;
			tr.method = UITweener.Method.EaseInOut;
			
			Vector3 upPos = body.transform.localPosition;
			upPos.y += 120;
			TweenPosition tp = TweenPosition.Begin( body.gameObject, 0.25f * ContentsValue.battleSpeed, upPos );
			tp.method = UITweener.Method.EaseInOut;
			
			yield return new WaitForSeconds( duration );
		}
		
		HideChat();
		
		// Both paths end with the body hidden and showKill cleared, which allows a later kill
		// visual.
		body.renderer.enabled = false;
		
		showKill = false;
	}
	
	public void ShowRemoveHidingVisual()
	{
		StartCoroutine( CO_RemoveHiding() );
	}
	
	/// <summary>
	/// Flashes the body black for half a second, then tweens back to the color it had before the
	/// flash.
	/// </summary>
	IEnumerator CO_RemoveHiding()
	{
		Init();
		
		Color orgColor = body.color;
		body.color = Color.black;
	
		CombatSound.PlaySFX(gameObject, soundPitch);
		AttachFX(WarcloudApp.BF.FX.RemoveHidingPrefab, new Vector3(0, 0, -20));

		yield return new WaitForSeconds(0.5f);
		
		TKTweenColor.Begin(body.gameObject, 0.5f, orgColor);

		yield return null;
	}
	
	void AttachDropFX()
	{
		AttachFX(WarcloudApp.BF.FX.DropUnitEffectPrefab, new Vector3(0, 0, -20));
	}

	void AttachHitFX()
	{
		if (isInfantry)
		{
			AttackedSound.PlaySFX(gameObject, soundPitch);
		}
		
		AttachFX(WarcloudApp.BF.FX.NormalHitPrefab, new Vector3(0, 80, -20));
	}
	
	/// <summary>
	/// Keeps the prefab's own z depth and centres the effect on the body; the effect is destroyed
	/// after 2 × battleSpeed seconds.
	/// </summary>
	void AttachFX(GameObject fxPrefab)
	{
		Vector3 fxPos = new Vector3(0, 0, fxPrefab.transform.localPosition.z);
		StartCoroutine(AddInstantFX(fxPrefab, "FX", fxPos, 2f));
	}
	
	void AttachFX(GameObject fxPrefab, Vector3 adjustPos)
	{
		// The offset is added to the prefab's z rather than replacing it, so the layering set in
		// the prefab is kept.
		Vector3 fxPos = new Vector3(adjustPos.x, adjustPos.y, adjustPos.z + fxPrefab.transform.localPosition.z);
		StartCoroutine(AddInstantFX(fxPrefab, "FX", fxPos, 2f));
	}

	/// <summary>
	/// Ground effects go on the unit object instead of the body, so they do not follow body tweens
	/// such as the bounce. Nothing here destroys them.
	/// </summary>
	void AttachGroundFX(GameObject fxPrefab)
	{
		Vector3 localPos = fxPrefab.transform.localPosition;
		var fx = AddPrefab(gameObject, fxPrefab, fxPrefab.name);
		fx.transform.localPosition = localPos;
		fx.transform.localScale = fxPrefab.transform.localScale;
		fx.transform.localRotation = Quaternion.identity;
	}

	IEnumerator AddInstantFX(GameObject fxPrefab, string fxName, Vector3 pos, float delayTime)
	{
		var fx = AddPrefab(body.gameObject, fxPrefab, fxName);
		
		Vector3 ps = body.transform.lossyScale;
		// Dividing by the body's world scale turns x and y into world-sized offsets: with a lossy
		// scale of 2, an x of 80 becomes a local 40.
		fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);
		
		yield return new WaitForSeconds( delayTime * ContentsValue.battleSpeed );
		
		Destroy( fx );
	}

	public void RemoveInfinityFX(string fxName)
	{
		GameObject obj;
		if (FXDict != null && FXDict.TryGetValue(fxName, out obj))
		{
			FXDict.Remove(fxName);
			Destroy(obj);
		}
	}

	/// <summary>
	/// Returns the existing effect when the name is already present, so repeated calls never stack
	/// duplicates. A positive showTime schedules removal by name; zero or less keeps the effect
	/// until something removes it.
	/// </summary>
	GameObject AddInfinityFX(GameObject fxPrefab, string fxName, Vector3 pos, float showTime)
	{
		if (FXDict == null)
		{
			FXDict = new Dictionary<string, GameObject>();
		}
		else if (FXDict.ContainsKey(fxName))
		{
			return FXDict[fxName];
		}
		
		Debug.LogWarning(fxName + " - prefab["+fxPrefab+"]");

		var fx = AddPrefab(gameObject, fxPrefab, fxName);
		
		Vector3 ps = gameObject.transform.lossyScale;
		fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);
		
		FXDict.Add(fxName, fx);

		if (showTime > 0)
		{
			Util.StartCoroutine(CO_RemoveInfinityEffect(fxName, showTime));
		}
		
		return fx;
	}
	
	IEnumerator CO_RemoveInfinityEffect(string fxName, float showTime)
	{
		yield return new WaitForSeconds(showTime);
		
		RemoveInfinityFX(fxName);
	}

	/// <summary>
	/// Full and small fury are mutually exclusive, so showing one removes the other before it is
	/// added. The prefab depends on whether the unit is infantry.
	/// </summary>
	public void AttachFuryFX(bool isFull, float showTime)
	{
		GameObject prefab = null;
		string fxName = string.Empty;
		if (isInfantry)
		{
			prefab = isFull ? WarcloudApp.BF.FX.FuryInfantryPrefab : WarcloudApp.BF.FX.FurySmallInfantryPrefab;
		}
		else
		{
			prefab = isFull ? WarcloudApp.BF.FX.FuryMechPrefab : WarcloudApp.BF.FX.FurySmallMechPrefab;
		}

		if (isFull)
		{
			fxName = "FX_Fury";
			HideFurySmallFX();
		}
		else
		{
			fxName = "FX_FurySmall";
			HideFuryFX();
		}
		AddInfinityFX(prefab, fxName, Vector3.zero, showTime);
	}
	
	public void HideFuryFX()
	{
		RemoveInfinityFX("FX_Fury");
	}
	
	public void HideFurySmallFX()
	{
		RemoveInfinityFX("FX_FurySmall");
	}
	
	public void HideFireLoop()
	{
		RemoveInfinityFX("FX_Fire");
	}

	void HideAllInfinityFXs()
	{
		HideFuryFX();
		HideFurySmallFX();
		HideFireLoop();
	}

	static ObjectPool sBattleChatPool = new ObjectPool();

	/// <summary>
	/// Reuses a freed bubble when the pool has one; otherwise it creates a new one under the UI
	/// camera's root object and registers it with the pool.
	/// </summary>
	static public GameObject AllocBattleChat()
	{
		GameObject battleChat = (GameObject)sBattleChatPool.Alloc();
		if (battleChat == null)
		{
			GameObject prefab = WarcloudApp.BF.UI.BattleUnitChatPrefab;
			battleChat = NGUITools.AddChild(WarcloudApp.UICam.mainObject, prefab);
			battleChat.name = "battle_unit_chat_panel";
			sBattleChatPool.Add(battleChat);
		}
		else
		{
			NGUITools.SetActive(battleChat, true);
		}

		return battleChat;
	}

	static public void FreeBattleChat(GameObject battleChat)
	{
		// The bubble is deactivated before it goes back to the pool, so a reused bubble starts
		// hidden until AllocBattleChat activates it.
		battleChat.active = false;
		NGUITools.SetActive(battleChat, false);
		sBattleChatPool.Free(battleChat);
	}

	/// <summary>
	/// Drains the free bubbles by allocating until Alloc returns null, destroys each one, then
	/// clears the pool.
	/// </summary>
	static public void ReleaseBattleChatPool()
	{
		while (true)
		{
			GameObject battleChat = (GameObject)sBattleChatPool.Alloc();
			if (battleChat == null)
				break;

			Destroy(battleChat);
		}

		sBattleChatPool.ReleaseAll();
	}

	GameObject mBattleChat;
	/// <summary>
	/// Seconds a bubble stays up; each ShowChat call restarts this countdown.
	/// </summary>
	float chatShowDelay = 4f;
	/// <summary>
	/// Shared by all units: the number of consecutive chat_&lt;type&gt;_&lt;n&gt; text keys found
	/// for each chat type.
	/// </summary>
	static Dictionary<string, int> chat_max_list = new Dictionary<string, int>();

	/// <summary>
	/// Only infantry speak. The bubble is allocated on first use and then kept, so later calls only
	/// swap the text and restart the timer.
	/// </summary>
	public void ShowChat(string chatType)
	{
		if (!isInfantry)
			return;

		if (mBattleChat == null)
		{
			GameObject battleChat = AllocBattleChat();
			battleChat.transform.localPosition = new Vector3(0, -180, 0);

			AttachUI au = battleChat.GetComponent<AttachUI>();
			if (au == null)
			{
				au = battleChat.AddComponent<AttachUI>();
			}

			au.Owner = body.gameObject;
			// The bubble follows the body with a 250 unit vertical offset.
			au.adjustPos = new Vector3(0, 250, 0);
			mBattleChat = battleChat;
		}

		string text = GetBattleChatText(chatType);

		_unit_chat_panel chatPanel = mBattleChat.GetComponent<_unit_chat_panel>();
		chatPanel.SetLabel(text);

		mHideBattleChatDelay = chatShowDelay;
	}

	public void HideChat()
	{
		if (mBattleChat != null)
		{
			FreeBattleChat(mBattleChat);
			mBattleChat = null;
		}
	}

	string GetBattleChatText(string chatType)
	{
		// Scans chat_<type>_0, _1 and so on up to the first missing key and caches that index as
		// the count. If keys 0 to 2 exist, the count is 3 and the pick below is 0, 1 or 2.
		if (!chat_max_list.ContainsKey(chatType))
		{
			for (int i = 0; i < 256; ++i)
			{
				string key = "chat_" + chatType + "_" + i;
				if (!LangConf.Has(key))
				{
					chat_max_list.Add(chatType, i);
					break;
				}
			}
		}
		
		int maxVal = chat_max_list[chatType];
		int randNum = Random.Range(0, maxVal);

		string langKey = string.Format("chat_{0}_{1}", chatType, randNum);
		return LangConf.GetText(langKey);
	}

	public bool hasInvincible
	{
		get { return mBuffs.Contains("invincible"); }
	}

	/// <summary>
	/// Returns early if the buff is already in the requested state. Otherwise it updates the fire
	/// loop and the buff list, then picks the shader by priority: invincible, then confusion, then
	/// original.
	/// </summary>
	public void ShowBuff(string buffCategory, bool show)
	{
		Init();
		
		if (mBuffs.Contains(buffCategory) == show)
			return;

		if (buffCategory == "fire")
		{
			if (show)
			{
                // Skips creating the fire loop when FX_Fire already exists.
                if (FXDict == null || !FXDict.ContainsKey("FX_Fire"))
                {
					GameObject fireLoop = (isInfantry == true) ? WarcloudApp.BF.FX.FireLoopInfantry : WarcloudApp.BF.FX.FireLoopMech;
					AddInfinityFX(fireLoop, "FX_Fire", Vector3.zero, 0f);
				}
			}
			else
			{
				HideFireLoop();
			}
		}

		if (show)
		{
			mBuffs.Add(buffCategory);
		}
		else
		{
			mBuffs.Remove(buffCategory);
		}
		
		// While invincible is present, any buff change here replays the start effect and the
		// sound.
		if ( mBuffs.Contains("invincible") )
		{
			AttachFX(WarcloudApp.BF.FX.InvincibleStartPrefab);
			SetShaderType(ShaderType.Invincible);
			
			SFXTable.Play(SFX.ENERGY_UP);
		}
		else if( mBuffs.Contains("confusion") )
		{
			SetShaderType(ShaderType.Confusion);
		}
		else
		{
			SetShaderType(ShaderType.Original);
		}
	}

	bool isPlayAction = false;
	
	/// <summary>
	/// Only spy attacks that have a target and combat data move the unit; every other call does
	/// nothing.
	/// </summary>
	public void PlayAction(string aniName, GameObject targetObj)
	{
		if( targetObj != null && bu_ != null && bu_.jcvalue_ != null )
		{
			if( aniName == "attack" )
			{
				switch( bu_.jcvalue_.unit_type )
				{
					case "spy":
					case "ger-spy":
						StartCoroutine( CO_PlayAction( targetObj, 0.6f, 160f ) );
						break;
				}
			}
		}
	}

	/// <summary>
	/// Hops toward the target over a delay scaled by battleSpeed, waits out the rest of the current
	/// clip, returns in a fixed 0.2 seconds, and finally snaps to the start. isPlayAction blocks
	/// overlapping runs.
	/// </summary>
	IEnumerator CO_PlayAction( GameObject targetObj, float approachDelay, float approachDist )
	{
		if( isPlayAction == true )
		{
			yield break;
		}
		
		isPlayAction = true;

		// 전투력 이펙트가 날아오기전까지 맞지 않도록 딜레이를 둠
		Vector3 startPos = transform.localPosition;
		Vector3 targetPos = targetObj.transform.localPosition;
		// Stops approachDist short of the target on the attacker's side. For a start x of -300 and
		// a target x of 200, the sign is -1, so the hop ends at x 40.
		targetPos.x += (approachDist * Mathf.Sign(startPos.x - targetPos.x));

		float totalAniTime = 0.01f;
		tk2dSpriteAnimationClip curClip = body.CurrentClip;
		
		if( curClip.frames != null )
		{
			// Clip length is frames divided by fps; it falls back to 0.01 when the clip has no
			// frames.
			totalAniTime = curClip.frames.Length / curClip.fps;
		}

		yield return new WaitForSeconds( 0.3f * ContentsValue.battleSpeed );

		float curTime = 0f;
		float totalTime = approachDelay * ContentsValue.battleSpeed;
		
		float heightUp = -140f;
		
		do
		{
			curTime += Time.deltaTime;
			
			try
			{
				float ratio = curTime / totalTime;
				ratio = Mathf.Sin(ratio * Mathf.PI * 0.5f);
				float heightRatio = Mathf.Sin(ratio * Mathf.PI);
				
				Vector3 newPos = (1 - ratio) * startPos + ratio * targetPos;
				// The arc goes along z, peaking at -140 halfway through the hop.
				newPos.z += heightUp * heightRatio;
				
				transform.localPosition = newPos;
			}
			catch( System.Exception )
			{
				break;
			}
			
			yield return null;
		}while( curTime < totalTime );
		
		// thief의 animation 시간만큼 멈춤
		yield return new WaitForSeconds( (totalAniTime-0.3f)*ContentsValue.battleSpeed );
		
		curTime = 0f;
		totalTime = 0.2f;
		
		do
		{
			curTime += Time.deltaTime;
			try
			{
				float ratio = curTime / totalTime;
				ratio = Mathf.Sin(ratio * Mathf.PI * 0.5f);
				
				Vector3 newPos = (ratio) * startPos + (1 - ratio) * targetPos;
				transform.localPosition = newPos;
			}
			catch( System.Exception )
			{
				break;
			}
			
			yield return null;
		}while( curTime < totalTime );
		
		try
		{
			transform.localPosition = startPos;
		}
		catch( System.Exception )
		{
		}
		
		isPlayAction = false;
	}

	/// <summary>
	/// Waits 0.55 + 1.1 × battleSpeed seconds, then spawns the shell 250 units past the unit in the
	/// attack direction and 200 toward the camera. It then yields until the bomb object's flight
	/// coroutine finishes.
	/// </summary>
	public IEnumerator CO_DoraBombVisual( GameObject targetObj )
	{
		float mainTime = 0.55f;
		float waitTime = 1.1f;
		
		if( waitTime > 0f )
		{
			yield return new WaitForSeconds( mainTime + (waitTime * ContentsValue.battleSpeed) );
		}

		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		
		string spriteImage = "railwaygun_bullet_C";
		GameObject bomb = wbf.fieldMgr.CreateBattleObject(0, 0, spriteImage);
		if (bomb != null)
		{
			// Attack direction comes from the area of the unit's first lattice cell, so the unit
			// must hold at least one cell.
			bool attackToLeft = !bu_.lattices[0].isLeftArea;

			Vector3 targetPos = targetObj.transform.position;

			Vector3 startPos = transform.position;
			startPos.x += (attackToLeft ? -1 : 1) * 250;
			startPos.z -= 200;
			bomb.transform.position = startPos;
			
			BattleObjectControl boc = bomb.GetComponent<BattleObjectControl>();
			
			// Flight time is max(0.5, 2.2 - 0.4 / battleSpeed) × battleSpeed. With battleSpeed 1
			// that is 1.8 seconds; with 0.5 it is 1.4 × 0.5 = 0.7 seconds.
			float adjustThrowTime = Mathf.Max( 0.5f, 2.2f-(1f/ContentsValue.battleSpeed)*0.4f );
			
			float totalThrowTime = adjustThrowTime * ContentsValue.battleSpeed;
			float throwHeight = 10000f;
			
			float	bombScale = 3;

			GameObject hitFXPrefab	= WarcloudApp.BF.FX.GroundExplosionPrefab;
			yield return StartCoroutine(boc.CO_ShowDoraBombingVisual(targetPos, attackToLeft, totalThrowTime, throwHeight, bombScale, hitFXPrefab));
		}
	}
}
