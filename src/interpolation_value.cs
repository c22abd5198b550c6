/*
 * Integer that moves toward targetValue at interpolation_speed per second, where -1 means unset.
 * The first Update after a target is set snaps straight to it, and Update returns true while the
 * value changes.
 */
using UnityEngine;

public class interpolation_value
{
    public int curValue = -1;
    public int targetValue = -1;

    public float interpolation_speed = 2000f;

    public bool Update()
    {
        if (curValue == -1 && targetValue != -1)
        {
            curValue = targetValue;
            return true;
        }

        if (curValue != targetValue)
        {
            // At 2000 per second and a 1/60 s frame, the step is 33 after truncation.
            float tick = (interpolation_speed * Time.deltaTime);

            if (curValue < targetValue)
            {
                curValue += (int)tick;
                if (curValue > targetValue) curValue = targetValue;
            }
            else
            {
                curValue -= (int)tick;
                if (curValue < targetValue) curValue = targetValue;
            }

            return true;
        }

        return false;
    }
}
