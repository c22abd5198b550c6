/*
 * Posts game content to Facebook in three ways: a screenshot uploaded to me/photos, a feed post to
 * me/feed with a configured picture URL, and a feed dialog sent through FB.Feed to an optional
 * recipient. Each method looks up a JsonFacebookShare entry by share_key in
 * Mode.meta.facebookShares. It then fills that entry's "[key]" placeholders from the dictionary
 * and lets a "message" entry replace the description. The two coroutines keep the loading
 * indicator up while the request is pending. On success they report the share through
 * Helper.Net.SendFBShare and show a confirmation; the friend message reports the share but shows
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

public class FBHelper
{
    public static IEnumerator CO_FacebookScreenShotFeed(string share_key, Dictionary<string, string> dicts)
    {

        JsonFacebookShare jfs = null;
        // An unknown key logs an error and ends the coroutine before any UI changes.
        if (!Mode.meta.facebookShares.TryGetValue(share_key, out jfs))
        {
            Debug.LogError(" cannot find share key " + share_key);
            yield break;
        }

        //--------------------------------------
        string title = jfs.title;
        string desc = jfs.description;
        // use_evvovex_market picks link_evvovex over link; all three methods make the same choice.
        string linkurl = (ContentsConfig.use_evvovex_market == true) ? jfs.link_evvovex : jfs.link;
        string actionname = jfs.actionname;

        // Each dictionary key replaces its bracketed token, e.g. title "Reached [level]" with
        // {"level":"5"} becomes "Reached 5"; tokens with no matching key stay as written.
        foreach( string key in dicts.Keys )
        {
            title = title.Replace("[" + key + "]", dicts[key]);
            desc = desc.Replace("[" + key + "]", dicts[key]);

        }

        // This runs after the replacement loop, so a "message" entry overwrites the whole
        // description, including any text just substituted into it.
        if (dicts.ContainsKey("message"))
        {
            desc = dicts["message"];
        }

        //--------------------------------------
        yield return null;

        int width = Screen.width;
        int height = Screen.height;
		// The texture is full-screen RGB24 without mipmaps, sized to match the rectangle that
		// ReadPixels copies into it.
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);

		// read pixel after end frame
		yield return new WaitForEndOfFrame();
		// ReadPixels copies from the active render target, which holds the finished frame only
		// after WaitForEndOfFrame has been awaited.
		texture.ReadPixels (new Rect(0.0f, 0.0f, width, height), 0, 0);
		texture.Apply ();

		byte[] screenshot = texture.EncodeToPNG();
		// The loading indicator is turned on only after the pixels are read, so it cannot appear
		// in the screenshot.
		Util.ShowLoadingWait(true);
        //--------------------------------------
        yield return null;

        // When the server flag is off, title and description are sent as empty fields rather than
        // omitted; the link and action name still go out.
        if (Util_ServerValue.facebook_desc_IsEnable() == false)
        {
            title = string.Empty;
            desc = string.Empty;
        }

        
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "WSFacebookCapture.png");
        wwwForm.AddField("message", title);
        wwwForm.AddField("link", linkurl);
        wwwForm.AddField("description", desc);
        wwwForm.AddField("actionName", actionname);

        bool waitingForResponse = true;

        // The callback clears the wait flag whether or not the request failed; on error nothing is
        // shown and the loop below simply ends.
        FB.API("me/photos", HttpMethod.POST, delegate(FBResult result)
        {
            waitingForResponse = false;

            if (string.IsNullOrEmpty(result.Error))
            {
                Helper.Net.SendFBShare();
                Helper.View.Modal.ShowSimpleConfirm("completed_fb_posting");
            }
        }, wwwForm);

        yield return null;

		// This loop has no time limit, so the loading indicator stays until the callback runs.
		while (waitingForResponse) 
		{
			yield return null;
		}

		Util.ShowLoadingWait (false);
    }
    
    public static IEnumerator CO_PostOnMyWall(string share_key, Dictionary<string, string> dicts)
    {
        JsonFacebookShare jfs = null;
        if (!Mode.meta.facebookShares.TryGetValue(share_key, out jfs))
        {
            Debug.LogError(" cannot find share key " + share_key);
            yield break;
        }

        // Here the indicator is shown before the text is built, since no screenshot has to be
        // taken first.
        Util.ShowLoadingWait(true);

        yield return null;

        //--------------------------------------
        string title = jfs.title;
        string desc = jfs.description;
        string linkurl = (ContentsConfig.use_evvovex_market == true) ? jfs.link_evvovex : jfs.link;
        string actionname = jfs.actionname;

        foreach (string key in dicts.Keys)
        {
            title = title.Replace("[" + key + "]", dicts[key]);
            desc = desc.Replace("[" + key + "]", dicts[key]);

        }

        if (dicts.ContainsKey("message"))
        {
            desc = dicts["message"];
        }

        //--------------------------------------
        yield return null;

        if (Util_ServerValue.facebook_desc_IsEnable() == false)
        {
            title = string.Empty;
            desc = string.Empty;
        }

        //--------------------------------------
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField ("message", title);
		wwwForm.AddField ("link", linkurl);
		// Instead of uploaded bytes, this post refers to the configured jfs.image picture.
		wwwForm.AddField ("picture", jfs.image);
		wwwForm.AddField ("description", desc);
		wwwForm.AddField ("actionName", actionname);

		bool waitingForResponse = true;
		FB.API("me/feed", HttpMethod.POST, delegate(FBResult result)
		{
			waitingForResponse = false;

			if (string.IsNullOrEmpty(result.Error))
			{
				Helper.Net.SendFBShare();
				Helper.View.Modal.ShowSimpleConfirm("completed_fb_posting");
			}
		}, wwwForm);

		yield return null;
		//--------------------------------------

		float timeOut = 30.0f;
		// Waits about 30 seconds of frame time at most; after that the indicator is hidden, even
		// if the callback and its confirmation arrive later.
		while (waitingForResponse)
        {
            timeOut -= Time.deltaTime;
            if (timeOut < 0) break;

            yield return null;
        }

        Util.ShowLoadingWait(false);
    }

    public static void SendFacebookMessageToFriend( string share_key, Dictionary<string, string> dicts)
    {
        JsonFacebookShare jfs = null;
        if (!Mode.meta.facebookShares.TryGetValue(share_key, out jfs))
        {
            // Unlike the coroutines, a missing key returns here without logging.
            return;
        }

        string title = jfs.title;
        string desc = jfs.description;
        string image = jfs.image;
        string linkurl = (ContentsConfig.use_evvovex_market == true) ? jfs.link_evvovex : jfs.link;
        string actionname = jfs.actionname;

        foreach (string key in dicts.Keys)
        {
            title = title.Replace("[" + key + "]", dicts[key]);
            desc = desc.Replace("[" + key + "]", dicts[key]);
        }

        if(dicts.ContainsKey("message"))
        {
            desc = dicts["message"];
        }

        string fbid = string.Empty;
        // fbid names the recipient; without it an empty string is passed as the target id. This
        // method does not check the server description flag and shows no loading indicator.
        if( dicts.ContainsKey("fbid"))
        {
            fbid = dicts["fbid"];
        }

        FB.Feed(fbid, linkurl, string.Empty, title, desc, image, string.Empty, actionname, string.Empty, string.Empty, null, delegate(FBResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                Helper.Net.SendFBShare();
            }
        });
    }


}
