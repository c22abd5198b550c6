/*
 * Shows an accessory animation on top of a unit's body sprite, which must be this object's parent.
 * Init starts the addon clip on the frame matching the body's current sprite and copies the body's
 * scale; LateUpdate then keeps the addon's layer and alpha equal to the parent's each frame.
 */
using UnityEngine;

public class UnitAddon : MonoBehaviour
{
    tk2dAnimatedSprite bodyAnim;
    public tk2dAnimatedSprite addonAnim;
    public string item_prefix = "sunglass";
    bool mInit;

	void Start()
	{
        Init();
	}

    public void Init()
    {
        // Guarded so callers can run Init before Start without it starting twice; addonAnim must
        // be assigned and the parent must exist.
        if (!mInit)
        {
            mInit = true;

            bodyAnim = this.transform.parent.GetComponent<tk2dAnimatedSprite>();

            if (bodyAnim != null && !string.IsNullOrEmpty(item_prefix))
            {
                string state = "idle";
                // With the default prefix this gives "sunglass_us_sniper_idle"; the state is
                // fixed, so the addon always plays its idle clip.
                string clip = item_prefix + "_us_sniper_" + state;

                int frameIndex = 0;
                tk2dSpriteAnimationClip bodyClip = bodyAnim.CurrentClip;
                if (bodyClip != null)
                {
                    tk2dSpriteDefinition bodySprite = bodyAnim.GetCurrentSpriteDef();
                    // Finds the index of the body's current sprite in its clip by name, so the
                    // addon starts in step; with no clip or no match it starts at frame 0.
                    for (int i = 0; i < bodyClip.frames.Length; i++)
                    {
                        tk2dSpriteAnimationFrame bodyAnimFrame = bodyClip.frames[i];
                        tk2dSpriteDefinition bodySpriteDef = bodyAnimFrame.spriteCollection.spriteDefinitions[bodyAnimFrame.spriteId];
                        if (bodySpriteDef.name == bodySprite.name)
                        {
                            frameIndex = i;
                            break;
                        }
                    }
                }

                addonAnim.PlayFromFrame(clip, frameIndex);

                addonAnim.scale = bodyAnim.scale;
            }
        }
    }

    void Update()
    {
	}

    void LateUpdate()
    {
        // Follows the parent's layer so both sprites are drawn or culled by the same cameras.
        if (transform.parent.gameObject.layer != this.gameObject.layer)
        {
            this.gameObject.layer = transform.parent.gameObject.layer;
        }
        if (bodyAnim != null)
        {
            // 같이 알파 처리 
            float alpha = bodyAnim.color.a;
            // Writing only on change avoids setting the sprite color every frame.
            if (alpha != addonAnim.color.a)
            {
                Color c = addonAnim.color;
                c.a = alpha;
                addonAnim.color = c;
            }
        }
    }
}
