/*
 * Runs once on Start and again after Show(true). Over interval_ seconds the white material fades
 * from opaque to clear while the scale grows from 32 to 64, for example alpha 0.5 and scale 48 at
 * half a second, and then the scale resets to 32 and it stops.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour
{
    private bool onDraw_ = false;
    private float time_ = 0.0f;
    private float interval_ = 1.0f;

    private void Start()
    {
        onDraw_ = true;
    }

    private void Update()
    {
        if (onDraw_)
        {
            Run();
        }
    }

    private void Run()
    {
        time_ += Time.deltaTime;

        if (time_ < interval_)
        {
            renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (time_ / interval_));
            transform.localScale = new Vector3(32.0f + (time_ * 32.0f), 32.0f + (time_ * 32.0f), 0);
        }
        else
        {
            transform.localScale = new Vector3(32.0f, 32.0f, 0);
            time_ = 0.0f;
            onDraw_ = false;
        }
    }

    public void Show(bool _show)
    {
        onDraw_ = _show;
    }
}
