/*
 * Opens the system friends dialog only when no dialog tagged "systemFriends" exists yet. It waits
 * one frame, creates the dialog and slides it in over the owner.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class _OpenSystemFriends : _FriendClickHandlerBase
    {
        protected override IEnumerator OnClickTarget()
        {
            if (ObjectTag.Find(ObjectType.Dialog, "systemFriends") == null)
			{
            	yield return null;
	
				var go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, Owner.Owner.SystemFriends_Prefab, "SystemFriendsDialog");
	            WCSlideWindow.SlideDown(Owner.gameObject, go);
			}
        }
    }
}
