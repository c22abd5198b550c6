/*
 * Destroys this component, not its GameObject, on the first update after 0.2 seconds have
 * accumulated; ResetTooltip has an empty body.
 */
using UnityEngine;

public class FadeOutGUI : MonoBehaviour
{
    private float time_ = 0.0f;
    private float interval_ = 0.2f;

    private void Start()
    {
        ResetTooltip();
    }

    private void Update()
    {
        time_ += Time.deltaTime;
        if (time_ < interval_)
        {
        }
        else
        {
            Destroy(this);
        }
    }

    static void ResetTooltip()
    {
    }
}
