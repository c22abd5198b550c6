/*
 * Turns one map area's cover into a pressable tile that pulses while pressed, opens the expansion
 * tooltip on click, and can play an expansion effect and then fade out. ShowExpandEffect and
 * HideAfterExpandEffect share two flags, so a hide requested during the effect waits until the
 * effect coroutine finishes, whichever call comes first. The effect schedules FX instances across
 * a grid of tiles, and each instance is destroyed one second after it appears. Start records the
 * scale and colour that ShowSelect later restores, so it must run before any deselect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class MapExpandCover : GroundHandler
{
    public int areaIndex;
    
    /// <summary>
    /// Baseline captured in Start; every ShowSelect call resets to it first, so repeated pulses
    /// never compound the scale.
    /// </summary>
    private Vector3 mOrgScale;
    private Color mOrgColor;

    /// <summary>
    /// Set by HideAfterExpandEffect and read when the effect coroutine ends, so a hide requested
    /// mid-effect is deferred, not lost.
    /// </summary>
    private bool hideAfterExpandEffect;
    private bool showingExpandEffect;
    
    void Start()
    {
        mOrgScale = transform.localScale;

        tk2dSprite sp = GetComponent<tk2dSprite>();
        mOrgColor = sp.color;

        MeshCollider mc = GetComponent<MeshCollider>();
        if (mc != null)
        {
            // The collider is replaced with a generated single-tile isometric mesh at this scale,
            // so press hit-testing follows that shape rather than the sprite's mesh.
            float scaleRatio = 20f * 128f;
            Mesh mesh = Util.GetIsometricTileMesh(1, 1f * scaleRatio);
            mc.sharedMesh = mesh;
        }
    }
    
    void Update()
    {
    }
    
    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);
        if (pressed)
            ShowSelect(true);
        else
            ShowSelect(false);
    }

    protected override void OnDrag(Vector2 delta)
    {
        base.OnDrag(delta);
        // When the inherited deselect flag is false after a drag step, the highlight is dropped.
        if (!deselect)
            ShowSelect(false);
    }

    protected override void OnClick()
    {
        base.OnClick();
        
        // Clicks do nothing while the UI state disables click tooltips; ShowSelect checks the same
        // flag.
        if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.ClickPopupTooltip))
            return;
        
        // All open dialogs are closed first, so the expand tooltip opens alone.
        if (deselect && Mode.IsMine())
        {
            Util.CloseAllDialog();
            UI.TooltipHelper.MapExpand.Show(this);
        }
    }
    
    public void ShowExpandEffect()
    {
        StartCoroutine(CO_ShowExpandEffect());
    }
    
    public void HideAfterExpandEffect()
    {
        hideAfterExpandEffect = true;
        // With no effect running the fade starts now; otherwise CO_ShowExpandEffect starts it when
        // its wait ends.
        if (showingExpandEffect == false)
            HideExpandCover();
    }
    
    IEnumerator CO_ShowExpandEffect()
    {
        showingExpandEffect = true;
        
        SFXTable.Play(SFX.BUILDING_PRODUCE);

        yield return null;
        float zDepth = transform.localPosition.z;
        // Two passes over the CoverTileSize by CoverTileSize grid give every tile two FX, the
        // second pass shifted 0.7 s later; for example, phase 1 delays fall between 0.9 and 1.9 s.
        for (int phase = 0; phase < 2; ++phase)
        {
            for (int y = 0; y < WarcloudApp.CoverTileSize; ++y)
            {
                for (int x = 0; x < WarcloudApp.CoverTileSize; ++x)
                {
                    float tw = WarcloudApp.TileWidth * 0.5f;
                    float th = WarcloudApp.TileHeight * 0.5f;
                    // Isometric placement: x steps up-left and y steps up-right; tile (0,0) sits
                    // at (0, th) and tile (1,0) at (-tw, 2*th).
                    Vector3 pos = new Vector3((-x + y) * tw, (x + y + 1) * th, zDepth);
                    float startDelay = phase * 0.7f + UnityEngine.Random.Range(0.2f, 1.2f);
                    AttachFX(pos, startDelay);
                }
            }
        }

        // The effect counts as running for 2.5 s after scheduling; a deferred hide starts only
        // after this.
        yield return new WaitForSeconds(2.5f);
        showingExpandEffect = false;

        if (hideAfterExpandEffect)
            HideExpandCover();
    }    
    
    void HideExpandCover()
    {
        StartCoroutine(CO_HideExpandCover());
    }
    
    IEnumerator CO_HideExpandCover()
    {
        TKTweenAlpha.Begin(this.gameObject, 0.5f, 0);
        // The wait matches the 0.5 s tween, so the object is deactivated only once fully
        // transparent.
        yield return new WaitForSeconds(0.5f);
        this.gameObject.SetActiveRecursively(false);
        
        SFXTable.Play(SFX.BUILDING_CONSTRUCT);
    }

    void AttachFX(Vector3 posGap, float startDelay)
    {
        GameObject prefab = WarcloudApp.BC.FX.ExpandAreaPrefab;
        Vector3 pos = posGap;
        // The prefab's own local z is added to the cover's depth to keep the FX layered relative
        // to it.
        pos.z += prefab.transform.localPosition.z;
        StartCoroutine(AddInstantFX(prefab, "FX", pos, startDelay, 1f));
    }
    
    IEnumerator AddInstantFX(GameObject fxPrefab, string fxName, Vector3 pos, float startDelay, float delayTime)
    {
        yield return new WaitForSeconds(startDelay);
        
        GameObject fx = (GameObject)GameObject.Instantiate(fxPrefab);
        fx.name = fxName;
        fx.transform.parent = this.transform;
        
        // adjust local offset
        Vector3 ps = this.transform.lossyScale;
        // x and y are divided by the cover's world scale, so the tile offsets stay in world units
        // however the cover is scaled; z is left as is.
        fx.transform.localPosition = new Vector3(pos.x/ps.x, pos.y/ps.y, pos.z);
        
        yield return new WaitForSeconds(delayTime);
        Destroy(fx);
    }

    public void ShowSelect(bool sel)
    {
        if (!Mode.IsMine())
            return;
        
        if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.ClickPopupTooltip))
            return;
        
        tk2dSprite sp = GetComponent<tk2dSprite>();
        if (sp == null)
            return;
        
        if (sel)
        {
            sp.color = Util.ColorMapExpand;
            
            // move effect
            Vector3 to = this.transform.localScale*1.01f;
            this.transform.localScale = mOrgScale;
            TweenScale tween = TweenScale.Begin(this.gameObject, 0.5f, to);
            tween.method = UITweener.Method.EaseInOut;
            tween.style = UITweener.Style.PingPong;
        }
        else
        {
            sp.color = mOrgColor;
            // Deselecting restores the colour and scale and stops any running pulse tween.
            TweenScale tween = GetComponent<TweenScale>();
            this.transform.localScale = mOrgScale;
            if (tween != null)
                tween.enabled = false;
        }
    }
}
