/*
 * Sizes and places a highlight panel over whatever its parent's box colliders cover, all in Start.
 * It merges the BoxColliders found under the parent (the parent's own included) into one bounding
 * rect, scales the background sprite to that rect and moves it there, and puts the arrow on the
 * chosen edge. It then divides the panel's scale tween by the parent's scale, shifts the arrow's
 * position tween by the same edge offset, and copies the parent's layer. arrowDir is read only in
 * Start, so it must be set before Start runs.
 */
using UnityEngine;

public class _twinkle_panel : MonoBehaviour {
    public enum ArrowDir
    {
        Up, //默认
        Left,
        Right,
    };
    public UISlicedSprite Sprite_BG;
    public GameObject Sprite_Arrow;
    [HideInInspector]
    public ArrowDir arrowDir = ArrowDir.Up;//默认箭头朝上
    public bool showBox = true;
    public bool showArrow = true;

	// Use this for initialization
    void Start()
    {
        //强制更新大小
        if (transform.parent != null)
        {
            // Horizontal sign of the arrow side: -1 for Left, 1 for Right, 0 for Up. It multiplies
            // half the box width so the arrow lands on that edge.
            float greaterOne = 0;//0、1或-1
            // This is 1 only for Up, so the vertical edge offset and the tween's y values apply
            // only to an upward arrow.
            float upParamFactor = 0;
            Vector3 arrowPosition = Sprite_Arrow.transform.localPosition;
            if (arrowDir == ArrowDir.Left)
            {
                greaterOne = -1; //-1 - + 90
                // A sideways arrow reuses its authored y offset as its x distance, pointing toward
                // the chosen side. The z rotation of 90 or -90 turns the sprite to match.
                arrowPosition.x = -1 * arrowPosition.y;
                Sprite_Arrow.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(
                    Sprite_Arrow.gameObject.transform.localRotation.eulerAngles.x,
                    Sprite_Arrow.gameObject.transform.localRotation.eulerAngles.y,
                    90));
            }
            else if (arrowDir == ArrowDir.Right)
            {
                greaterOne = 1; //1 - - 90
                arrowPosition.x = 1 * arrowPosition.y;
                Sprite_Arrow.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(
                    Sprite_Arrow.gameObject.transform.localRotation.eulerAngles.x,
                    Sprite_Arrow.gameObject.transform.localRotation.eulerAngles.y,
                    -90));
            }
            else if(arrowDir == ArrowDir.Up)
            {
                upParamFactor = 1;
            }

            // Collider sizes are divided by this scale, so the merged rect is measured in the
            // parent's unscaled units.
            Vector3 localScale = transform.parent.transform.localScale;

            if (showBox)
            {
                Vector3 mostCenter = Vector3.zero; //中心点坐标，除以放大值   父物体下坐标系
                Vector3 localMostSize = Vector3.zero; //最大尺寸，除以放大值  父物体下坐标系
                Vector3 resScaleOut = Vector3.one;
                Rect mostRect = new Rect(); //所有范围
                Vector3 scaleProp = Vector3.one;
                int visitCount = 0;
                BoxCollider[] boxs = transform.parent.GetComponentsInChildren<BoxCollider>();
                foreach (BoxCollider box in boxs)
                {
                    // A collider on the parent itself counts at the origin, because its
                    // localPosition is relative to the grandparent, not the parent.
                    bool meAlone = transform.parent == box.transform;
                    Vector3 localPoint = !meAlone ? (box.gameObject.transform.localPosition) : (Vector3.zero);
                    Vector3 localScaleFull = box.gameObject.transform.localScale;
                    float centerX = localScaleFull.x * box.center.x;
                    float centerY = localScaleFull.y * box.center.y;
                    Vector3 center_local = new Vector3(localPoint.x + centerX, localPoint.y + centerY, localPoint.z);

                    Vector3 localSize = new Vector3(
                        localScaleFull.x * box.size.x,
                        localScaleFull.y * box.size.y,
                        1);
                    // For example, a collider of size 100x40 at localScale 1 under a parent scaled
                    // 2 gives 50x20.
                    localSize.x = localSize.x / localScale.x;
                    localSize.y = localSize.y / localScale.y;

                    //求包围盒
                    Rect rect = new Rect(
                        center_local.x - localSize.x * 0.5f,
                        center_local.y - localSize.y * 0.5f,
                        localSize.x,
                        localSize.y
                        );

                    // The first collider seeds the rect and supplies resScaleOut. Later colliders
                    // only widen the rect, so the final scale always comes from the first
                    // collider.
                    if (visitCount == 0)
                    {
                        mostRect = rect;
                        resScaleOut = localScaleFull;
                    }
                    else
                    { 
                        // This is a union of the two rects. For example, (0,0,10,10) and
                        // (5,-5,10,10) give x 0, y -5, width 15, height 15.
                        float xMax = Mathf.Max(mostRect.xMax, rect.xMax);
                        float yMin = Mathf.Min(mostRect.yMin, rect.yMin);
                        mostRect.x = Mathf.Min(mostRect.xMin, rect.xMin);
                        // For a moment y holds the top edge, so the height can be taken from it.
                        // The last line of this block puts y back to the bottom edge.
                        mostRect.y = Mathf.Max(mostRect.yMax, rect.yMax);
                        mostRect.width = xMax - mostRect.x;
                        mostRect.height = mostRect.y - yMin;
                        mostRect.y = mostRect.y - mostRect.height;
                    }

                    visitCount++;
                }

                // When no collider is found, the background is hidden and the arrow keeps its
                // authored or rotated position.
                if (visitCount != 0)
                {
                    mostCenter = new Vector3(mostRect.center.x, mostRect.center.y, 0);
                    localMostSize = new Vector3(mostRect.width, mostRect.height, 0);

                    //更改尺寸 放大值
                    scaleProp = resScaleOut;

                    // The first collider's scale is multiplied back in, undoing the division by
                    // the parent's scale for the sprite's own size.
                    Vector3 realSize = new Vector3(
                        scaleProp.x * localMostSize.x,
                        scaleProp.y * localMostSize.y,
                        1);
                    Sprite_BG.transform.localScale = realSize;

                    Vector3 backgroup_local = Sprite_BG.transform.localPosition;
                    // Moves the arrow half the box height up for Up, or half the width out to the
                    // left or right.
                    arrowPosition.y = arrowPosition.y + upParamFactor * realSize.y / 2.0f;
                    arrowPosition.x = arrowPosition.x + greaterOne * realSize.x / 2.0f;

                    // The same center offset moves the background and the arrow, so both follow
                    // the merged rect's center instead of the parent's origin.
                    float offsetX = scaleProp.x * mostCenter.x;
                    float offsetY = scaleProp.y * mostCenter.y;

                    arrowPosition.x = arrowPosition.x + offsetX;
                    arrowPosition.y = arrowPosition.y + offsetY;
                    backgroup_local.x = backgroup_local.x + offsetX;
                    backgroup_local.y = backgroup_local.y + offsetY;

                    Sprite_Arrow.transform.localPosition = arrowPosition;
                    Sprite_BG.transform.localPosition = backgroup_local;
                }
                else
                {
                    //隐藏
                    NGUITools.SetActive(Sprite_BG.gameObject, false);
                }
            }
            else
            {
                //隐藏
                NGUITools.SetActive(Sprite_BG.gameObject, false);
            }

