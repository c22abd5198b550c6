/*
 * Spins the transform about its local z axis at angleVelocity degrees per second, ignoring the
 * tween factor, so it turns for as long as the tweener keeps calling OnUpdate.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local rotation.
/// </summary>

[AddComponentMenu("NGUI/Tween/RotationForever")]
public class TweenRotationForever : UITweener
{
    Transform mTrans;
    float angle = 0;
    public float angleVelocity = 360;

    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

    public Quaternion rotation { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        angle += angleVelocity * Time.deltaTime;
        // Wraps once per frame, e.g. 359 + 6 = 365 becomes 5; a negative angleVelocity never
        // triggers this and angle keeps decreasing.
        if (angle > 360)
        {
            angle -= 360;
        }

        Quaternion tmp = new Quaternion();
        tmp.eulerAngles = new Vector3(0, 0, angle);
        cachedTransform.localRotation = tmp;
    }

    static public TweenRotationForever Begin(GameObject go, float duration)
    {
        return UITweener.Begin<TweenRotationForever>(go, duration);
    }
}
