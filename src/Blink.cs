/*
 * Drives the alpha of the renderer's white material color each frame, with each ramp lasting
 * interval_ seconds. Mode 0 fades in and out in turn, mode 1 fades in and then jumps back to
 * transparent, and any other mode does nothing.
 */
using UnityEngine;

public class Blink : MonoBehaviour
{
    public int mode_ = 0;

    private float time_ = 0.0f;
    public float interval_ = 1.0f;
    private bool plus_ = true;

    private void Start()
    {

    }

    private void Update()
    {
        if (mode_ == 0)
        {
            Blink0();
        }
        else if (mode_ == 1)
        {
            Blink1();
        }
    }

    private void Blink0()
    {
        time_ += Time.deltaTime;

        if (time_ < interval_)
        {
            if (plus_)
            {
                renderer.material.color = new Color(1.0f, 1.0f, 1.0f, time_ / interval_);
            }
            else
            {
                renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (time_ / interval_));
            }
        }
        else
        {
            // Flips direction once a ramp ends; the color is not updated on this frame.
            plus_ = !plus_;
            time_ = 0.0f;
        }
    }

    private void Blink1()
    {
        time_ += Time.deltaTime;

        if (time_ < interval_)
        {
            renderer.material.color = new Color(1.0f, 1.0f, 1.0f, time_ / interval_);
        }
        else
        {
            time_ = 0.0f;
        }
    }
}