            NGUITools.SetActive(Sprite_Arrow.gameObject, showArrow);

            if (!showArrow)
            {
                // The field is cleared as well, so the arrow tween step below is skipped for a
                // hidden arrow.
                Object.Destroy(Sprite_Arrow.gameObject);
                Sprite_Arrow = null;
            }

            {
            TweenScale playTween = GetComponent<TweenScale>();
            if (playTween != null)
            { //需要除以放大值
                Vector3 parentScale = this.gameObject.transform.parent.localScale;
                Vector3 fromeScale = playTween.from;
                Vector3 toScale = playTween.to;
                
                // Only x and y are divided, so z is left as authored. For example, a "to" of
                // (1.2,1.2,1) under a parent scaled 2 becomes (0.6,0.6,1).
                fromeScale.x = fromeScale.x / parentScale.x;
                fromeScale.y = fromeScale.y / parentScale.y;

                toScale.x = toScale.x / parentScale.x;
                toScale.y = toScale.y / parentScale.y;
                playTween.from = fromeScale;
                playTween.to = toScale;
            }

            if (Sprite_Arrow != null)
            {
                TweenPosition arrowTween = Sprite_Arrow.gameObject.GetComponent<TweenPosition>();
                if (arrowTween != null)
                {
                    arrowTween.enabled = true;
                    Vector3 pFrom = arrowTween.from;
                    Vector3 pTo = arrowTween.to;

                    // Side arrows shift their tween by |arrowPosition.x| toward their side, so
                    // they bob around the edge position. For Up, greaterOne is 0 and x stays
                    // unchanged.
                    pFrom.x = pFrom.x + greaterOne * Mathf.Abs(arrowPosition.x);
                    pTo.x = pTo.x + greaterOne * Mathf.Abs(arrowPosition.x);
                    
                    // Side arrows have their tween y zeroed. An Up arrow keeps its y values,
                    // offset by the arrow's edge height.
                    pFrom.y = pFrom.y * upParamFactor;
                    pTo.y = pTo.y * upParamFactor;

                    pFrom.y = pFrom.y + upParamFactor * arrowPosition.y;
                    pTo.y = pTo.y + upParamFactor * arrowPosition.y;

                    arrowTween.from = pFrom;
                    arrowTween.to = pTo;
                }
            }
            { //调节显示层级
                GameObject container = transform.parent.gameObject;

                    BuildingControl tower = Util.GetBuildingControl(container);
                    if (tower != null)
                    {
                        Util.AdjustPositionSpriteTop(gameObject, container, 0);
                    }

                    // NGUITools.SetLayer applies the container's layer to this object and its
                    // children.
                    NGUITools.SetLayer(gameObject, container.layer);
            }
            }
        }

    }

    void OnDestroy()
    {
    }
    void Update()
    {

    }
}
