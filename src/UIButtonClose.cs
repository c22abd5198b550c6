/*
 * On click, closes targetObject in the chosen way: deactivate it, move it to the layer named
 * "null", destroy it at once, or destroy it after a 0.25 s fade or slide-down tween. The clicked
 * flag blocks repeat clicks while a destroy is pending, and the hide and layer modes clear it so
 * the button works again.
 */
using UnityEngine;
using System.Collections;

public class UIButtonClose : MonoBehaviour {
	public enum CloseType
    {
        Destroy,
        Hide,
        LayerNull,
        DestroyFade,
        DestroySlideDown
    }

    public GameObject targetObject;
    public CloseType closeType = CloseType.Destroy;
    bool clicked = false;
    void OnClick()
    {
        if (enabled && !clicked)
        {
            clicked = true;
            switch (closeType)
            {
                case CloseType.Hide:
                    NGUITools.SetActive(targetObject, false);
                    clicked = false;
                    break;
                case CloseType.LayerNull:
                    NGUITools.SetLayer(targetObject, LayerMask.NameToLayer("null"));
                    clicked = false;
                    break;
                case CloseType.DestroyFade:
                    StartCoroutine(CO_DestroyFade());
                    break;
                case CloseType.DestroySlideDown:
                    StartCoroutine(CO_DestroySlideDown());
                    break;
                default:
                    Object.Destroy(targetObject);
                    break;
            }
        }
    }

    private IEnumerator CO_DestroyFade()
    {
        float delayTime = .25f;
        TweenAlpha.Begin(targetObject, delayTime, 0);

        yield return new WaitForSeconds(delayTime);

        Object.Destroy(targetObject);
    }

    private IEnumerator CO_DestroySlideDown()
    {
        // Anchors are turned off first so they can't hold the object at its anchored position
        // during the slide.
        foreach (UIAnchor ua in targetObject.GetComponentsInChildren<UIAnchor>())
        {
            ua.enabled = false;
        }

        Vector3 targetPos = targetObject.transform.localPosition;
        targetPos.y -= Screen.height;

        float delayTime = .25f;
        TweenPosition.Begin(targetObject, delayTime, targetPos);
        // The destroy waits as long as the tween, so the object vanishes when the slide ends.
        yield return new WaitForSeconds(delayTime);

        Object.Destroy(targetObject);
    }
}
