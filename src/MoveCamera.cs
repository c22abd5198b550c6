/*
 * Pans the battle camera group frame by frame until the target object sits under a fixed screen
 * point, then hands control back to drag scrolling. Begin attaches a fresh component to the target
 * and scales its speeds for slow battle speeds. Start then copies the start speed into the working
 * speed, turns off DragCamera and records the instance in a static slot, so starting a new move
 * destroys the one still running. Update steps along a ground-plane direction until time runs out,
 * the direction reverses, or input or zoom takes over; MoveDone then destroys the component,
 * re-enables dragging and may prepare the battle round.
 */
using UnityEngine;
using System;

// 공격때 적 타겟에게 화면을 이동시키는 역할
public class MoveCamera : MonoBehaviour
{
    /// <summary>
    /// Speeds are world units per frame along a unit direction; the speed starts at
    /// startMoveVelocity and loses decMoveVelocity per second, never dropping below
    /// minMoveVelocity.
    /// </summary>
    float startMoveVelocity = 35f;
    float minMoveVelocity = 25f;
    float decMoveVelocity = 12f;
    /// <summary>
    /// Fractions of screen width and height, measured from the bottom-left, marking the point the
    /// target is brought under.
    /// </summary>
    public float screenRatioX = 0.5f;
    public float screenRatioY = 0.4f;
    /// <summary>
    /// Seconds after which GetMovementVector returns zero, which ends the move.
    /// </summary>
    float maxMoveTime = 1f;

    public GameObject mTargetObject;
    public bool mOpenBattleMenu;
    GameObject mCameraObject;
    GameObject mZeroGround;
    DragCamera mDragCamera;
    float moveVelocity;
    float moveTime;

    /// <summary>
    /// The single instance currently moving the camera.
    /// </summary>
    static MoveCamera sLastCamera;
    
    public static MoveCamera Begin(GameObject _targetObject)
    {
        try
        {
            UnityEngine.Object.Destroy(_targetObject.GetComponent<MoveCamera>());
        }
        catch (Exception e)
        {
            if(DebugHelper.enableLog) Debug.LogWarning(e);
        }

        MoveCamera moveCamera = _targetObject.AddComponent<MoveCamera>();
        moveCamera.mTargetObject = _targetObject;

        // Begin runs before Start, so Init copies these scaled values. With battleSpeed 0.2 the
        // start speed is 175, the minimum 125 and the time limit 0.2 s. Below 0.1 the scale is
        // clamped, giving 350, 250 and 0.1 s.
        if (ContentsValue.battleSpeed <= 0.3f)
        {
            float scale = Mathf.Max(0.1f, ContentsValue.battleSpeed);
            moveCamera.startMoveVelocity /= scale;
            moveCamera.minMoveVelocity /= scale;
            moveCamera.maxMoveTime *= scale;
        }

        return moveCamera;
    }

    public static void Stop()
    {
        if (sLastCamera != null)
        {
            sLastCamera.enabled = false;
            UnityEngine.Object.Destroy(sLastCamera);
            sLastCamera = null;
        }
    }

    bool mInit = false;
    private void Start()
    {
        Init();
    }
    void Init()
    {
        if (!mInit)
        {
            if (sLastCamera != null)
            {
                sLastCamera.enabled = false;
                Destroy(sLastCamera);
            }

            moveVelocity = startMoveVelocity;
            mCameraObject = WarcloudApp.Cam.groupObject;
            mZeroGround = GameObject.Find("ZeroGround");

            mDragCamera = mCameraObject.GetComponent<DragCamera>();
            // Drag scrolling stays off until MoveDone turns it back on, and any SpringPanel on the
            // camera group is removed before this component starts positioning it.
            mDragCamera.disable();

            SpringPanel sp = mCameraObject.GetComponent<SpringPanel>();
            NGUITools.Destroy(sp);

            sLastCamera = this;
            mInit = true;
        }
    }

    void OnDestroy()
    {
        if (sLastCamera == this)
        {
            sLastCamera = null;
        }

        if (mOpenBattleMenu)
        {
            OpenBattleMenu();
        }
    }

    bool mDontNeedToMove;
    public void SetDontNeedToMove(bool dontNeedToMove)
    {
        mDontNeedToMove = dontNeedToMove;
    }

    Vector3 prevMoveVector = Vector3.zero;
    private void Update()
    {
        var cameraZoom = WarcloudApp.Cam.groupObject.GetComponent<BattleCameraZoom>();
        if (MouseControl_Battle.isDraggingUnit || Util.IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock)
        {
            MoveDone();
            return;
        }
        else if (cameraZoom.isZooming)
        {
            MoveDone();
            return;
        }

        Vector3 movement = GetMovementVector();
        Vector3 oldPos = mCameraObject.transform.position;
        Vector3 newPos = oldPos + moveVelocity * movement;

        bool dontoMove = mDontNeedToMove || movement == Vector3.zero;
        // A turn of more than 90° from last frame's direction means the camera has passed the
        // target, so the move stops rather than swinging back.
        if (!dontoMove && prevMoveVector != Vector3.zero)
        {
            float angle = Vector3.Angle(prevMoveVector, movement);
            if (angle > 90f) dontoMove = true;
        }

        if (dontoMove)
        {
            mCameraObject.transform.position = oldPos + movement; // to wait arrow
            MoveDone();
        }
        else
        {
            mCameraObject.transform.position = newPos;
            // With the default speeds, 35 falls to 29 after 0.5 s and stays at 25 from about 0.83
            // s onward.
            moveVelocity = Mathf.Max(
                minMoveVelocity,
                moveVelocity - decMoveVelocity * Time.deltaTime
            );
        }

        prevMoveVector = movement;
    }

    void MoveDone()
    {
        if (sLastCamera == this)
        {
            sLastCamera = null;
        }

        NGUITools.Destroy(this);

        if (!MouseControl_Battle.isDraggingUnit)
        {
            mDragCamera.enable();
        }

        if (mOpenBattleMenu)
        {
            OpenBattleMenu();
        }
    }

    Vector3 GetMovementVector()
    {
        moveTime += Time.deltaTime;
        if (moveTime >= maxMoveTime)
            return Vector3.zero;

        RaycastHit hit;
        Ray r = WarcloudApp.Cam.mainCamera.ScreenPointToRay(new Vector3(Screen.width * screenRatioX, Screen.height * screenRatioY, 0));
        // The ray through the screen point hits the ZeroGround collider, and the XY direction from
        // that hit to the target is the pan direction. A miss, or a target exactly under the point
        // (a zero vector normalizes to zero), returns zero.
        if (mZeroGround.collider.Raycast(r, out hit, float.MaxValue))
        {
            Vector3 v = mTargetObject.transform.position - hit.point;
            v.z = 0;
            v.Normalize();
            return v;
        }
        return Vector3.zero;
    }

    void OpenBattleMenu()
    {
        // The flag is cleared first, so MoveDone and the later OnDestroy prepare the round only
        // once between them.
        mOpenBattleMenu = false;
        var warcloud = WarcloudApp.BF.CoreScript;
        if (!warcloud.isTacticPopupTiming && !warcloud.IsTacticSelectingProgress())
        {
            warcloud.PrepareMyBattleRound();
        }
    }
}
