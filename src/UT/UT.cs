/*
 * Gathers small helpers used around the game: rounding and vector-offset math, shared RPC callback
 * delegate types, a static estimate of resource memory by category, RPC result handlers that run
 * as coroutines, and accessors for the current combat. MemoryChecker keeps static counters that
 * Collect adds to, Reset clears and status formats. Each RPCHandlers constructor fills one success
 * slot and one error slot, each either a plain delegate or a coroutine-returning RPCClient
 * handler. Its coroutines wait some frames, run any plain callback, then start any coroutine
 * callback and wait for it. WCombatIssueInterface reads Warcloud.Instance.CombatIssue and gates
 * two of its values on Mode.State.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace UT
{
    public class Math
    {
        /// <summary>
        /// Rounds halves up toward positive infinity by flooring and checking the remainder: 2.5
        /// floors to 2 with remainder 0.5, giving 3, and -2.5 floors to -3 with remainder 0.5,
        /// giving -2.
        /// </summary>
        public static int RoundToInt(float _in)
        {
            int i = Mathf.FloorToInt(_in);
            float left = _in - i;
            if (0.5f <= left) return i + 1;
            return i;
        }

        /// <summary>
        /// Builds and returns a new offset vector from the components of _v.
        /// </summary>
        public static Vector3 AddVector(Vector3 _v, float _x, float _y, float _z)
        {
            return new Vector3(_v.x + _x, _v.y + _y, _v.z + _z);
        }
    }
    
}

public class Delegate
{
    public delegate void VoidDelegate();
    public delegate void VoidString(string arg);
    public delegate void MyErrorHandler(object req, RPCClient client);
    public delegate void MyOKHandler(object req, RPCClient client);
}

/// <summary>
/// Static running totals of estimated resource memory in bytes, computed from texture dimensions
/// and format rather than measured. They only grow through Collect until Reset is called.
/// </summary>
public class MemoryChecker
{
    public static int textures = 0;
    public static int textureSize = 0;
    public static int animations = 0;
    public static int animationSize = 0;
    /// <summary>
    /// Native texture IDs already counted for animations. A sprite sheet shared by several clips or
    /// animations adds its size only once until Reset.
    /// </summary>
    private static HashSet<int> aniTextureID = new HashSet<int>();
    public static int fonts = 0;
    public static int fontSize = 0;
    public static int gui = 0;
    public static int guiSize = 0;

    public static int totalSize = 0;

    public static void Reset()
    {
        textures = textureSize = 0;
        animations = animationSize = 0;
        aniTextureID.Clear();
        fonts = fontSize = 0;
        gui = guiSize = 0;
        totalSize = 0;
    }

    /// <summary>
    /// The category string decides which cast is done, so a resource of the wrong type throws
    /// InvalidCastException. A null resource only logs a warning and counts nothing.
    /// </summary>
    public static void Collect(string category, string name, object resource) {
        if (resource == null)
        {
            if (DebugHelper.enableLog)
                Debug.LogWarning("[Missing Resource] "+name);
            return;
        }

        int size = 0;
        if (category == "texture")
        {
            Texture2D tex = (Texture2D)resource;
            size = GetTextureSize(tex);
            textures++;
            textureSize += size;
        }
        else if (category == "gui")
        {
            // gui and font only raise their counts: size stays 0 here, so guiSize, fontSize and
            // totalSize do not grow for them.
            gui++;
            guiSize += size;
        }
        else if (category == "font")
        {
            fonts++;
            fontSize += size;
        }
        else if (category == "ani")
        {
            tk2dSpriteAnimation anim = (tk2dSpriteAnimation)resource;
            int sheets = 0;
            // Walks every frame of every clip down to its sprite collection's textures, counting
            // each texture that is not yet recorded in aniTextureID.
            for (int i = 0; i < anim.clips.Length; i++)
            {
                tk2dSpriteAnimationClip clip = anim.clips[i];
                for (int num = 0; num < clip.frames.Length; num++)
                {
                    tk2dSpriteCollectionData sheet = clip.frames[num].spriteCollection;
                    for (int j = 0; j < sheet.textures.Length; j++)
                    {
                        Texture2D tex = (Texture2D)sheet.textures[j];
                        int tid = tex.GetNativeTextureID();
                        if (aniTextureID.Contains(tid)) continue;
                        sheets++;
                        aniTextureID.Add(tid);
                        size += GetTextureSize(tex);
                    }
                }
            }
            if (DebugHelper.enableLog)
                Debug.Log("#sheets="+sheets);
            // animations counts newly seen sheets, not animation assets, so an animation whose
            // sheets were all seen earlier adds 0.
            animations += sheets;
            animationSize += size;
        }
        else
        {
            if (DebugHelper.enableLog) Debug.LogError("invalid category:" + category);
        }

        // Unknown categories still reach this line with size 0, so they change nothing.
        totalSize += size;
    }

    /// <summary>
    /// The size in bytes, from each format's bytes per pixel: e.g. a 1024x1024 RGBA32 texture gives
    /// 1024*1024*4 = 4194304. Formats not listed default to 4.
    /// </summary>
    public static int GetTextureSize(Texture2D tex)
    {
        float bytesPerPixel = 4;
        switch (tex.format)
        {
            case TextureFormat.Alpha8: bytesPerPixel = 1; break;
            case TextureFormat.ARGB4444: bytesPerPixel = 2; break;
            case TextureFormat.RGB24: bytesPerPixel = 3; break;
            case TextureFormat.RGBA32: bytesPerPixel = 4; break;
            case TextureFormat.ARGB32: bytesPerPixel = 4; break;
            case TextureFormat.RGB565: bytesPerPixel = 2; break;
            case TextureFormat.DXT1: bytesPerPixel = 0.5f; break;
            case TextureFormat.DXT5: bytesPerPixel = 1; break;
            case TextureFormat.BGRA32: bytesPerPixel = 4; break;
            case TextureFormat.PVRTC_RGB2: bytesPerPixel = 0.25f; break;
            case TextureFormat.PVRTC_RGB4: bytesPerPixel = 0.5f; break;
            case TextureFormat.PVRTC_RGBA2: bytesPerPixel = 0.25f; break;
            case TextureFormat.PVRTC_RGBA4: bytesPerPixel = 0.5f; break;
            case TextureFormat.ETC_RGB4: bytesPerPixel = 0.5f; break;
            case TextureFormat.ATC_RGB4: bytesPerPixel = 4; break;
            case TextureFormat.ATC_RGBA8: bytesPerPixel = 4; break;
            case TextureFormat.ATF_RGB_DXT1: bytesPerPixel = 0.5f; break;
        }

        // Counts only the base level with truncation: a 3x3 DXT1 texture gives 9*0.5 = 4.5, which
        // becomes 4.
        int size = (int)(tex.width * tex.height * bytesPerPixel);
        return size;
    }

    /// <summary>
    /// Sizes are shown in millions of bytes with two decimals, e.g. textureSize 4194304 shows as
    /// 4.19M. VM is the managed heap size read without forcing a collection. Outside the editor the
    /// result is empty.
    /// </summary>
    public static string status {
        get {
            if(Application.isEditor)
                return string.Format("texture:{0:F2}M({1}) ani:{2:F2}M({3}) total:{4:F2}M VM:{5:F2}M",
                    textureSize/(1000000.0f), textures, animationSize/1000000.0f, animations, totalSize/1000000.0f, GC.GetTotalMemory(false)/1000000.0f);
            else
                return string.Empty;
        }
    }
}

/// <summary>
/// Exactly one success field and one error field are set by each constructor, and the other field
/// of each pair stays null. The fields named with En hold coroutine handlers that are run through
/// Util.StartCoroutine.
/// </summary>
public class RPCHandlers
{
    protected Delegate.MyOKHandler okhandler_;
    protected RPCClient.OKHandler okhandlerEn_;
    protected Delegate.MyErrorHandler errhandler_;
    protected RPCClient.ErrorHandler errhandlerEn_;

    public RPCHandlers(Delegate.MyOKHandler _okh, Delegate.MyErrorHandler _erh)
    {
        okhandler_ = _okh;
        errhandler_ = _erh;
    }

    public RPCHandlers(RPCClient.OKHandler _okh, Delegate.MyErrorHandler _erh)
    {
        okhandlerEn_ = _okh;
        errhandler_ = _erh;
    }

    public RPCHandlers(Delegate.MyOKHandler _okh, RPCClient.ErrorHandler _erh)
    {
        okhandler_ = _okh;
        errhandlerEn_ = _erh;
    }

    public RPCHandlers(RPCClient.OKHandler _okh, RPCClient.ErrorHandler _erh)
    {
        okhandlerEn_ = _okh;
        errhandlerEn_ = _erh;
    }

    // to be override
    public virtual IEnumerator OKHandler(object req, RPCClient client)
    {
        // Waits one frame before any callback runs.
        yield return null;

        if(okhandler_ != null)
        {
            okhandler_(req, client);
        }

        if (okhandlerEn_ != null)
        {
            // Waits for the coroutine callback to finish so that RefreshTopMenu runs after both
            // kinds of callback.
            yield return Util.StartCoroutine(okhandlerEn_(req, client));
        }

        Util.RefreshTopMenu();
    }

    public virtual IEnumerator ErrorHandler(object req, RPCClient client)
    {
        // req must be an RPCRequest, or this cast throws when the coroutine first advances.
        RPCRequest rcv = (RPCRequest)req;

        yield return null;

        JsonError err = rcv.error;
        // handle error message for rpc send error
        // NOTE this is invoked after login

        // last 5 frames comment
        for(int i=0;i<5;i++) yield return null;

        // The error goes to the analytics call whether or not debug is enabled.
        BaseExternalAPICaller.CallFlurryError("RPCClientErr", err.type+" "+err.message, "RPClient");

        if (DebugConfig.enableDebug)
        {
            Log.Warning(err.type + ": " + err.message);
            Util.AddNotification(rcv.uri,err.type + ": " + err.message);

            string dumpText = err.type + err.message;
            // In debug builds the error text is also sent back as an ErrorReport, with handlers
            // that do nothing.
            ErrorReport hb = new ErrorReport(Version.version, dumpText);
            Util.RPC_Send(hb, new RPCHandlers(
                delegate(object req1, RPCClient client1) { return; },
                delegate(object req1, RPCClient client1) { return; }
            ));
        }

        if (DebugConfig.isMapEditor)
        {
            // for game map editor,mainly used to fix resource position, ignore unsync error
        }
        else
        {
            // The error dialog is shown unless running as the map editor.
            Helper.View.Modal.ShowErrorDialog(err);
        }

        if (DebugHelper.enableLog)
            Debug.LogWarning(string.Format("[{0}] {1}", err.type, err.message));

        // Caller callbacks run last, after logging and the dialog, with the plain one before the
        // coroutine one.
        if (errhandler_ != null)
        {
            errhandler_(req, client);
        }

        if (errhandlerEn_ != null)
        {
            yield return Util.StartCoroutine(errhandlerEn_(req, client));
        }

    }

    /// <summary>
    /// Waits the same frames and runs the same callbacks as ErrorHandler, but sends no analytics
    /// event, sends no report and shows no dialog.
    /// </summary>
    public virtual IEnumerator DirectErrorHandler(object req, RPCClient client)
    {
        RPCRequest rcv = (RPCRequest)req;

        yield return null;

        JsonError err = rcv.error;
        // handle error message for rpc send error
        // NOTE this is invoked after login

        // last 5 frames comment
        for (int i = 0; i < 5; i++) yield return null;

        if (DebugConfig.enableDebug)
        {
            Log.Warning("[DIRECT]" + err.type + ": " + err.message);
            Util.AddNotification(rcv.uri, err.type + ": " + err.message);
        }

        if (DebugHelper.enableLog)
            Debug.LogWarning(string.Format("[{0}] {1}", err.type, err.message));

        if (errhandler_ != null)
        {
            errhandler_(req, client);
        }

        if (errhandlerEn_ != null)
        {
            yield return Util.StartCoroutine(errhandlerEn_(req, client));
        }

    }

}

public class WCombatIssueInterface
{
    /// <summary>
    /// Non-null only while Mode.State is COMBAT_MINE. CombatType below is likewise gated on
    /// COMBAT_NEW, while JCombat and JCombatType are returned in any state.
    /// </summary>
    public WCombat MyCombat
    {
        get
        {
            if (Mode.State == Mode.STATE.COMBAT_MINE)
            {
                return Warcloud.Instance.CombatIssue.Combat;
            }
            return null;
        }
    }

    public WCombatType CombatType
    {
        get
        {
            if (Mode.State == Mode.STATE.COMBAT_NEW)
            {
                return Warcloud.Instance.CombatIssue.CombatType;
            }
            return null;
        }
    }

    public JsonCombat JCombat
    {
        get
        {
            return Warcloud.Instance.CombatIssue.JCombat;
        }
    }

    public JsonCombatType JCombatType
    {
        get
        {
            return Warcloud.Instance.CombatIssue.JCombatType;
        }
    }

}
