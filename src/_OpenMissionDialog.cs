/*
 * On click, waits a frame, then opens the mission popup unless a mission UI already exists.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 출격하기
/// </summary>
public class _OpenMissionDialog : UI.ClickHandler
{
    protected override IEnumerator TurnOnTarget()
    {
        yield return null;

        if (null != WarcloudApp.BC.UI.Mission)
        {
            yield break;
        }

        Helper.View.PopupMissionDialog();
    }
}
