/*
 * Drives an aide portrait. If the stored sprite name starts with "npc", the face is drawn in a
 * separate face panel with an emotion overlay; otherwise a plain UI sprite is shown. SetFace
 * stores the sprite and name and calls Init, which creates the face panel once. SetEmotion appends
 * a suffix from a table to the stored sprite name to pick the overlay. Update counts the emotion
 * down back to Normal and, once no emotion is holding, schedules a random Happy or Wink every 1 to
 * 15 seconds. The class is not a MonoBehaviour, so its owner must call Update each frame.
 */
using UnityEngine;

[System.Serializable]
public class NPCAdjutant
{
	public enum Emotion
	{
		Normal,
		Happy,
		Sad,
		Confusion,
		Wink,
		/// <summary>
		/// Smile and Tearful take the values of Happy and Sad, so they use the same table entries
		/// and suffixes.
		/// </summary>
		Smile = Happy,
		Tearful = Sad
	};
    
	public static float InfinityEmotionTime = 99999f;
    
	/// <summary>
	/// Suffix appended to the face sprite name for each emotion. Normal's empty suffix makes
	/// SetEmotion hide the overlay. Example: face "npc_a" with Wink becomes "npc_a_wink".
	/// </summary>
	private static System.Collections.Generic.Dictionary<Emotion, string> sEmotionInfo = new System.Collections.Generic.Dictionary<Emotion, string>() {
		{ Emotion.Normal, string.Empty },
		{ Emotion.Happy, "_victory" },
		{ Emotion.Sad, "_defeat" },
		{ Emotion.Confusion, "_sw" },
		{ Emotion.Wink, "_wink" },
	};

	//	face
	public UnityEngine.Vector2
		FaceSize = new UnityEngine.Vector2(0f,0f);
	public UISprite					Sprite_Face = null;
	public UISprite					Sprite_FaceEmotion = null;
	
	//	info
	public UILabel					Label_Name = null;

	//	attr - taken from meta.aideTypes
	public static JsonAideType GetNPCInfo( string npcType )
	{
		JsonAideType jn = null;
		// Unknown types leave jn null, so callers get null.
		Mode.meta.aideTypes.TryGetValue( npcType, out jn );
		
		return jn;
	}
	
	private npc_face_panel			FacePanel = null;
    private string mSpriteName = null;
	private string mName = null;
	private bool mInit = false;

	private bool is_npc
	{
		get
		{
			// Chooses between the face panel path and the plain sprite path; a null name counts as
			// not an NPC.
			return mSpriteName == null ? false : mSpriteName.StartsWith("npc");
		}
	}

	/// <summary>
	/// Percent chance that a random emotion is Happy rather than Wink; it is compared against a
	/// roll of 0 to 99.
	/// </summary>
	private int randomHappyRatio = 80;
	private Vector3 orgFaceScale;
	
	public void Init()
	{
		if( !mInit )
		{
			// At least one of Label_Name or Sprite_Face must be set; the panel goes under the
			// parent of the label, or of the face sprite when there is no label.
			GameObject hintObj = ( null == Label_Name ) ? Sprite_Face.gameObject : Label_Name.gameObject;
			
			FacePanel = UI.TooltipUtil.AddFacePanel( hintObj.transform.parent.gameObject );
            FacePanel.Init();
			if (Sprite_Face != null)
			{
				// Keeps the designer-set scale so later resizes start from it rather than from an
				// already resized value.
				orgFaceScale = Sprite_Face.transform.localScale;
			}
			SetActiveEmotionSprite(false);
			mInit = true;
		}
	}

	public void SetNPC( JsonAideType jn )
	{
		SetFace (jn.id);
	}

    public void SetFace( string npcType ) 
    {
        JsonAideType jn = GetNPCInfo( npcType );
        if( jn != null )
        {
            SetFace( jn.sprite, jn.name );
        }
    }

    public void Refresh()
    {
        if (!System.String.IsNullOrEmpty(mSpriteName))
        {
            // Reapplies the stored face and name; does nothing before the first SetFace.
            SetFace(mSpriteName, mName);
        }
    }

