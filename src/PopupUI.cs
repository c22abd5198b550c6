/*
 * Keeps a popup inside the UI area: each LateUpdate it measures how far Col_Box's world bounds
 * stick out of uiRect in x and y, then moves this transform back, all at once when directChange is
 * set or at constant speed along that direction.
 */
using UnityEngine;

/// <summary>
/// This object tries to keep itself on screen.
/// </summary>

public class PopupUI : MonoBehaviour
{
    private Transform myTrans;
    public Collider Col_Box;
    public bool directChange = false;
    /// <summary>
    /// Pixels per second; converted to UI units below by UIRect.width / Screen.width.
    /// </summary>
    float bounceSpeed = Screen.height;
    // Use this for initialization
    void Awake()
    {
        myTrans = transform;
    }

	void Start () 
    {
	}

    void LateUpdate()
    {
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (Col_Box == null)
            return;
        Rect UIRect = WarcloudApp.Main.Script.uiRect;
        Bounds colBounds = Col_Box.bounds;
        Rect realColRect = new Rect(colBounds.min.x, colBounds.min.y, colBounds.size.x, colBounds.size.y);

        Vector3 posResult = Vector3.zero;
        // A box wider than uiRect gets both corrections, which partly cancel.
        if (realColRect.xMin < UIRect.xMin)
        {
            posResult.x += (UIRect.xMin - realColRect.xMin);
        }
        if (realColRect.xMax > UIRect.xMax)
        {
            posResult.x -= (realColRect.xMax - UIRect.xMax);
        }

        if (realColRect.yMin < UIRect.yMin)
        {
            posResult.y += (UIRect.yMin - realColRect.yMin);
        }
        if (realColRect.yMax > UIRect.yMax)
        {
            posResult.y -= (realColRect.yMax - UIRect.yMax);
        }

        if (posResult != Vector3.zero)
        {
            if (directChange)
            {
                Vector3 currPos = myTrans.position;
                myTrans.position = currPos + posResult;

            }
            else
            {
                // Bounce
                Vector3 currPos = myTrans.position;
                float speed = bounceSpeed * (UIRect.width / Screen.width);
                // Normalizing gives a constant speed however far out the box is; e.g. speed 800
                // units per second at 60 fps moves about 13.3 units per frame.
                posResult.Normalize();
                Vector3 delta = posResult * speed * Time.deltaTime;
                myTrans.position = currPos + delta;
            }
        }
    }
}
