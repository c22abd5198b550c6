/*
 * Handles one basecamp unit's interaction: selecting it by click, dragging it across the tile
 * lattice, settling it or putting it back, and showing icon balloons, random chat bubbles and help
 * tooltips above it. Input arrives as OnClick, OnPress and OnDrag messages. A press on a selected
 * unit starts a drag that offsets the transform from startUnitPos by the accumulated screen delta,
 * and OnDeselect calls MoveComplete, which sends a move request, re-registers the unit on its
 * tile, or restores it through CancelMove. Most server actions check isRequested, which
 * StartRequest sets and EndRequest clears, so they do not overlap. The move arrow, the chat line
 * counts and the pending placements are static and shared by every unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class UnitControl: UI.ScriptBase
{
    /// <summary>
    /// Icon states returned by GetUnitIconType in priority order; NONE maps to an empty icon name,
    /// and an empty name makes UpdateUnitTooltip hide the balloon.
    /// </summary>
    public enum UnitIconType
    {
        IN_COMBAT,
        REVIVE,
        PROMOTE,
        NEED_REPAIR,
        NEED_CURE,
        NEED_MEDAL,
        NONE
    }

    /// <summary>
    /// Instantiated only by the first AttachMoveArrow call that finds moveArrowObject empty; later
    /// calls reparent that single instance.
    /// </summary>
    public GameObject Prefab_MoveArrow;

    /// <summary>
    /// Filled lazily by Init from the parent object's SmallUnitTK; use the unit property instead,
    /// so Init runs first.
    /// </summary>
    public SmallUnitTK mUnit;

    /// <summary>
    /// Set by Select and cleared by OnDeselect; dragging, edge dragging and the delayed camera
    /// focus all require it.
    /// </summary>
    public bool isSelect = false;

    /// <summary>
    /// Move mode toggled by OnTooltipMove; while it is on, a press attaches the move arrow and
    /// suspends its hide countdown until release.
    /// </summary>
    public bool mMoving = false;

    /// <summary>
    /// One arrow shared by all units: it is parented to whichever unit shows it and parked under
    /// the tile panel when hidden.
    /// </summary>
    private static GameObject moveArrowObject = null;
    private DragCamera dragCam_ = null;

    /// <summary>
    /// Countdown in seconds for hiding the arrow; a negative value means no countdown is running,
    /// which OnPress uses to keep the arrow for the whole press.
    /// </summary>
    private float hideArrowTime = 0.5f;

    // drag data
    private Vector3 startUnitPos = Vector3.zero;
    /// <summary>
    /// Screen-space drag offset since Select; OnDrag maps it to a world offset from startUnitPos,
    /// and it persists across presses within one selection.
    /// </summary>
    private Vector2 totalDelta = Vector2.zero;
    /// <summary>
    /// Tile recorded at Select; MoveComplete compares it with curTilePos to decide between a move
    /// request, a re-registration and a rollback.
    /// </summary>
    private Vector3 orgTilePos = Vector2.zero;
    /// <summary>
    /// Tile under the dragged position, updated by UpdateUnitPos on every drag step.
    /// </summary>
    private Vector3 curTilePos = Vector2.zero;
    private float soundPitch = 1.0f;

    /// <summary>
    /// When false, tweens are skipped, but positions and scales are still set to their final
    /// values.
    /// </summary>
    private bool tween_effect = true;
    /// <summary>
    /// Restored on deselect and on a valid drop; UpdateUnitVisual overwrites it with the body
    /// colour, so a dead unit's half alpha survives dragging.
    /// </summary>
    private Color defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Tint applied while dragging; Init replaces it with unique-unit or common drag colours.
    /// </summary>
    private Color dragColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);

    /// <summary>
    /// First access runs Init, which assigns mUnit, so the property returns a bound unit from the
    /// first call onward.
    /// </summary>
    public SmallUnitTK unit { get { if (mUnit == null) Init(); return mUnit; } }
    public bool isMoving { get { return mMoving; } }

    /// <summary>
    /// False when the unit or its type data is missing; otherwise compares the type category with
    /// the exact string "infantry".
    /// </summary>
    public bool isInfantry
    {
        get
        {
            return unit != null && unit.unit_ != null && unit.unit_.Type.category_ == "infantry";
        }
    }

    public bool isFemale
    {
        get
        {
            return unit != null && unit.unit_ != null && unit.unit_.Type.jvalue_.is_female;
        }
    }

    /// <summary>
    /// Init may already have run through the unit property; its mInit guard keeps the setup to a
    /// single run.
    /// </summary>
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Frees every tooltip this unit still holds; the Hide helpers also null their fields.
    /// </summary>
    void OnDestroy()
    {
        if (tooltipWait_ != null)
            tooltipWait_.Free();
        HideTooltipBalloon();
        HideTooltipChat();
        HideTooltipHelp();
    }

    /// <summary>
    /// Lets the first neighbor tooltip update after re-enabling bypass the 30-frame throttle in
    /// canUpdateNeighborTooltip.
    /// </summary>
    void OnEnable()
    {
        tooltip_help_force_update = true;
    }

    /// <summary>
    /// True from StartRequest to EndRequest; request methods, Select, CanDrag and OnTooltipUnit
    /// refuse to act while it is set.
    /// </summary>
    private bool isRequested = false;
    /// <summary>
    /// Set while a dismiss or move-to-inventory is pending or done; it blocks dragging and stops
    /// OnDeselect from calling MoveComplete, and the failure handlers clear it.
    /// </summary>
    private bool mDestroyed = false;
    private bool mInit = false;
    /// <summary>
    /// Set once a drag that does not move the unit passes the 40-pixel threshold in DragCam;
    /// OnClick ignores the click that ends such a drag.
    /// </summary>
    private bool cameraDragging = false;
    /// <summary>
    /// Per chat type, the number of consecutive text keys found from index 0, filled on first use
    /// and shared by all units.
    /// </summary>
    private static Dictionary<string, int> chat_max_list = new Dictionary<string, int>();

    /// <summary>
    /// Body's local height at Init; UpdateUnitVisual raises dead units from it and AdjustSelectTile
    /// subtracts it when placing the select tile.
    /// </summary>
    private float orgBodyHeight;

    [HideInInspector]
    public SoundPlayRandom GreetingSound;
    [HideInInspector]
    public SoundPlayRandom IdleSound;
    [HideInInspector]
    public SoundPlayRandom SorrySound;
    [HideInInspector]
    public SoundPlayRandom HappySound;

    /// <summary>
    /// Runs its body once. mUnit is assigned before the unit property is read below, so the
    /// property does not re-enter Init.
    /// </summary>
    void Init()
    {
        if (mInit == false)
        {
            // Snapshot of the hide option; Update compares against it to force one tooltip refresh
            // when the option changes.
            tooltip_need_to_update_by_hide_option = ContentsConfig.hide_unit_tooltips;
            
            mUnit = transform.parent.gameObject.GetComponent<SmallUnitTK>();
            mUnit.Init();
            mInit = true;

            // for effective floor tile
            orgBodyHeight = unit.body.transform.localPosition.y;

            // for unit's chatting
            if ( isInfantry ) 
            {
                // A random first delay of 5 to 60 seconds staggers chats so infantry placed
                // together do not all speak at once; other units start at 0 and get reset on the
                // first Update.
                chatDelay = UnityEngine.Random.Range(5, 60.0f);
            }


            
            // Each sound set is picked by the unit type's female flag, so a unit's voice matches
            // for greeting, idle, sorry and happy.
            GreetingSound = UnitSoundTable.GetGreetingSound(this.isFemale);
            IdleSound = UnitSoundTable.GetIdleSound(this.isFemale);
            SorrySound = UnitSoundTable.GetSorrySound(this.isFemale);
            HappySound = UnitSoundTable.GetHappySound(this.isFemale);

            if (unit.ju_.isUnique)
            {
                defaultColor = Util.ColorUniqueUnit;
                dragColor = Util.ColorUniqueUnitDrag;
            }
            else
                dragColor = Util.ColorDrag;

            UpdateUnitTooltip();
            UpdateUnitVisual();


            // Only snipers get the "sunglass" addon, and only when the addon content switch is on.
            if (ContentsConfig.enable_unit_addon && unit.ju_.unit_type == "sniper")
                UnitAddonHelper.Attach(gameObject, "sunglass");

            // Restores the promoted shadow on units that were promoted before this object was
            // created.
            if (unit.ju_.wasPromote)
                SetPromoteMaterial();
        }
    }


    public void SetPromoteMaterial()
    {
        // The promoted shader takes over the shadow's current main texture; each unit gets its
        // own copy of the material, so the texture stays per unit.
        var bodyMat = mUnit.shadow.renderer.sharedMaterial;
        var promotedMat = new Material(promotedShadowShader);
        promotedMat.SetTexture("_MainTex", bodyMat.GetTexture("_MainTex"));
        mUnit.shadow.renderer.sharedMaterial = promotedMat;
    }


    /// <summary>
    /// A Material used as a template: SetPromoteMaterial copies it with new Material(...), so the
    /// asset itself is never changed.
    /// </summary>
    public UnityEngine.Material promotedShadowShader;


    /// <summary>
    /// Dead means hp exactly zero; the same test drives UpdateUnitVisual, the chat choice and the
    /// icon type.
    /// </summary>
    public bool isDead
    {
        get
        {
            var ju = this.unit.ju_;
            return ju.hp == 0;
        }
    }
    /// <summary>
    /// Applies the dead or alive look: dead units get half alpha, a raised body with a ping-pong
    /// bob and a half-alpha shadow; live units get full alpha, baseline height and a white shadow.
    /// Any exception is only logged.
    /// </summary>
    public void UpdateUnitVisual()
    {
        try
        {
            var ju = this.unit.ju_;
            var isDead = ju.hp == 0;
            var breathingYDelta = 10.0f;
            var breathingTopYDelta = 17.0f;
            var bodyColor = unit.body.color;
            
            bodyColor.a = (isDead == false ? 1.0f : 0.5f);
            unit.body.color = bodyColor;
            // Keeping the alpha here means OnDeselect and a valid drop restore the translucency
            // instead of making a dead unit opaque.
            defaultColor = bodyColor;


            var target = unit.body.gameObject;
            
            var pos = target.transform.localPosition;
            // Example: with orgBodyHeight 30 a dead body sits at 40 and bobs toward 47, while a
            // live one returns to 30.
            pos.y = orgBodyHeight + (isDead == false ? 0.0f : breathingYDelta);
            target.transform.localPosition = pos;

            if (isDead)
            {

                // Any existing TweenPosition on the body blocks a new one, so repeated calls do
                // not restart the bob.
                if (target.GetComponent<TweenPosition>() == null)
                {
                    var tpos = pos;
                    // The dead unit bobs between the raised height and orgBodyHeight plus
                    // breathingTopYDelta.
                    tpos.y = orgBodyHeight + breathingTopYDelta;
                    
                    if (tween_effect)
                    {
                        var tp = TweenPosition.Begin(target, 2.0f, tpos);
                        // A random start delay of 0.5 to 1.5 seconds keeps several dead units from
                        // bobbing in step.
                        tp.delay = UnityEngine.Random.Range(0.5f, 1.5f);
                        tp.method = UITweener.Method.EaseInOut;
                        tp.style = UITweener.Style.PingPong;
                    }
                }

                
                var shadowColor = unit.shadow.color;
                
                shadowColor.a = 0.5f;
                unit.shadow.color = shadowColor;
            }
            else
            {
                // Only a ping-pong tween, the dead bob, is destroyed; a position tween of another
                // style keeps running.
                var oldtp = target.GetComponent<TweenPosition>();
                
                if (oldtp != null && oldtp.style == UITweener.Style.PingPong)
                    UnityEngine.Object.Destroy(oldtp);

                
                unit.shadow.color = Color.white;
            }
        }
        catch(Exception e)
        {
            if(DebugHelper.enableLog)
                Debug.LogWarning(e);
        }
    }

    #region EdgeDrag
    /// <summary>
    /// Runs every frame while the camera is in edge-drag mode, so the unit stays under the pointer
    /// even in frames without a drag event while the camera scrolls.
    /// </summary>
    void UpdateEdgeDrag()
    {
        if (isSelect && dragCam_ != null && dragCam_.edgeDrag)
        {
            Camera cam = WarcloudApp.BC.Cameras.mainCamera;
            Vector3 mousePos = Input.mousePosition;

            Vector3 pos = cam.ScreenToWorldPoint(mousePos);
            Transform tr = unit.transform;
            tr.transform.position = pos;

            // totalDelta is rebuilt against where startUnitPos now projects; example: start at
            // screen (400,300) and pointer at (1010,700) give (610,400), from which the next
            // OnDrag continues.
            Vector3 orgPos = cam.WorldToScreenPoint(startUnitPos);
            totalDelta.x = mousePos.x - orgPos.x;
            totalDelta.y = mousePos.y - orgPos.y;

            UpdateUnitPos();
        }
    }
    #endregion EdgeDrag

    #region Update

    /// <summary>
    /// Edge drag runs before the arrow, chat and focus timers; the map-editor delete key returns
    /// early and skips the tooltip work for that frame.
    /// </summary>
    void Update()
    {
        UpdateEdgeDrag();

        UpdateMoveArrow();

        UpdateRandomChat();

        // The camera focuses on the unit 5 seconds after Select only if it is still selected and
        // no ground drag happened since, shown by an unchanged DragCamera.pressCount.
        if (focusTime > 0.0f)
        {
            focusTime -= Time.deltaTime;

            if (isSelect && focusTime <= 0.0f)
                if (groundDragCount == DragCamera.pressCount)
                    Util.FocusBasecampObject(gameObject);
        }


        // In the map editor, X deletes the selected unit locally, with no server request.
        if (DebugConfig.isMapEditor
            && isSelect
            && Input.GetKeyDown(KeyCode.X))
        {
            Editor_DestroyUnit();
            return;
        }

        // Re-showing each frame keeps the balloon positioned over the unit.
        if (tooltipBalloon_ != null && tooltipBalloon_.Enabled)
            tooltipBalloon_.Show(this);

        bool force = false;
        // A change of the hide option forces one UpdateUnitTooltip so PROMOTE and NEED_MEDAL icons
        // appear or vanish at once.
        if (tooltip_need_to_update_by_hide_option != ContentsConfig.hide_unit_tooltips)
        {
            tooltip_need_to_update_by_hide_option = ContentsConfig.hide_unit_tooltips;
            force = true;
        }

        // At a neighbor this is called every frame, but canUpdateNeighborTooltip limits the real
        // work to every 30th frame.
        if (Mode.AtNeighbor || force )
            UpdateUnitTooltip();
    }
    #endregion Update

    #region 말풍선
    enum MedalGrade
    {
        None,
        Good,
        Bad
    }


    /// <summary>
    /// The target is (level - 1) * 6 bonus points, and Good needs at least 70 percent of it.
    /// Example: level 4 targets 18, so the threshold is 12.6; medal bonuses summing 13 give Good
    /// and 12 give Bad. Level 1 or no medal list gives None.
    /// </summary>
    MedalGrade GetCurrentMedalGrade()
    {
        var ju = this.unit.ju_;

        if (ju.level > 1 && ju.medals != null)
        {
            int desiredMedalPoint = ((ju.level - 1) * 3) * 2;

            int curMedalPoint = 0;

            foreach (var medalType in ju.medals)
            {
                var jMedalType = Mode.meta.unitMedalTypes[medalType];

                // Every ability bonus of every medal adds to the total, so a medal with several
                // abilities counts each one.
                foreach (var a in jMedalType.ability)
                    curMedalPoint += a.bonus;
            }

            if (curMedalPoint >= desiredMedalPoint * 0.7f)
                return MedalGrade.Good;

            return MedalGrade.Bad;
        }

        return MedalGrade.None;
    }

    private float chatDelay;
    /// <summary>
    /// showChat is true while CO_ShowChat displays a bubble; setting stopChat makes that bubble end
    /// early.
    /// </summary>
    private bool showChat = false;
    private bool stopChat = false;

    /// <summary>
    /// When the delay runs out, infantry picks a chat type in priority order and every unit gets a
    /// new delay of 15 to 60 seconds.
    /// </summary>
    void UpdateRandomChat()
    {
        chatDelay -= Time.deltaTime;

        if (chatDelay <= 0.0f)
        {
            if (isInfantry)
            {
                string chatType = "idle";

                // Away from home at an enemy neighbor, half of all chats are "scare"; this roll
                // comes before the dead test, so dead units can say it too.
                if ( Mode.IsMine() == false && Mode.IsEnemyNeighbor() && UnityEngine.Random.Range(0, 100) < 50)
                    chatType = "scare";                    
                else if (isDead)
                    chatType = "dead";
                else if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    // A 5 percent roll picks a medal remark; a unit at level 1 or without medals
                    // grades None and keeps "idle".
                    var medalGrade = GetCurrentMedalGrade();
                    if (medalGrade == MedalGrade.Good)
                        chatType = "medal_good";
                    else if (medalGrade == MedalGrade.Bad)
                        chatType = "medal_bad";
                }
                else if (UnityEngine.Random.Range(0, 100) < 5)
                {
                    // This reads the unit type from meta data, not the unit record; a male unit
                    // says "no_female" only when Util finds no female units, otherwise it stays
                    // "idle".
                    var ju = Mode.meta.unitTypes[unit.ju_.unit_type];

                    if (ju.is_female == true)
                        chatType = "idle_female";
                    else
                    {
                        int femaleUnitCount = Util.GetFemaleUnitCount();
                        if (femaleUnitCount == 0)
                            chatType = "no_female";
                    }
                }

                Util.StartCoroutine(CO_ShowChat(chatType));
            }
            
            chatDelay = UnityEngine.Random.Range(15, 60.0f);
        }
    }

    /// <summary>
    /// Interrupts any bubble in progress before showing the requested type.
    /// </summary>
    public void ShowChat( string chatType )
    {
        Util.StartCoroutine(CO_StopAndShowChat(chatType));              
    }

    /// <summary>
    /// Sets stopChat every frame until the running bubble clears showChat. That bubble frees its
    /// tooltip before clearing the flag, so the new CO_ShowChat passes its early exit.
    /// </summary>
    IEnumerator CO_StopAndShowChat(string chatType)
    {
        while (showChat)
        {
            stopChat = true;
            yield return null;
        }

        Util.StartCoroutine(CO_ShowChat(chatType));
    }

    /// <summary>
    /// Shows one bubble at a time; a call while a bubble tooltip exists does nothing.
    /// </summary>
    IEnumerator CO_ShowChat( string chatType )
    {
        if (tooltipChat_ != null)
            yield break;

        int maxCount = 0;

        // Counts keys chat_base_<type>_0, _1 and so on up to the first missing index. Example:
        // keys _0 through _6 exist and _7 does not, so the cached count is 7.
        if (chat_max_list.ContainsKey(chatType) == false)
        {
            for (int i = 0; i < 256; i++)
            {
                string txt_id = "chat_base_" + chatType + "_" + i;
                if (LangConf.Has(txt_id) == false)
                {
                    chat_max_list.Add(chatType, i);
                    break;
                }
            }
        }

        maxCount = chat_max_list[chatType];


        tooltipChat_ = UI.TooltipHelper.UnitChat.Alloc();
        if (tooltipChat_ != null)
        {
            tooltipChat_.Show(this);

            // The integer Random.Range excludes its maximum, so with a count of 7 the index is 0
            // to 6.
            int index = UnityEngine.Random.Range(0, maxCount);

            string txt_id = "chat_base_" + chatType + "_" + index;
            string chat = LangConf.GetText(txt_id);
            tooltipChat_.Tooltip.SetLabel(chat);
            tooltipChat_.Tooltip.orthographicResize = true;
        }

        showChat = true;
        stopChat = false;

        // The bubble lasts 4 seconds of frame time, or until stopChat is set, and is re-shown
        // after every frame so it follows the unit.
        float remainTime = 4.0f;
        do
        {
            remainTime -= Time.deltaTime;
            yield return null;
            if (tooltipChat_ != null)
                tooltipChat_.Show(this);
        }
        while (remainTime > 0.0f && !stopChat);

        // Freeing the tooltip before clearing showChat is the order that CO_StopAndShowChat relies
        // on.
        HideTooltipChat();

        showChat = false;
    }

    #endregion Unit Chat

    #region DragCam
    /// <summary>
    /// Finds the DragCamera on the camera group the first time it is needed; the camera is disabled
    /// while a unit is being dragged so screen drags move the unit.
    /// </summary>
    void EnableDragCam(bool enable)
    {
        if (dragCam_ == null
            && WarcloudApp.BC != null
            && WarcloudApp.BC.Cameras != null
            && WarcloudApp.BC.Cameras.groupObject != null)
            dragCam_ = WarcloudApp.BC.Cameras.groupObject.GetComponent<DragCamera>();

        if (dragCam_ == null)
        {
            Debug.LogError("dragcam is null");
            return;
        }

        if (enable)
            dragCam_.enable();
        else
            dragCam_.disable();
    }

    /// <summary>
    /// Drag distance since the last press; the camera only starts moving once it reaches 40 pixels,
    /// so small jitters on a unit stay clicks.
    /// </summary>
    Vector2 totalCameraDragDelta = Vector2.zero;

    /// <summary>
    /// Forwards presses to the drag camera by message. Example: deltas (15,0) and (20,10) sum to
    /// (35,10), about 36.4 pixels, so both are ignored; a further (10,0) reaches about 46.1 and
    /// starts the camera drag.
    /// </summary>
    void DragCam(bool drag, Vector2 delta)
    {
        if (dragCam_ == null)
            dragCam_ = WarcloudApp.BC.Cameras.groupObject.GetComponent<DragCamera>();

        if (drag)
        {
            totalCameraDragDelta += delta;

            if( totalCameraDragDelta.magnitude < 40.0f )
                return;

            cameraDragging = true;
        }

        // The condition amounts to drag or cameraDragging: a release is forwarded only when a
        // camera drag actually began.
        if (drag || (drag == false && cameraDragging == true))
        {
            bool press = drag;
            dragCam_.SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion DragCam

    #region MoveArrow

    /// <summary>
    /// Does nothing without the MoveUnit UI permission; the arrow is placed at this object's world
    /// position and given the unit size.
    /// </summary>
    void AttachMoveArrow()
    {
        if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.MoveUnit))
            return;

        if (moveArrowObject == null)
            moveArrowObject = AddPrefab(unit.gameObject, Prefab_MoveArrow, "Arrow");
        else
            moveArrowObject.transform.parent = unit.gameObject.transform;

        Util.SetActiveRecursively(moveArrowObject, true);
        Vector3 pos = base.gameObject.transform.position;
        moveArrowObject.transform.position = new Vector3(pos.x, pos.y, pos.z);

        MoveArrow ma = moveArrowObject.GetComponent<MoveArrow>();
        if (ma != null)
            ma.unitSize = unit.unitSize;
    }

    /// <summary>
    /// Reparenting to the tile panel keeps the shared arrow alive if this unit is destroyed, since
    /// Unity destroys children with their parent.
    /// </summary>
    void HideMoveArrow()
    {
        if (moveArrowObject != null)
        {
            Util.SetActiveRecursively(moveArrowObject, false);
            moveArrowObject.transform.parent = WarcloudApp.TilePanel.transform;
        }
    }

    /// <summary>
    /// When the countdown crosses zero the arrow is hidden only if it still belongs to this unit,
    /// so another unit's arrow is left alone.
    /// </summary>
    void UpdateMoveArrow()
    {
        if (hideArrowTime > 0.0f)
        {
            hideArrowTime -= Time.deltaTime;
            if (hideArrowTime <= 0.0f)
            {
                if (moveArrowObject != null
                    && moveArrowObject.transform.parent == unit.gameObject.transform)
                    HideMoveArrow();
            }
        }
    }

    #endregion MoveArrow

    #region Select
    /// <summary>
    /// Keeps the unit info dialog open when the object that triggered the deselect-all carries a
    /// UnitControl.
    /// </summary>
    void OnDeselectAll(GameObject go)
    {
        bool keepUnitInfo = go.GetComponent<UnitControl>() != null;
        OnDeselect(keepUnitInfo);
    }

    /// <summary>
    /// focusTime counts down to the delayed camera focus, groundDragCount stores the press count at
    /// Select, and clickTime is the realtime of the last click.
    /// </summary>
    float focusTime = 0.0f;
    int groundDragCount = 0;
    float clickTime = 0.0f;

    /// <summary>
    /// Clicks that end a camera drag are ignored. Example: clicks at 10.00 and 10.20 seconds count
    /// as a double click, since 10.25 is later than 10.20; double clicks are sent even without
    /// select permission.
    /// </summary>
    void OnClick()
    {
        if (cameraDragging == true)
         return;

        float now = Time.realtimeSinceStartup;
        bool isDbClick = (clickTime + 0.25f > now);
        if ( isDbClick )
        {
            ObjectTag.SendMessage(ObjectType.Environment, "zeroGround", "__OnDoubleClick");
        }

        clickTime = now;


        if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.SelectUnit))
            return;

        if (isSelect)
        {
            // OnDrag clears this flag, so releasing after a drag leaves the unit selected; the
            // next press sets it again.
            if (enableDeselectClick)
                OnDeselect(false);
        }
        else
            Select();
    }

    /// <summary>
    /// Refused while a request is pending. It closes other selections and dialogs, records the
    /// start tile and position, takes the unit out of the camp, and shows the floor and select
    /// tiles and the tooltip.
    /// </summary>
    void Select()
    {
        if (isRequested)
            return;

        IdleSound.PlaySFX(unit.gameObject, soundPitch);

        if (DebugHelper.enableLog)
            Debug.Log("Click: " + unit.gameObject.name);

        ObjectTag infoTag = ObjectTag.Find(ObjectType.Dialog, "unitInfo");
        // Read before DeselectAll and CloseAllDialog change dialog state; an open info dialog is
        // kept and re-targeted to this unit.
        bool alreadyOpened = (infoTag != null && infoTag.gameObject.activeInHierarchy);

        Util.DeselectAll(gameObject);

        if (!alreadyOpened)
            Util.CloseAllDialog();

        curTilePos.x = orgTilePos.x = unit.tileX;
        curTilePos.y = orgTilePos.y = unit.tileY;


        {
            bool includeTag = true;
            // Paired with MoveCamp or AddToCamp in MoveComplete and CancelMove, which run when the
            // unit is deselected.
            unit.RemoveFromCamp(includeTag);
        }

        isSelect = true;
        // Drag origin; drags and CancelMove measure from it, and totalDelta starts from zero.
        startUnitPos = unit.transform.position;
        totalDelta = Vector2.zero;

        Util.ResizeFloorTile(unit.unitSize);

        AdjustSelectTile();

        PopupScale();

        if ( alreadyOpened )
        {
            try
            {
                UI.TooltipHelper.UnitInfoDialog.Show(this);
            }
            catch(Exception e)
            {
                if (DebugHelper.enableLog)
                    Debug.LogWarning(e);
            }
            
            if (UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip != null)
                UI.TooltipHelper.CommonTooltip.ChangeOwner(this);
        }
        else
        {
            UI.TooltipHelper.CommonTooltip.Show(this);
        }

        // focus
        focusTime = 5.0f;
        // UpdateEdgeDrag and Update compare against this snapshot to tell whether the ground was
        // dragged during the focus wait.
        groundDragCount = DragCamera.pressCount;

        // map editor
        if (DebugConfig.isMapEditor)
            OnTooltipMove();



        // Allocates the balloon when none exists yet, for example after hidden icons become
        // visible to a selected unit.
        if (tooltipBalloon_ == null)
            UpdateUnitTooltip();
    }
    #endregion Select

    #region AdjustSelectTile
    /// <summary>
    /// correction = -TileHeightHalf - orgBodyHeight; example: TileHeightHalf 32 and orgBodyHeight
    /// 20 give -52.
    /// </summary>
    void AdjustSelectTile()
    {
        Util.ShowSelectTile();

        float correction = -WarcloudApp.TileHeightHalf - orgBodyHeight;
        Util.AdjustSelectTile(gameObject, unit.unitSize, correction);
    }
    #endregion AdjustSelectTile

    #region Deselect
    /// <summary>
    /// Does nothing without the DeselectUnit permission. Otherwise it restores camera and visuals,
    /// settles the move through MoveComplete, and closes tooltips; the common tooltip is passed on
    /// only when this unit owns it.
    /// </summary>
    void OnDeselect(bool keepUnitInfo)
    {
        if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.DeselectUnit))
            return;

        if (isSelect)
        {
            isSelect = false;
            mMoving = false;
            EnableDragCam(true);

            if (dragCam_ != null)
                dragCam_.edgeDrag = false;

            HideMoveArrow();

            Util.HideFloorTile();
            Util.HideSelectTile();

            // Skipped for a unit being dismissed or sent to inventory, so no move request or camp
            // re-registration follows.
            if (!mDestroyed)
                MoveComplete();

            unit.body.color = defaultColor;
            // Undoes the "sky" layer set while dragging or after an invalid drop.
            gameObject.layer = LayerMask.NameToLayer("object");

            if (!keepUnitInfo)
            {
                UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Hide();
            }

            ObjectTag infoTag = ObjectTag.Find( ObjectType.Dialog, "unitInfo" );
            bool alreadyOpened = ( infoTag != null && infoTag.gameObject.activeInHierarchy );

            if (!alreadyOpened)
            {
                bool commonref = (UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip != null && UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip.mOwner == gameObject);

                UI.TooltipUtil.HideAllTooltips(commonref);
            }
            
            focusTime = 0.0f;
        }
    }
    #endregion Deselect

    #region Drag
    /// <summary>
    /// Cleared by OnDrag so a drag's final release is not taken as a deselect click.
    /// </summary>
    bool enableDeselectClick = true;

    /// <summary>
    /// On press, a draggable selected unit disables the camera and enters drag visuals at once, and
    /// move mode attaches the arrow with its countdown suspended. On release, the camera comes back
    /// and the drop colour shows whether the spot can settle; an invalid spot keeps the unable
    /// colour and "sky" layer.
    /// </summary>
    void OnPress(bool press)
    {
        if (press)
        {
            if (isSelect)
            {
                if (CanDrag())
                {
                    Util.ShowSelectTile();

                    EnableDragCam(false);

                    // A zero delta re-applies startUnitPos plus the existing totalDelta, so a
                    // second press continues from the previous drop point.
                    OnDrag(Vector2.zero);
                }

                if (mMoving)
                {
                    AttachMoveArrow();
                    hideArrowTime = -1.0f;

                }
            }

            enableDeselectClick = true;
            cameraDragging = false;
            totalCameraDragDelta = Vector2.zero;
        }
        else
        {
            Util.HideFloorTile();
            unit.UpdateDepth();

            EnableDragCam(true);

            if (isSelect)
            {
                AdjustSelectTile();

                if (CanSettle())
                {
                    unit.body.color = defaultColor;
                    gameObject.layer = LayerMask.NameToLayer("object");
                }
                else
                {
                    unit.body.color = Util.ColorUnable;
                    Util.ApplyBuildingDepth(unit.body.gameObject, 400.0f);
                    gameObject.layer = LayerMask.NameToLayer("sky");
                }

                // The arrow fades out 1 second after release.
                hideArrowTime = 1.0f;
            }

            DragCam(false, Vector2.zero);
        }
    }

    /// <summary>
    /// Requires move permission, selection, no pending request and no pending destroy; otherwise
    /// OnDrag moves the camera.
    /// </summary>
    bool CanDrag()
    {
        return WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.MoveUnit)
            && isSelect
            && !isRequested && !mDestroyed;
    }

    /// <summary>
    /// Shows the floor tile at the transform's position after LatticeAdjust, keeping the body's
    /// depth; curTilePos comes from the position read before that adjustment.
    /// </summary>
    void UpdateUnitPos()
    {
        Transform tr = unit.transform;
        Vector3 pos = tr.position;
        Util.GetBuildingTilePos(pos);

        Util.LatticeAdjust(unit.gameObject, pos);

        Vector3 pos2;

        Vector3 tr_pos = tr.position;
        pos2 = new Vector3(tr_pos.x, tr.position.y, unit.body.transform.position.z);

        Util.ShowFloorTile();
        Util.AdjustUnitFloorTile(pos2, unit.unitSize);
        Util.HideSelectTile();

        curTilePos = WarcloudApp.mapBuildingHelper.GetTilePos(pos);
    }

    /// <summary>
    /// Projecting totalDelta and subtracting the projection of screen (0,0) yields a pure world
    /// offset, free of camera position. Example: an orthographic view with 2 world units per pixel
    /// turns totalDelta (50,-20) into (100,-40).
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (CanDrag())
        {
            totalDelta += delta;

            Transform tr = unit.transform;
            Vector3 touchedPos = new Vector3(totalDelta.x, totalDelta.y, 0);

            Vector3 origin = WarcloudApp.BC.Cameras.mainCamera.ScreenToWorldPoint(Vector3.zero);

            Vector3 newWorldPos = WarcloudApp.BC.Cameras.mainCamera.ScreenToWorldPoint(touchedPos);
            newWorldPos -= origin;

            tr.position = startUnitPos + newWorldPos;

            UpdateUnitPos();

            unit.body.color = dragColor;
            Util.ApplyBuildingDepth(unit.body.gameObject, 400.0f);
            gameObject.layer = LayerMask.NameToLayer("sky");

            // From here on, releasing this press will not deselect the unit.
            enableDeselectClick = false;

            // At the screen edge the camera switches to edge-drag mode and receives the delta;
            // moving back inside turns edge drag off and disables the camera again.
            if(Util.IsScreenEdge())
            {
                EnableDragCam(true);

                if (dragCam_ != null)
                    dragCam_.edgeDrag = true;

                DragCam(true, delta);
            }
            else if(dragCam_ != null && dragCam_.edgeDrag)
            {
                EnableDragCam(false);
                dragCam_.edgeDrag = false;
            }

        }
        else
            DragCam(true, delta);

        // Any drag, of the unit or of the camera, cancels the pending focus.
        focusTime = 0.0f;
    }

    /// <summary>
    /// Example: org (5,7) and cur (6,7) on a free spot send a move request; an unchanged tile just
    /// re-registers the unit; an occupied spot rolls back a changed position or, if unchanged, only
    /// refreshes depth.
    /// </summary>
    void MoveComplete()
    {
        bool isPositionChanged = orgTilePos.x != curTilePos.x || orgTilePos.y != curTilePos.y;

        if (CanSettle())
        {
            if (isPositionChanged)
            {
                PopupScale();

                // The map editor applies the move locally with no request.
                if(DebugConfig.isMapEditor)
                    Editor_MoveUnit(unit.ju_.id, new Vector2(curTilePos.x, curTilePos.y));
                else
                    Request_MoveUnit(unit.ju_.id, new Vector2(curTilePos.x, curTilePos.y));
            }
            else
                unit.MoveCamp((int)curTilePos.x, (int)curTilePos.y);
        }
        else
        {
            unit.UpdateDepth();
            if (isPositionChanged)
                CancelMove();
        }
    }

    /// <summary>
    /// Puts the transform back at startUnitPos and re-registers the unit on its original tile;
    /// totalDelta is left as it is.
    /// </summary>
    void CancelMove()
    {
        unit.transform.position = startUnitPos;
        unit.UpdateDepth();
        unit.AddToCamp((int)orgTilePos.x, (int)orgTilePos.y);
        PopupScale();
    }

    /// <summary>
    /// Snaps the current position to the lattice and checks size × size tile statuses, for example
    /// 4 tiles for a size-2 unit; the unit settles only if all of them are empty.
    /// </summary>
    bool CanSettle()
    {
        int size = unit.unitSize;
        Vector3 startPos = unit.transform.position;
        Vector3 centeredPos = Util.GetLattice(WarcloudApp.mapBuildingHelper, startPos);
        TilePosition[] posStatus = WarcloudApp.BC.camp.GetPosStatus(centeredPos, size);

        // The unit settles only where every tile it would cover is empty.
        for (int i = 0; i < size * size; i++)
            if (posStatus[i].status != TilePosition.Empty)
                return false;

        return true;
    }

    /// <summary>
    /// Snaps to any earlier scale tween's target first, so pops do not compound. Example: a second
    /// pop mid-tween at scale 1.05 would otherwise shrink back to 1.05 instead of 1.
    /// </summary>
    void PopupScale()
    {
        var orgts = GetComponent<TweenScale>();
        if (orgts != null)
            transform.localScale = orgts.to;

        Vector3 orgScale = base.gameObject.transform.localScale;
        base.gameObject.transform.localScale *= 1.1f;

        if (tween_effect)
        {
            TweenScale ts = TweenScale.Begin(base.gameObject, 0.2f, orgScale);
            ts.method = UITweener.Method.EaseInOut;
        }
    }
    #endregion Drag

    #region PlaceUnit
    public void PopupPlaceComplete()
    {
        Util.StartCoroutine(PopupPlaceComplete_Visual());
    }

    /// <summary>
    /// Drops the unit from 200 units above over 0.2 seconds with a bounce, waits 0.25 seconds, then
    /// greets, plays the drop effect and pops to 1.2 times its scale.
    /// </summary>
    IEnumerator PopupPlaceComplete_Visual()
    {
        Init();

        unit.UpdateDepth();

        float fallTime = 0.2f;

        Vector3 pos = transform.localPosition;

        if (tween_effect)
        {
            // Begin sets the landing point first; the start point is then set 200 higher, so the
            // tween falls onto the current position.
            TweenPosition tp = TweenPosition.Begin(base.gameObject, fallTime, pos);
            pos.y += 200f;
            tp.from = pos;
            tp.method = UITweener.Method.BounceOut;
        }

        yield return new WaitForSeconds(fallTime + 0.05f);

        GreetingSound.PlaySFX(unit.gameObject, soundPitch);
        unit.UpdateDepth();
        AttachDropFX();

        TweenScale orgts = GetComponent<TweenScale>();
        if (orgts != null)
            transform.localScale = orgts.to;

        Vector3 orgScale = base.gameObject.transform.localScale;
        base.gameObject.transform.localScale *= 1.2f;

        if (tween_effect)
        {
            TweenScale ts = TweenScale.Begin(base.gameObject, 0.2f, orgScale);
            ts.method = UITweener.Method.BounceIn;
        }


    }

    /// <summary>
    /// The effect height grows with size; example: TileHeight 64 and size 2 give 32. Its depth is 2
    /// less than the unit's local z.
    /// </summary>
    void AttachDropFX()
    {
        int size = unit.unitSize;
        float adjustHeight = WarcloudApp.TileHeight * 0.25f * size;
        Vector3 pos = new Vector3(0.0f, adjustHeight, unit.gameObject.transform.localPosition.z - 2.0f);
        Util.StartCoroutine(AddInstantFX(WarcloudApp.BC.FX.DropUnitEffectPrefab, "FX_DropEffectFG", pos, 1.0f));
    }

    #endregion PlaceUnit

    #region Ground Check
    /// <summary>
    /// While check is true the balloon is hidden and both collider kinds are disabled, so the unit
    /// takes no clicks; false restores them and refreshes the balloon.
    /// </summary>
    void OnGroundCheck(bool check)
    {
        if (check)
        {
            HideTooltipBalloon();
        }
        else
        {
            UpdateUnitTooltip();
        }

        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc != null)
            bc.enabled = !check;

        MeshCollider mc = gameObject.GetComponent<MeshCollider>();
        if (mc != null)
            mc.enabled = !check;
    }
    #endregion Ground Check	

    #region Unit Icon
    /// <summary>
    /// With unit tooltips hidden, PROMOTE and NEED_MEDAL give an empty name for unselected units
    /// only; other states always map to their sprite name.
    /// </summary>
    public static string GetUnitIcon(UnitIconType uit, bool isSelected)
    {
        if (ContentsConfig.hide_unit_tooltips == true && isSelected == false)
        {
            switch(uit)
            {
                case UnitIconType.PROMOTE:
                case UnitIconType.NEED_MEDAL:
                    return string.Empty;                   
            }
        }

        switch(uit)
        {
            case UnitIconType.IN_COMBAT: return "icon_unit_in_combat";
            case UnitIconType.REVIVE : return "icon_unit_revive";
            case UnitIconType.PROMOTE: return "icon_promote";
            case UnitIconType.NEED_REPAIR: return "icon_repair"; 
            case UnitIconType.NEED_CURE: return "icon_unit_cure";
            case UnitIconType.NEED_MEDAL: return "img_oper_event";

            default:
                return String.Empty;
        }
    }

    public string GetUnitIcon()
    {
        return GetUnitIcon(unit.ju_, isSelect);
    }

    #region Unit Common Icon
    public static string GetUnitIcon(JsonUnit ju, bool isSelected)
    {
         return GetUnitIcon(ju, false, isSelected);
    }

    public static string GetUnitIcon(JsonUnit ju, bool exceptLevelup, bool isSelected)
    {
        return GetUnitIcon(GetUnitIconType(ju, exceptLevelup), isSelected);
    }

    /// <summary>
    /// Priority: combat, then dead, then medal need unless exceptLevelup, then damage, then
    /// promotable at full hp. Example: hp 0 with needMedal gives REVIVE; a damaged unit that can
    /// promote gives REPAIR or CURE; damage with no meta loaded gives NONE.
    /// </summary>
    public static UnitIconType GetUnitIconType(JsonUnit ju, bool exceptLevelup)
    {
        if (String.IsNullOrEmpty(ju.combat) == false)
            return UnitIconType.IN_COMBAT;

        if (ju.hp == 0)
            return UnitIconType.REVIVE;

        if (exceptLevelup == false && ju.needMedal == true)
        {
            // A unit needing a medal past the maximum level that has not yet been promoted shows
            // PROMOTE instead.
            if (ju.level > GameConfig.MAX_UNIT_LEVEL && !ju.wasPromote)
                return UnitIconType.PROMOTE;
            else
                return UnitIconType.NEED_MEDAL;
        }

        if( ju.hp < ju.hp_max )
        {
            if( Mode.meta != null )
            {
                JsonUnitType ut = Mode.meta.unitTypes[ju.unit_type];
                bool isInfantry = ut.category == "infantry";
                return ( isInfantry == false ? UnitIconType.NEED_REPAIR : UnitIconType.NEED_CURE );
            }
        }
        else if( ju.canPromote )
            return UnitIconType.PROMOTE;

        return UnitIconType.NONE;
    }
    #endregion UI_Common Icon
    #endregion Unit Icon

    #region Tooltip
    /// <summary>
    /// tooltipWait_ shows while a request is pending, tooltipBalloon_ carries the state icon,
    /// tooltipChat_ the chat bubble and tooltipHelp_ the neighbor help prompt.
    /// </summary>
    UI.TooltipHelper.BuildState tooltipWait_ = null;
    UI.TooltipHelper.UnitBalloon tooltipBalloon_ = null;
    UI.TooltipHelper.UnitChat tooltipChat_ = null;
    UI.TooltipHelper.HelpUnit tooltipHelp_ = null;
    bool tooltip_help_force_update = false;
    bool tooltip_need_to_update_by_hide_option = false;

    void HideTooltipBalloon()
    {
        if (tooltipBalloon_ != null)
        {
            tooltipBalloon_.Free();
            tooltipBalloon_ = null;
        }
    }

    void HideTooltipChat()
    {
        if (tooltipChat_ != null)
        {
            tooltipChat_.Free();
            tooltipChat_ = null;
        }
    }

    /// <summary>
    /// A forced update is consumed once; otherwise only frames whose number divides by 30 pass, for
    /// example frame 90 but not frame 91.
    /// </summary>
    bool canUpdateNeighborTooltip()
    {
        if (tooltip_help_force_update == true)
        {
            tooltip_help_force_update = false;
            return true;
        }

        if (Time.frameCount % 30 != 0)
            return false;

        return true;
    }

    /// <summary>
    /// Does nothing during invasion or basecamp visits. At a neighbor it only toggles the help
    /// tooltip by damage; at home it shows the balloon when the icon name is non-empty. If the
    /// first block throws, show stays false and the balloon is hidden.
    /// </summary>
    public void UpdateUnitTooltip()
    {
        string kind = String.Empty;
        bool show = false;

        try
        {
            if (Mode.AtInvasion || Mode.IsVisitingBasecamp())
                return;

            JsonUnit ju = unit.ju_;
            if (Mode.AtNeighbor)
            {
                if (canUpdateNeighborTooltip() == false)
                    return;

                if (ju.hp < ju.hp_max)
                    ShowTooltipHelp();
                else
                    HideTooltipHelp();

                return;
            }

            kind = GetUnitIcon(ju, isSelect);
            show = !(String.IsNullOrEmpty(kind));
        }
        catch(Exception e)
        {
            if(DebugHelper.enableLog)
                Debug.LogWarning(e);
        }

        try
        {
            // The balloon is allocated lazily and kept until an empty icon frees it.
            if (show == true && tooltipBalloon_ == null )
            {
                Debug.Log("allocate tooltip balloon");
                tooltipBalloon_ = UI.TooltipHelper.UnitBalloon.Alloc();
            }

            
            if(tooltipBalloon_ != null)
            {
                if (show == true)
                    tooltipBalloon_.Show(this); 
                else
                    HideTooltipBalloon();
            }
        }
        catch(Exception e)
        {
            if(DebugHelper.enableLog)
                Debug.LogWarning(e);
        }

    }

    /// <summary>
    /// Does nothing while the info dialog shows its award bonus; otherwise it opens the dialog,
    /// slides the common tooltip below it and sets the popup state.
    /// </summary>
    void OnTooltipCommand()
    {
        var dui = UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip;

        if (dui != null && dui.gameObject.activeInHierarchy && dui.showAwardBonus)
            return;

        UI.TooltipHelper.UnitInfoDialog.Show(this);
        UI.TooltipHelper.CommonTooltip.SlideDownBy(UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip.gameObject);
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_UnitInfo);
    }

    /// <summary>
    /// Toggles move mode for the selected unit. Turning it on shows the arrow for 1 second; turning
    /// it off hides it on the next frame through the 0.01-second countdown.
    /// </summary>
    void OnTooltipMove()
    {
        if (isSelect)
        {
            mMoving = !(mMoving);

            UI.TooltipHelper.CommonTooltip.Show(this);

            if (mMoving)
            {
                AttachMoveArrow();
                hideArrowTime = 1.0f;
            }
            else
                hideArrowTime = 0.01f;
        }
    }

    /// <summary>
    /// Acts only when a medal is needed. Select runs after the dialog opens, so it finds the dialog
    /// active and re-targets it instead of closing dialogs.
    /// </summary>
    void OnTooltipLevelUp()
    {
        if (unit.ju_.needMedal)
        {
            var dui = UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip;
            
            if (dui != null && dui.gameObject.activeInHierarchy && dui.showAwardBonus)
                return;

            UI.TooltipHelper.UnitInfoDialog.ShowForLevelUp(this);
            UI.TooltipHelper.CommonTooltip.SlideDownBy(UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip.gameObject);
            WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_UnitInfo);
            Select();
        }
    }

    /// <summary>
    /// Balloon click: a unit in combat is rescued if needed, a dead unit gets the revive popup, a
    /// damaged one the heal popup, and a healthy unit nothing.
    /// </summary>
    void OnTooltipUnit()
    {
        if (isRequested)
            return;

        var ju = unit.ju_;

        if (String.IsNullOrEmpty(ju.combat) == false)
        {
            // 전투 중 구출 명령.
            if (needRescue == true)
                Request_RescueUnit();
        }
        else if (ju.hp == 0)
        {
            Select();
            PopupUnitCommandRevive();
        }
        else if (ju.hp < ju.hp_max)
        {
            Select();
            PopupUnitCommandHeal();
        }
    }

    /// <summary>
    /// True only for a unit in combat whose combat is neither the last wave of the total war in
    /// progress nor the combat shown as underway; a found indicator without a combat type counts as
    /// a match.
    /// </summary>
    public bool needRescue
    {
        get
        {
            // "전투에 참여한 유닛".
            if (String.IsNullOrEmpty(unit.ju_.combat) == false)
            {
                var winfo = DefenseHelper.getTotalWarInProgress();
                if (winfo != null && this.unit.ju_.combat == winfo.last_wave)
                    return false;

                var currentCI = Util.CheckCombatsUnderway();

                // 아이콘 표시가 분명 됬지만("구출필요"), 클라이언트에 요격IssueIndicator가 없거나,
                // 있어도 지금 아이콘 표시가 된 것과 다를 경우,
                if (currentCI == null || (currentCI != null && currentCI.JCombatType != null && currentCI.JCombatType.id != unit.ju_.combat))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Runs the single action that fits the unit, in this order: revive outside combat, rescue in
    /// combat, level up, heal, promote; it selects the unit first when a popup follows.
    /// </summary>
    public void RequestUnitCommand()
    {
        JsonUnit ju = unit.ju_;

        var dui = UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip;

        if (dui != null && dui.gameObject.activeInHierarchy && dui.showAwardBonus)
            return;

        // 사망.
        if (String.IsNullOrEmpty(ju.combat) == true && ju.hp == 0)
        {
            if (!isSelect)
                Select();
            PopupUnitCommandRevive();
        }
        // "전투에 참여한 유닛".
        else if (String.IsNullOrEmpty(ju.combat) == false)
        {
            if (!isSelect)
                Select();

            if (needRescue == true)
                Request_RescueUnit();
        }
        else if (ju.needMedal == true)
            OnTooltipLevelUp();
        else if (ju.hp < ju.hp_max)
        {
            if (!isSelect)
                Select();
            PopupUnitCommandHeal();
        }
        else if (ju.canPromote)
            OnTooltipPromote();
    }

    /// <summary>
    /// Opens the info dialog first so that the unitInfo dialog is there to receive OnClickPromote.
    /// </summary>
    void OnTooltipPromote()
    {
        OnTooltipCommand();
        ObjectTag.SendMessage(ObjectType.Dialog, "unitInfo", "OnClickPromote");
    }

    void OnTooltipClose()
    {
        OnDeselect(false);
    }

    void OnTooltipOK()
    {
        OnDeselect(false);
    }

    /// <summary>
    /// The map editor deletes at once; otherwise a sell confirmation popup opens and the actual
    /// request comes from it.
    /// </summary>
    void OnTooltipSell()
    {
        if (DebugHelper.enableLog)
            Debug.Log("OnTooltipSell");

        if (DebugConfig.isMapEditor)
            Editor_DestroyUnit();
        else
        {
            UI.TooltipHelper.BuildSellUnit.Show(this);
            WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
        }
    }

    public void PopupUnitCommandRevive()
    {
        UI.TooltipHelper.UnitCommand.ShowRevive(this);
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
    }

    public void PopupUnitCommandHeal()
    {
        if (DebugHelper.enableLog)
            Debug.Log("PopupUnitCommandRevive");

        UI.TooltipHelper.UnitCommand.ShowHeal(this);
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
    }
    #endregion Tooltip

    #region BuildState
    /// <summary>
    /// Uses the "RequestDefault" localisation key for the waiting label.
    /// </summary>
    void StartRequest()
    {
        StartRequest("RequestDefault");
    }

    /// <summary>
    /// Sets the pending flag and shows the waiting tooltip, reusing an existing one, labelled with
    /// localKey.
    /// </summary>
    void StartRequest( string localKey )
    {
        isRequested = true;

        // BuildState Tooltip
        if (tooltipWait_ == null)
            tooltipWait_ = UI.TooltipHelper.BuildState.Alloc();

        tooltipWait_.Show(this);
        tooltipWait_.Tooltip.SetLocalizeKey(localKey);
    }

    /// <summary>
    /// Must follow StartRequest, since it frees tooltipWait_ without a null check; every success
    /// and failure handler below calls it once.
    /// </summary>
    void EndRequest()
    {
        UpdateUnitTooltip();

        isRequested = false;
        tooltipWait_.Free();
        tooltipWait_ = null;
    }
    #endregion BuildState

    #region Place Unit

    /// <summary>
    /// Unit ids with a place request in flight, shared by all instances; both RPC handlers remove
    /// the id, and ResetStatic clears the list.
    /// </summary>
    static List<int> sRequestedPlaceUnits = new List<int>();

    public static bool IsRequestedPlaceUnit(int unitID)
    {
        return sRequestedPlaceUnits.Contains(unitID);
    }

    public static void ResetStatic()
    {
        sRequestedPlaceUnits.Clear();
    }

    /// <summary>
    /// If no empty spot of the unit's size exists, nothing is sent. Otherwise the spot is reserved
    /// by tile position while the request carries the converted JSON position; success creates the
    /// unit and drops the inventory item, and failure releases the reservation.
    /// </summary>
    public static void Request_PlaceUnit(JsonUnit _ju, JsonGameItem jsonGameItem)
    {
        Vector2 pos;
        int size = Util.GetUnitSize(_ju);

        if (WarcloudApp.BC.camp.GetRandomEmptyPos(size, out pos))
        {
            Vector2 jpos = Util.GetJsonBuildingPos(pos, size);
            int x = (int)jpos.x;
            int y = (int)jpos.y;
            string unitID = _ju.id.ToString();
            WarcloudApp.BC.camp.ReserveUnit(unitID, (int)pos.x, (int)pos.y, size);
            PlaceUnit req = new PlaceUnit(_ju.id, x, y, "L");
            sRequestedPlaceUnits.Add(_ju.id);

            Util.RPC_Send(req, new RPCHandlers(
                delegate (object _req, RPCClient client)
                {
                    PlaceUnit res = (PlaceUnit)_req;
                    sRequestedPlaceUnits.Remove(_ju.id);
                    Helper.Net.update_unit(res.response.unit);
                    Util.CreateBasecampUnit(res.response.unit, true);
                    Mode.Player.inventoryItems.Remove(jsonGameItem.id);
                },
                delegate (object _req, RPCClient client)
                {
                    sRequestedPlaceUnits.Remove(_ju.id);
                    WarcloudApp.BC.camp.RemoveUnit(unitID, (int)pos.x, (int)pos.y, size, false);
                }
            ));
        }
    }
    #endregion Place Unit

    #region Rescue Unit
    /// <summary>
    /// The notification and the state update sit in separate try blocks, so a failed notification
    /// still applies the force and unit data, and EndRequest always runs.
    /// </summary>
    public void Request_RescueUnit()
    {
        if (isRequested)
            return;

        StartRequest("RequestResque");

        RescueUnit req = new RescueUnit(unit.ju_.id);
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                RescueUnit res = (RescueUnit)_req;

                try
                {
                    string head = LangConf.GetText("text_notification_combat");
                    string contents = String.Format(LangConf.GetText("text_notification_rescue_in_combat"), unit.ju_.nickname);
                    Util.AddNotification(head, contents);    
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }


                try
                {
                    Helper.Net.update_force(res.response.force);
                    Helper.Net.update_unit(res.response.unit);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }

                EndRequest();
            },
            delegate (object _req, RPCClient client)
            {
                EndRequest();
            }
        ));
    }
    #endregion Rescue Unit

    #region Move Unit
    /// <summary>
    /// Reserves the target tiles before sending. Success stores the new data and registers the unit
    /// at tilePos; failure releases the reservation and puts the unit back at its start.
    /// </summary>
    void Request_MoveUnit(int id, Vector2 tilePos)
    {
        if (isRequested)
            return;

        StartRequest("RequestMove");

        Vector2 pos = Util.GetJsonBuildingPos(tilePos, unit.unitSize);
        int posX = (int)pos.x;
        int posY = (int)pos.y;
        string unitID = id.ToString();

        WarcloudApp.BC.camp.ReserveUnit(unitID, posX, posY, unit.unitSize);

        MoveUnit req = new MoveUnit(id, posX, posY, "L");
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                MoveUnit res = (MoveUnit)_req;
                Helper.Net.update_unit(res.response.unit);
                unit.MoveCamp((int)tilePos.x, (int)tilePos.y);
                EndRequest();
            },
            delegate (object _req, RPCClient client)
            {
                WarcloudApp.BC.camp.RemoveUnit(unitID, posX, posY, unit.unitSize, false);
                CancelMove();
                EndRequest();
            }
        ));
    }

    /// <summary>
    /// Writes the converted JSON position into the unit record and moves it in the camp with no
    /// request.
    /// </summary>
    void Editor_MoveUnit(int id, Vector2 tilePos)
    {
        Vector2 jpos = Util.GetJsonBuildingPos(tilePos, unit.unitSize);
        int x = (int)jpos.x;
        int y = (int)jpos.y;

        unit.ju_.x = x;
        unit.ju_.y = y;
        Helper.Net.update_unit(unit.ju_);
        unit.MoveCamp((int)tilePos.x, (int)tilePos.y);
    }


    #endregion Move Unit

    #region Revive
    /// <summary>
    /// Acts only on a dead unit; the revive effect starts before the reply. Success always updates
    /// force, updates unit data only at home, refreshes open dialogs and then the look; both paths
    /// end the request.
    /// </summary>
    public void Request_ReviveUnit(bool useItem, ExchangeResource lackResource)
    {
        if (isRequested)
            return;

        JsonUnit ju = unit.ju_;
        if (ju.hp > 0)
            return;

        AttachFX(WarcloudApp.BC.FX.UnitRevivePrefab);
        StartRequest("RequestRevive");


        int cashPrice = ExchangePurchase.CalCash(lackResource);
        ReviveUnit req = new ReviveUnit(ju.id, useItem, cashPrice);
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                ReviveUnit res = (ReviveUnit)_req;

                try
                {
                    Helper.Net.update_force(client.me.force);

                    if (Mode.AtHome)
                        Helper.Net.update_unit(res.response.unit);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }

                try
                {
                    if (isSelect)
                    {
                        Util.RefreshCommonTooltip();
                        UI.TooltipHelper.UnitInfoDialog.Refresh();
                    }

                    OnReviveUnit();
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
                

                EndRequest();
            },
            delegate (object _req1, RPCClient client1)
            {
                EndRequest();
            }
        ));
    }

    /// <summary>
    /// UpdateUnitVisual removes the dead bob and restores full alpha once hp is no longer zero.
    /// </summary>
    public void OnReviveUnit()
    {
        HappySound.PlaySFX(unit.gameObject, soundPitch);

        UpdateUnitTooltip();
        UpdateUnitVisual();

    }
    #endregion Revive

    #region Heal
    /// <summary>
    /// Acts only on a damaged unit; cash covers lackResource. Success also updates the returned
    /// inventory item; force and dialog updates mirror revive.
    /// </summary>
    public void Request_HealUnit(ExchangeResource lackResource)
    {
        if (isRequested)
            return;

        JsonUnit ju = unit.ju_;

        if (ju.hp >= ju.hp_max)
            return;

        AttachFX(WarcloudApp.BC.FX.UnitHealPrefab);
        StartRequest("RequestHeal");

        int cash = ExchangePurchase.CalCash(lackResource);
        HealUnit req = new HealUnit(ju.id, cash);
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                HealUnit res = (HealUnit)_req;

                try
                {
                    Helper.Net.update_force(client.me.force);
                    if (Mode.AtHome)
                        Helper.Net.update_unit(res.response.unit);

                    Helper.Net.update_inventory_item(res.response.item);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }

                try
                {
                    if (isSelect)
                    {
                        Util.RefreshCommonTooltip();
                        UI.TooltipHelper.UnitInfoDialog.Refresh();
                    }

                    HappySound.PlaySFX(unit.gameObject, soundPitch);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }

                EndRequest();
            },
            delegate (object _req1, RPCClient client1)
            {
                EndRequest();
            }
        ));
    }
    #endregion Heal

    #region Sell
    /// <summary>
    /// Marks the unit destroyed before the reply, so drag and deselect steps skip it. Success moves
    /// it to inventory and removes it locally while keeping its player list entry; failure clears
    /// the mark and restores its position.
    /// </summary>
    public void Request_DestroyUnitToInven()
    {
        if (isRequested)
            return;

        StartRequest("RequestToInven");

        // Set before the reply so CanDrag and OnDeselect treat the unit as gone; the failure
        // handler clears it so the unit can be dragged and dismissed again.
        mDestroyed = true;
        // The id is captured now because the handlers run later.
        int unitID = unit.ju_.id;

        MoveUnit req = new MoveUnit(unitID);
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                MoveUnit res = (MoveUnit)_req;

                try
                {
                    Helper.Net.update_unit(res.response.unit);
                    Util.AddUnitToInventory(res.response.unit);
                    DestroyUnit(unitID, true);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
                
                EndRequest();
            },
            delegate (object _req, RPCClient client)
            {
                mDestroyed = false;
                CancelMove();
                EndRequest();
            }
        ));
    }


    /// <summary>
    /// Guarded by mDestroyed rather than isRequested. A unit deployed in PVP defense gets a refusal
    /// dialog, and any exception while reading that flag aborts silently; success removes the unit
    /// and failure clears the mark.
    /// </summary>
    public void Request_DestroyUnit()
    {
        if (mDestroyed)
            return;

        try
        {
            if ( unit.ju_.isDeployPVPDefense )
            {
                Helper.View.Modal.ShowSimpleConfirm("text_cannot_dismiss_unit_due_to_defense_field", null);
                return;
            }
        }
        catch(Exception)
        {
            return;
        }

        mDestroyed = true;
        StartRequest("RequestDestroyUnit");

        int unitID = unit.ju_.id;
        DismissUnit req = new DismissUnit(unitID);
        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                DismissUnit res = (DismissUnit)_req;

                try
                {
                    Helper.Net.update_force(res.response.force);
                    Helper.Net.update_reward(res.response.reward, unit.gameObject);
                    DestroyUnit(unitID);
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
                
                EndRequest();
            },
            delegate (object _req, RPCClient client)
            {
                mDestroyed = false;
                EndRequest();
            }
        ));
    }

    /// <summary>
    /// Local removal for the map editor: destroys the object and drops the id from the unit list at
    /// once.
    /// </summary>
    public void Editor_DestroyUnit()
    {
        if (mDestroyed)
            return;

        mDestroyed = true;
        int unitID = unit.ju_.id;
        DestroyUnit(unitID);
        Mode.me.units.remove(unitID);
    }

    void DestroyUnit(int unitID)
    {
        DestroyUnit(unitID, false);
    }

    /// <summary>
    /// OnDeselect runs first with mDestroyed already set, so no move is settled. sendToInven keeps
    /// the unit in Mode.Player.Units.
    /// </summary>
    void DestroyUnit(int unitID, bool sendToInven)
    {
        OnDeselect(false);
        unit.RemoveFromCamp(false);
        Util.StartCoroutine(Destroy_Visual());

        if (sendToInven == false)
            Mode.Player.Units.Remove(unitID);
    }

    /// <summary>
    /// Fades linearly over 0.5 seconds from the current alpha, then destroys the unit's object
    /// together with this child. Example: a dead unit at alpha 0.5 is at 0.25 after 0.25 seconds.
    /// </summary>
    IEnumerator Destroy_Visual()
    {
        SorrySound.PlaySFX(unit.gameObject, soundPitch);

        Color c = unit.body.color;
        float orgAlpha = c.a;

        float maxDuration = 0.5f;
        float remainDuration = maxDuration;
        bool done = false;
        while (true)
        {
            try
            {
                remainDuration -= Time.deltaTime;

                c.a = (orgAlpha * remainDuration / maxDuration);
                if (c.a <= 0.0f)
                {
                    c.a = 0.0f;
                    done = true;
                }
                unit.body.color = c;

                if (done == true)
                    break;
            }
            catch(Exception e)		// Object missing when close soldiner and destroy quickly
            {
                if (DebugHelper.enableLog)
                    Debug.LogWarning(e);
                break;
            }


            yield return null;
        }

        try
        {
            Destroy(unit.gameObject);
        }
        catch(Exception e)
        {
            if (DebugHelper.enableLog)
                Debug.LogWarning(e);
        }
    }
    #endregion Sell	

    #region Infinity effect
    /// <summary>
    /// Long-lived effects keyed by name, at most one per name; created on first use.
    /// </summary>
    Dictionary<string, GameObject> FXDict = null;

    /// <summary>
    /// A showTime above zero removes the effect after that many seconds; zero or less keeps it
    /// until HideTeaseFX.
    /// </summary>
    public void AttachTeaseFX(float showTime)
    {
        GameObject fxPrefab = WarcloudApp.BC.FX.TeaseUnitPrefab;
        AddInfinityFX(fxPrefab, "FX_TeaseUnit", Vector3.zero, showTime);
    }

    public void HideTeaseFX()
    {
        RemoveInfinityFX("FX_TeaseUnit");
    }

    IEnumerator CO_RemoveInfinityEffect( string fxName , float showTime)
    {
        yield return new WaitForSeconds(showTime);
        RemoveInfinityFX(fxName);
    }

    /// <summary>
    /// Does nothing if no effect with that name exists.
    /// </summary>
    public void RemoveInfinityFX(string fxName)
    {
        GameObject fx;
        if (FXDict != null)
        {
            if( FXDict.TryGetValue(fxName , out fx) == true )
            {
                FXDict.Remove(fxName);
                Destroy(fx);
            }
        }
    }

    /// <summary>
    /// An existing name returns the current effect with no new timer. Example: added for 3 seconds
    /// and again at 2 seconds, it still goes at 3. Offsets are divided by lossy scale, so x 10 at
    /// scale 0.5 becomes local 20; z is not scaled.
    /// </summary>
    GameObject AddInfinityFX( GameObject fxPrefab , string fxName, Vector3 pos, float showTime)
    {
        if(FXDict == null)
            FXDict = new Dictionary<string, GameObject>();

        if (FXDict.ContainsKey(fxName))
            return FXDict[fxName];
        
        GameObject fx = AddPrefab( base.gameObject, fxPrefab, fxName);

        Vector3 ps = base.gameObject.transform.lossyScale;
        fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);

        FXDict.Add(fxName , fx);

        if( showTime > 0 )
            Util.StartCoroutine( CO_RemoveInfinityEffect(fxName , showTime));

        return fx;
    }

    /// <summary>
    /// Places the effect one tile height above the body at the prefab's own depth and removes it
    /// after 2 seconds.
    /// </summary>
    void AttachFX( GameObject fxPrefab )
    {
        Vector3 pos = new Vector3(0.0f, WarcloudApp.TileHeight, fxPrefab.transform.localPosition.z);
        Util.StartCoroutine(AddInstantFX(fxPrefab, "FX", pos, 2.0f));
    }

    /// <summary>
    /// Parents to the body, so the effect follows its bob; offsets are divided by the body's lossy
    /// scale like AddInfinityFX.
    /// </summary>
    IEnumerator AddInstantFX(GameObject fxPrefab, string fxName, Vector3 pos, float delayTime)
    {
        GameObject fx = AddPrefab(unit.body.gameObject, fxPrefab, fxName);

        Vector3 ps = unit.body.gameObject.transform.lossyScale;
        fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);

        yield return new WaitForSeconds(delayTime);

        Destroy(fx);
    }
    #endregion Infinity effect


    #region Help unit
    /// <summary>
    /// The effect, supported mark and help tooltip apply only once the request has been sent.
    /// </summary>
    public void Request_HelpUnit()
    {
        if ( Request_Help("help-unit") == true )
        {
            AttachFX(WarcloudApp.BC.FX.UnitHealPrefab);

            Helper.Support.AddSupported(this);
            ShowTooltipHelp();
        }
    }

    /// <summary>
    /// Refused while a request is pending or support is disabled; returns true as soon as the
    /// request is sent. Success shows a failure text and clears the supported mark if a unit dead
    /// before the request is still dead.
    /// </summary>
    bool Request_Help( string supportType )
    {
        if (isRequested || !Mode.IsEnableSupport())
            return false;

        StartRequest("RequestHelp");

        Mode.StartNeighborRequest();

        JsonUnit ju = unit.ju_;
        // Captured before sending, so the reply can tell whether this help revived the unit.
        bool wasDead = ju.hp == 0;
        
        SendSupport req = new SendSupport(Mode.JNeighbor.id, supportType, ju.id.ToString());
        req._target = ju;

        Util.RPC_Send(req, new RPCHandlers(
            delegate (object _req, RPCClient client)
            {
                SendSupport res = (SendSupport)_req;

                Mode.EndNeighborRequest();

                try
                {
                    Helper.Net.update_force(res.response.force);
                    Helper.Net.update_reward(res.response.reward, unit.gameObject);
                    Helper.Net.update_neighbor(res.response.neighbor);

                    bool isAlive = unit.ju_.hp != 0;
                    if (wasDead == true && isAlive == false)
                    {
                        ShowTooltipGatherText(LangConf.GetText("text_help_revive_unit_failed"));
                        Helper.Support.RemoveSupported(this);
                        UpdateUnitTooltip();
                    }
                }
                catch(Exception e)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(e);
                }
                
                EndRequest();
            },
            delegate (object _req1, RPCClient client1)
            {
                Mode.EndNeighborRequest();
                EndRequest();
            }
        ));

        return true;
    }


    /// <summary>
    /// Shows a floating text anchored above this unit's sprite.
    /// </summary>
    void ShowTooltipGatherText(string text)
    {
        GameObject obj = WarcloudApp.Main.Script.Create_tooltip_build_gather(WarcloudApp.Main.Object);
        _tooltip_gather tg = obj.GetComponent<_tooltip_gather>();
        tg.ShowGather(text);

        tg.Parent = gameObject;
        tg.AdjustPositionSpriteTop(WarcloudApp.BC.Cameras.mainCamera);
    }


    /// <summary>
    /// Cached AlreadySupported result, re-queried once this countdown goes negative and then reset
    /// to 1.1.
    /// </summary>
    float refresh_time_support = -1.0f;
    bool is_already_supported = false;

    /// <summary>
    /// Units in combat get no help prompt. The prompt is hidden when this unit was already
    /// supported, support is off, or the neighbor is an enemy.
    /// </summary>
    void ShowTooltipHelp()
    {
        if (String.IsNullOrEmpty(unit.ju_.combat) == false)
            return;

        if (refresh_time_support < 0)
        {
            is_already_supported = Helper.Support.AlreadySupported(this);
            refresh_time_support = 1.1f;
        }
        else
            refresh_time_support -= Time.deltaTime;

        if (is_already_supported || Mode.IsEnableSupport() == false || Mode.IsEnemyNeighbor() == true )
        {
            HideTooltipHelp();
            return;
        }

        if (tooltipHelp_ == null)
            tooltipHelp_ = UI.TooltipHelper.HelpUnit.Alloc();

        tooltipHelp_.Show(this);
    }        

    void HideTooltipHelp()
    {
        if (tooltipHelp_ != null)
        {
            tooltipHelp_.Free();
            tooltipHelp_ = null;
        }
    }
    /// <summary>
    /// True while a help prompt is shown, that is while tooltipHelp_ is allocated.
    /// </summary>
    public bool CanHelp
    {
        get { return (tooltipHelp_ == null) == false; }
    }

    /// <summary>
    /// On someone else's base, the click is forwarded to the help prompt; the common tooltip
    /// refreshes either way.
    /// </summary>
    void OnTooltipHelp()
    {
        if(Mode.IsMine() == false && tooltipHelp_ != null)
            tooltipHelp_.Tooltip.SendMessage("OnClick");
        
        UI.TooltipHelper.CommonTooltip.Refresh();
    }
    #endregion Help unit
}