	public void SetFace( string spriteFace, string name  )
	{
		// Init runs its body only once because of mInit, so every SetFace can call it.
		Init();
		mSpriteName = spriteFace;
        mName = name;

		if( Label_Name != null )
		{
			Label_Name.text = name;
		}
		
		// Clears the overlay left from the previous face.
		SetActiveEmotionSprite( false );
		
		if (is_npc)
		{
			UIHelper.SetActive( FacePanel.gameObject, true );
			FacePanel.face.spriteId = FacePanel.face.GetSpriteIdByName( spriteFace );
			if( Sprite_Face != null )
			{
				UIHelper.SetActive( Sprite_Face.gameObject, false );

				// The panel face takes over the hidden sprite's frame, sized from its original
				// scale.
				Util.ResizeFixedSizeSprite( FacePanel.face, FacePanel.orgSpriteScale, orgFaceScale, FacePanel.orgSpritePos);
			}
			var localPos = FacePanel.face.transform.localPosition;
			// Snaps x and y to whole units and keeps z.
			FacePanel.face.transform.localPosition = new Vector3((int)localPos.x, (int)localPos.y, localPos.z);
		}
		else
		{
			if (FacePanel != null)
			{
				UIHelper.SetActive( FacePanel.gameObject, false );
			}
			
			if( Sprite_Face != null )
			{
				Sprite_Face.spriteName = spriteFace;
				UIHelper.SetActive( Sprite_Face.gameObject, true );
				
				Util.ResizeFixedSizeSpriteEx( Sprite_Face, orgFaceScale );
			}
		}
	}
	
	private void SetActiveEmotionSprite( bool enable )
	{
		if( Sprite_FaceEmotion != null )
		{
			// The plain emotion sprite shows only for non-NPC faces; the panel's emotion sprite
			// follows enable directly.
			UIHelper.SetActive( Sprite_FaceEmotion.gameObject, enable && !is_npc );
		}

		if (FacePanel != null)
		{
			UIHelper.SetActive( FacePanel.emotion.gameObject, enable );
		}
	}
	
	public void SetEmotion( Emotion emotion, float delayTime )
	{
		string spriteFaceWithEmotion;
		// For non-NPC faces the call does nothing.
		if( is_npc && sEmotionInfo.TryGetValue( emotion, out spriteFaceWithEmotion ))
		{
			if( string.IsNullOrEmpty( spriteFaceWithEmotion ) )
			{
				SetActiveEmotionSprite( false );
			}
			else
			{
				SetActiveEmotionSprite( true );

				string spriteName = mSpriteName + spriteFaceWithEmotion;

				FacePanel.emotion.spriteId = FacePanel.emotion.GetSpriteIdByName( spriteName );
				FacePanel.emotion.scale = FacePanel.face.scale;

				var pos = FacePanel.face.transform.localPosition;
				// The overlay copies the face's position, one unit further along -z, and also its
				// scale, so it covers the face.
				pos.z = pos.z + -1;
				
				FacePanel.emotion.transform.localPosition = pos;
				FacePanel.emotion.transform.localScale = FacePanel.face.transform.localScale;

				// Both timers start at delayTime: one reverts to Normal, the other holds off
				// random emotions. A delayTime of 0 leaves the emotion showing, because Update
				// only counts down positive values.
				mEmotionDelayTime = delayTime;
				emotionBlockTime = delayTime;
			}
		}
	}

	private float mEmotionDelayTime = 0;
	private float emotionBlockTime = 0;
	
	private float nextRandomEmotionTime = 0;
	
	public void Update()
	{
		if( mEmotionDelayTime > 0f )
		{
			mEmotionDelayTime -= Time.deltaTime;
			if( mEmotionDelayTime <= 0 )
			{
				// Normal has an empty suffix, so this hides the overlay.
				SetEmotion( Emotion.Normal, 0f );
			}
		}

		if( emotionBlockTime > 0 )
		{
			emotionBlockTime -= Time.deltaTime;
		}
		else
		{
			if( nextRandomEmotionTime > 0 )
			{
				nextRandomEmotionTime -= Time.deltaTime;
				if( nextRandomEmotionTime <= 0 )
				{
					DoRandomEmotion();
				}
			}
			else
			{
				// When nothing is pending, a delay of 1 to 15 seconds is chosen; it counts down in
				// later frames.
				nextRandomEmotionTime = UnityEngine.Random.Range(1f, 15f);
			}
		}
	}

	private void DoRandomEmotion()
	{
		// Random emotions last 0.4 to 1.5 seconds; with a ratio of 80, rolls 0 to 79 give Happy.
		float btime = UnityEngine.Random.Range(0.4f, 1.5f);
		if( UnityEngine.Random.Range(0,100) < randomHappyRatio)
		{
			SetEmotion( Emotion.Happy, btime );
		}
		else
		{
			SetEmotion( Emotion.Wink, btime );
		}
	}
}
