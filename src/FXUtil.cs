/*
 * Spawns a named effect under a parent, positions it, then destroys it after delayTime seconds
 * when run as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System;

public class FXUtil
{
    public static IEnumerator AddInstantFX(GameObject parentObj, GameObject fxPrefab, string fxName, Vector3 pos, float delayTime)
    {
        GameObject fx = NGUITools.AddChild(parentObj, fxPrefab);
        fx.name = fxName;
        Vector3 ps = parentObj.transform.lossyScale;
        // Dividing by the parent's world scale undoes that scaling for x and y, while z is used as
        // given.
        fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);
        yield return new WaitForSeconds(delayTime);

        UnityEngine.Object.Destroy(fx);
    }
}
