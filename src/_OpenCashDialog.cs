/*
 * On click, waits one frame and then opens the cash purchase popup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 현금구입
/// </summary>
public class _OpenCashDialog : UI.ClickHandler
{
    protected override IEnumerator TurnOnTarget()
    {
        yield return null;

        Helper.View.PopupCashDialog();
    }
}
