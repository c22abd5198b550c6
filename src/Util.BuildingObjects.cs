/*
 * Builds and configures base-camp GameObjects for buildings, fences, attack signs and units, picks
 * tk2d sprites by name, sizes colliders, and decides what the player may select, move, sell or
 * rotate. The static helpers read shared state on WarcloudApp (BC, TilePanel, the map helpers) and
 * on Mode. Several of them return null or false when that state is absent. Type predicates test
 * prefixes, substrings or exact values of building_type or a type id, and the permission rules are
 * built from them. Coordinate helpers convert between JSON tile positions (lower-left tile) and
 * base tile positions offset by size minus one, using MapHelper for pixel conversion.
 */
using UnityEngine;

public partial class Util
{
  /// <summary>
  /// Picks the sprite in one of three ways. Animated names take the first frame of a clip from an
  /// animation prefab. Names starting with "us-" or "ger-" switch to element 0 of the matching
  /// atlas. All other names keep the sprite's current collection and look the id up by name, with
  /// three names redirected to fenced variants. color is read only for "road2".
  /// </summary>
  public static void SetBuildingSprite( tk2dSprite spr, string spriteName, string color ) {
    bool useAnim = false;
    // "dora" and any name containing "-signalman" have no static sprite in an atlas, so they are
    // resolved through animation clips below.
    if ( spriteName == "dora" || spriteName.Contains("-signalman") ) {
      useAnim = true;
    }

    if ( useAnim ) {
      try {
        GameObject prefab;
        // "dora" is taken from the prefab that comes from an asset bundle. Every other animated
        // name comes from the regular animation prefab.
        if ( spriteName == "dora" ) {
          prefab = WarcloudApp.BC.BuildingAnimationInAssetbundlePrefab;
        }
        else {
          prefab = WarcloudApp.BC.BuildingAnimationPrefab;
        }
        tk2dAnimatedSprite tas = prefab.GetComponent<tk2dAnimatedSprite>();
        int id = tas.GetClipIdByName( spriteName );
        // The id and length checks stop an unknown clip name (negative id) or a short clip array
        // from indexing out of range. A clip that is found but has no frames leaves the sprite
        // unchanged and logs nothing.
        if ( id >= 0 && tas.anim.clips != null && tas.anim.clips.Length > id ) {
          tk2dSpriteAnimationClip clip = tas.anim.clips[id];
          if ( clip != null && clip.frames != null && clip.frames.Length > 0 ) {
            tk2dSpriteAnimationFrame frame = clip.frames[0];
            // Only frame 0 is shown, so the building displays a still image of its animation
            // rather than playing it.
            spr.SwitchCollectionAndSprite( frame.spriteCollection, frame.spriteId );
          }
        }
        else {
          Debug.LogError( "cannot find the clip " + spriteName );
        }
      }
      catch ( System.Exception ex ) {
        // A missing prefab or component ends up here; the exception is logged and the sprite keeps
        // whatever it showed before.
        Debug.LogError( ex.ToString() );
      }
    }
    else if ( spriteName.StartsWith( "us-" ) ) {
      // Only the first US atlas is searched. If it is null, the sprite is left as it was.
      tk2dSpriteCollectionData collection = WarcloudApp.Main.Script.atlasUS[0];
      if ( collection != null ) {
        int id = collection.GetSpriteIdByName( spriteName );
        spr.SwitchCollectionAndSprite( collection, id );
      }
    }
    else if ( spriteName.StartsWith( "ger-" ) ) {
      // Same rule as the US branch, using the first GER atlas.
      tk2dSpriteCollectionData collection = WarcloudApp.Main.Script.atlasGER[0];
      if ( collection != null ) {
        int id = collection.GetSpriteIdByName( spriteName );
        spr.SwitchCollectionAndSprite( collection, id );
      }
    }
    else if ( spriteName == "road2" ) {
      // With color "x" the lookup name becomes "road2_fence_x". A null or empty color falls back
      // to "road2_fence".
      if ( string.IsNullOrEmpty( color ) )
        spr.spriteId = spr.GetSpriteIdByName( "road2_fence" );
      else
        spr.spriteId = spr.GetSpriteIdByName( "road2_fence_" + color );
    }
    else if ( spriteName == "asphalt_training" ) {
      // This ground type and the cemetery ground below are always drawn in their "_with_fence"
      // form rather than under their bare name.
      spr.spriteId = spr.GetSpriteIdByName( "asphalt_training_with_fence" );
    }
    else if ( spriteName == "cemetery_ground" ) {
      spr.spriteId = spr.GetSpriteIdByName( "cemetery_ground_with_fence" );
    }
    else {
      spr.spriteId = spr.GetSpriteIdByName( spriteName );
    }
  }

  /// <summary>
  /// Returns "su_" followed by the unit type. For types that TypeUtil classes as Soviet, every
  /// "us-" and "ger-" piece is removed first. category is not read. Example: a Soviet "us-a" gives
  /// "su_a", and a non-Soviet "us-a" gives "su_us-a".
  /// </summary>
  public static string GetUnitAnimationPath( string unit_type, string category ) {
    string type = unit_type;
    if ( TypeUtil.isSovietUnionUnit( unit_type ) ) {
      type = type.Replace( "us-", string.Empty );
      type = type.Replace( "ger-", string.Empty );
    }
    string p = "su_" + type;
    return p;
  }

  /// <summary>
  /// Returns false until Mode.meta is loaded. After that it is true only when the name is a key of
  /// unitTypes.
  /// </summary>
  public static bool IsUnitSprite( string _sprite ) {
    if ( Mode.meta == null ) return false;
    return Mode.meta.unitTypes.ContainsKey( _sprite );
  }

  /// <summary>
  /// Loads the animation asset from the "anim" bundle under the path built above and shows frame 0
  /// of clip 0. When the asset or its tk2dSpriteAnimation is missing, the sprite is left unchanged.
  /// </summary>
  public static void SetUnitSprite( tk2dSprite spr, string unit_type, string category ) {
    string p = GetUnitAnimationPath( unit_type, category );
    AssetBundle ab = _Main.GetAsset( "anim" );
    UnityEngine.Object asset = ab.Load( p );
    if ( asset != null ) {
      GameObject prefab = (GameObject)asset;
      tk2dSpriteAnimation ta = prefab.GetComponent<tk2dSpriteAnimation>();
      if ( ta != null ) {
        tk2dSpriteAnimationClip c = ta.clips[0];
        tk2dSpriteAnimationFrame f = c.frames[0];
        spr.SwitchCollectionAndSprite( f.spriteCollection, f.spriteId );
      }
    }
  }

  // 攻撃位置をマークする
  public static GameObject CreateAttackSign( NeighborAttack j ) {
    // Makes a red "pole" sprite at the attack's centre, snapped to the building lattice, with a
    // tooltip child that shows the friend's face and the attack details. Returns null without BC.
    // If a later step throws, the object built so far is returned (null if instantiation failed),
    // and a warning is logged only when logging is on.
    GameObject go = null;

    if ( WarcloudApp.BC == null ) return null;

    try {
      Vector3 pos = j.centerPos;
      // attackSignID is shared class state and is bumped before use, so each sign gets a name
      // suffix that differs from the previous one.
      attackSignID++;
      
      go = (GameObject)GameObject.Instantiate( WarcloudApp.BC.BuildingSpritePrefab );
      go.name = "AttackSign" + attackSignID;
      go.layer = LayerMask.NameToLayer( "object" );

      tk2dSprite spr = go.GetComponent<tk2dSprite>();
      if ( spr != null ) {
        string sprite = "pole";
        Util.SetBuildingSprite( spr, sprite );
        spr.color = Color.red;
      }
      
      // The sign carries no mesh collider. Unity's Destroy takes effect at the end of the frame,
      // not on this line.
      GameObject.Destroy( go.GetComponent<MeshCollider>() );
      // GetLattice snaps the attack centre onto the building map helper's grid before the sign is
      // parented.
      go.transform.position = Util.GetLattice( WarcloudApp.mapBuildingHelper, pos );
      go.transform.parent = WarcloudApp.TilePanel.transform;
      // Depth is applied last, once the position and parent are final.
      Util.ApplyBuildingDepth( go, GetCommonBuildingDepth( go ) );

      GameObject tooltip = NGUITools.AddChild( go, WarcloudApp.BC.TT.TooltipAttackSignPrefab );
      // The tooltip is put on the sign's layer so cameras that cull by layer draw the two
      // together.
      NGUITools.SetLayer( tooltip, go.layer );
      tooltip_attack_sign ta = tooltip.GetComponent<tooltip_attack_sign>();
      ta.Parent = go;
      UIHelper.SetFace( j.friendID, ta.FaceTexture );
      ta.SetAttack( j );
      // Places the tooltip above the sprite using the main camera, with a zero offset.
      ta.AdjustPositionSpriteTopEx( WarcloudApp.BC.Cameras.mainCamera, 0f );
    }
    catch ( System.Exception ex ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogWarning( ex );
      }
    }

    return go;
  }
  
  
  /// <summary>
  /// Acts only on objects that have a BuildingControl. The ground shader is always applied, but the
  /// layer moves to "ground" only when isGround is true, so tiles and roads keep the "object"
  /// layer.
  /// </summary>
  public static void SetGroundShader( GameObject go, bool isGround ) {
    BuildingControl bc = go.GetComponent<BuildingControl>();
    if ( bc != null ) {
      bc.SetToGroundShader();
      if ( isGround ) {
        go.layer = LayerMask.NameToLayer( "ground" );
      }
    }
  }
  
  /// <summary>
  /// Objects without a BuildingControl are left untouched.
  /// </summary>
  public static void SetBuildingShader( GameObject go ) {
    BuildingControl bc = go.GetComponent<BuildingControl>();
    if ( bc != null ) {
      bc.SetupShader();
    }
  }
  
  /// <summary>
  /// Creates a building object named after the type id, parents it to the tile panel, then sets its
  /// sprite, position, collider shapes and shader. SetBuildingSize runs last, with the integer
  /// footprint. A null type, a failed instantiation or a failed parenting step returns null.
  /// </summary>
  public static GameObject CreateBuilding( BuildingType _bt, Vector2 _pos ) {
    if ( _bt == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "Error : Building Type Not Exist !!" );
      }
      return null;
    }
    
    GameObject go;
    try {
      go = GameObject.Instantiate( WarcloudApp.BC.BuildingSpritePrefab ) as GameObject;
      go.name = _bt.id_;
      go.layer = LayerMask.NameToLayer( "object" );
    }
    catch ( System.Exception ex ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "failed to instantiate buildingsprite " + ex.ToString() );
      }
      return null;
    }

    // Buildings are treated as square: only size_.x is used, truncated to int, so 2.0 gives 2.
    int size = (int)_bt.size_.x;

    try {
      // Parenting sits in its own try because TilePanel can be null at this point.
      go.transform.parent = WarcloudApp.TilePanel.transform;
    } catch ( System.Exception ex ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "tilepanel might be null. " + ex.ToString() );
      }
      return null;
    }

    tk2dSprite spr = go.GetComponent<tk2dSprite>();
    if ( spr != null ) {
      string sprite = _bt.image_;
      SetBuildingSprite( spr, sprite );
      // 建物の下の座標に変換する
      go.transform.position = Util.GetBuildingBottomPos( _pos );
      // adjust collider
      BoxCollider bcol = go.GetComponent<BoxCollider>();
      if ( bcol != null ) {
        tk2dSpriteDefinition sdef = spr.GetCurrentSpriteDef();
        // boundsData[0] is used as the centre and [1] as the size. Each is scaled per axis by the
        // sprite scale, so centre (1,2,0) with scale (2,2,1) gives (2,4,0). With fewer than two
        // entries the box collider keeps its prefab values.
        if ( sdef.boundsData.Length >= 2 ) {
          Vector3 center = sdef.boundsData[0];
          Vector3 radis = sdef.boundsData[1];
          Vector3 scale = spr.scale;

          bcol.center = new Vector3( center.x * scale.x, center.y * scale.y, center.z * scale.z );
          bcol.size = new Vector3( radis.x * scale.x, radis.y * scale.y, radis.z * scale.z );
        }
      }

      // adjust meshcollider
      MeshCollider mcol = go.GetComponent<MeshCollider>();
      if ( mcol != null ) {
        // The mesh collider is rebuilt by GetIsometricTileMesh for the footprint size, using the
        // sprite's x scale and -0.1 times that scale.
        Mesh m = GetIsometricTileMesh( size, spr.scale.x, -0.1f * spr.scale.x );
        mcol.sharedMesh = m;
      }

      // Land, tile and road types get the ground shader. Only land also moves to the ground layer.
      bool isGround = IsGround( _bt.jvalue_ );
      if ( isGround || IsTile( _bt.jvalue_ ) || IsRoad( _bt.jvalue_ ) ) {
        SetGroundShader( go, isGround );
      }
    }

    // This runs even when the object has no tk2dSprite.
    SetBuildingSize( go, size );

    return go;
  }

  // 駅用柵
  public static GameObject CreateFenceBuilding( JsonBuildingType jbt, Vector2 _pos ) {
    // Builds a fence object for a station from jbt.id, following the same steps as CreateBuilding.
    // It then removes any collider, so the fence receives no physics hits, and applies building
    // parts with 1 and the JSON type.
    BuildingType bt = BuildingTypes.Instance.LDict.Get( jbt.id );
    if ( bt == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "Error : Building Type Not Exist !!" );
      }
      return null;
    }
    GameObject go = (GameObject)GameObject.Instantiate( WarcloudApp.BC.BuildingSpritePrefab );
    go.name = bt.id_;
    go.layer = LayerMask.NameToLayer( "object" );
    go.transform.parent = WarcloudApp.TilePanel.transform;
    tk2dSprite spr = go.GetComponent<tk2dSprite>();
    if ( spr != null ) {
      string sprite = bt.image_;
      SetBuildingSprite( spr, sprite );
      // 建物の下の座標に変換する
      go.transform.position = Util.GetBuildingBottomPos( _pos );
      
      Collider col = go.GetComponent<Collider>();
      if ( col != null ) {
        Object.Destroy( col );
      }

      BuildingControl.ApplyBuildingParts( spr, 1, jbt );
    }

    return go;
  }

  // for building contract panel
  public static string GetBuildTypeImage( BuildType _bt ) {
    // For the building contract panel, returns the unit type id, or the tactic or ammo sprite,
    // according to kind_. A null build type or any other kind gives an empty string.
    string image = string.Empty;

    if ( _bt != null ) {
      switch ( _bt.kind_ ) {
      case "UnitType":
        image = _bt.UnitType.id_;
        break;
      case "TacticType":
        image = _bt.TacticType.sprite;
        break;
      case "AmmoType":
        image = _bt.AmmoType.sprite;
        break;
      }
    }

    return image;
  }

  // ターゲッティングマークを表示する
  public static GameObject AddBuildingMark( GameObject _go, string _markName, Vector3 _pos, float _scale ) {
    // Adds a mark as a child of _go on the same layer. x and y come from _pos, but z is taken from
    // the prefab's local position, so the mark keeps the prefab's depth relative to its parent.
    GameObject prefab = WarcloudApp.BC.BuildingMarkPrefab;
    GameObject go = (GameObject)GameObject.Instantiate( prefab );
    go.layer = _go.layer;
    go.transform.parent = _go.transform;
    _pos.z = prefab.transform.localPosition.z;
    go.transform.localPosition = _pos;
    // Scale is uniform in x and y, and z stays 1.
    go.transform.localScale = new Vector3( _scale, _scale, 1f );

    tk2dSprite spr = go.GetComponent<tk2dSprite>();
    if ( spr != null ) {
      spr.spriteId = spr.GetSpriteIdByName( _markName );
    }
    return go;
  }

  public static bool GetUnitCanDeploy( JsonUnit _ju ) {

    // True only for inventory units that a random empty camp spot of their size can hold right
    // now. The position found is not used.
    if ( IsInventoryUnit( _ju ) ) {     // インベントリunit
      int size = GetUnitSize( _ju );
      Vector2 v;

      // ランダムの空きマス
      if ( WarcloudApp.BC.camp.GetRandomEmptyPos( size, out v ) ) {
        return true;//すぐ配置できれば
      }
    }
    return false;
  }
  
  public static void AddUnitToInventory( JsonUnit ju ) {
    // Only units the player already holds by this id are handled.
    Unit u = Mode.Player.Units.GetByID( ju.id );
    if ( u != null ) {
      // The notification is skipped outside the in-game phase and while the mystery_box dialog is
      // open. The network update below runs in either case.
      if ( WarcloudApp.Main.Script.phase == _Main.Phase.InGame && !ObjectTag.IsActive( ObjectType.Dialog, "mystery_box" ) ) {
        AddUnitToInventoryNotification( u.Type.jvalue_ );
      }
      Helper.Net.update_inventory_unit( ju, u );
    }
  }

  public static void AddUnitToInventoryNotification( JsonUnitType jut ) {
    string title = LangConf.GetText( "text_notification_inventory" );
    // The localized description is used as a format string, and its first placeholder receives the
    // unit type's name.
    string desc = string.Format( LangConf.GetText( "text_notification_inventory_unit_desc" ), jut.name );
    AddNotification( title, desc );
  }

  /// <summary>
  /// Needs both BC and camp, otherwise returns null. The object is named "type(id)" and registered
  /// with the tile panel, and it gets a culling component. The SmallUnitTK is then set up in order:
  /// info, animation, camp placement, tag, Init. When newlyPlace is true, the camera focuses on the
  /// unit and the place-complete popup is shown.
  /// </summary>
  public static GameObject CreateBasecampUnit( JsonUnit _ju, bool newlyPlace ) {
    if ( WarcloudApp.BC == null || WarcloudApp.BC.camp == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogWarning( "not in basecamp" );
      }
      return null;
    }
    GameObject go = (GameObject)GameObject.Instantiate( WarcloudApp.BC.UnitPrefab );
    string utype = _ju.unit_type;
    go.name = utype + "(" + _ju.id + ")";
    go.layer = LayerMask.NameToLayer( "object" );
    TilePanel panel = WarcloudApp.TilePanel.GetComponent<TilePanel>();
    panel.UpdateObject( go );
    go.AddComponent<TileObjectCulling>();

    int size = GetUnitSize( _ju );
    SmallUnitTK s = go.GetComponent<SmallUnitTK>();
    if ( s != null ) {
      s.SetUnitInfo( _ju, size );
      s.SetAnimation( utype );
      // The tile position is offset by unit size minus one (see GetUnitTilePos) and truncated to
      // int before it is added to the camp.
      Vector2 v = GetUnitTilePos( _ju );
      s.AddToCamp( (int)v.x, (int)v.y );
      ObjectTag.Tagging( go, ObjectType.Unit, TagName.UnitName( _ju.unit_type, _ju.id.ToString() ) );
      s.Init();
    }

    if ( newlyPlace ) {
      FocusBasecampObject( go );
      UnitControl uc = GetUnitControl( go );
      if ( uc != null ) {
        uc.PopupPlaceComplete();
      }
    }

    return go;
  }

  /// <summary>
  /// Every check must pass: the in-game phase, the basecamp, no loading scene, the basecamp loading
  /// panel either absent or hiding, and a top menu present.
  /// </summary>
  public static bool IsStayInBasecamp() {
    if ( WarcloudApp.Main.Script.phase != _Main.Phase.InGame ) {
      return false;
    }
    if ( !WarcloudApp.Main.Script.isBasecamp ) {
      return false;
    }
    if ( ObjectTag.IsActive( ObjectType.Environment, "loading_scene" ) ) {
      return false;
    }

    ObjectTag ot = ObjectTag.Find( ObjectType.Environment, "loading_basecamp" );
    if ( ot != null ) {
      fade_title_panel ftp = ot.gameObject.GetComponent<fade_title_panel>();
      // While the basecamp fade panel is still showing, the camp is treated as not yet entered.
      if ( ftp != null && !ftp.isHiding ) {
        return false;
      }
    }

    if ( Util.GetTopMenu() == null ) {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Adds four more conditions to IsStayInBasecamp: no loading screen, and no guide, unit_info or
  /// mission dialog open.
  /// </summary>
  public static bool IsEnableEventPopup() {
    if ( !IsStayInBasecamp() ) {
      return false;
    }
    if ( ObjectTag.IsActive( ObjectType.Environment, "loading" ) ) {
      return false;
    }

    if ( ObjectTag.IsActive( ObjectType.Dialog, "guide" ) ) {
      return false;
    }
    if ( ObjectTag.IsActive( ObjectType.Dialog, "unit_info" ) ) {
      return false;
    }
    if ( ObjectTag.IsActive( ObjectType.Dialog, "mission" ) ) {
      return false;
    }
    return true;
  }

  public static void CloseAllDialog() {
    // Sends the "CloseDialog" message through ObjectTag to objects tagged as dialogs.
    ObjectTag.SendMessage( ObjectType.Dialog, "CloseDialog" );
  }

  public static void PopupShopDialog() {
    PopupShopDialog( -1 );
  }

  /// <summary>
  /// A negative index, such as the -1 from the parameterless overload, leaves the static start
  /// fields as they were. An index of 0 or more sets the start index and marks it as given.
  /// Selection is cleared before the shop opens.
  /// </summary>
  public static void PopupShopDialog(int startCategoryIndex) {
    if (0 <= startCategoryIndex) {
      UI.BuildDialogHandlerBase.startCategoryIndex = startCategoryIndex;
      UI.BuildDialogHandlerBase.startCategoryGiven = true;
    }
    DeselectAll( WarcloudApp.Main.Script.gameObject );
    BuildingCommand.Popup_Shop();
  }

  public static GameObject PopupConstructDialog(string buildingCategory, int startCategoryIndex = 0) {
    // Unlike the shop, the start index is always set here, with 0 by default.
    UI.BuildDialogHandlerBase.startCategoryIndex = startCategoryIndex;
    UI.BuildDialogHandlerBase.startCategoryGiven = true;
    
    //Twinkle all the buildings of the given type so they will be easy to find in the dialog
    if (!string.IsNullOrEmpty(buildingCategory)) {

      // Mode.meta must be loaded whenever a category is given. A construct list item is marked to
      // twinkle for each building type in that category.
      foreach(JsonBuildingType jbt in Mode.meta.buildingTypes.Values) {
        if (jbt.category == buildingCategory) {
          TagUtil.PushTwinkle(ObjectType.ListItem, TagName.ListItemTypeName("construct", jbt.id));
        }
      }
    }
    
    _main_menu_btns_Anchor m = WarcloudApp.BC.UI.Menu.GetComponent<_main_menu_btns_Anchor>();
    // Returns whatever OpenConstructionDialog returns on the menu anchor.
    return m.OpenConstructionDialog();
  }

  // ====== Building Type ==========
  
  public static bool IsCampGround( JsonBuilding jb ) {
    // Substring match: any building_type containing "training-ground" counts. A null type gives
    // false.
    if ( jb.building_type != null && 0 <= jb.building_type.IndexOf( "training-ground" ) ) {
      return true;
    }
    return false;
  }

  public static bool IsCemetery(JsonBuilding jb) {
    // Substring match, like IsCampGround: any type containing "cemetery" counts.
    if (jb.building_type != null && 0 <= jb.building_type.IndexOf("cemetery")) {
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Only these three exact rail pieces are excluded from rotation.
  /// </summary>
  public static bool IsRailNotRotatable( JsonBuilding jb ) {
    if ( jb.building_type != null ) {
      if ( jb.building_type == "rail_corner_down" || jb.building_type == "rail_corner_up" || jb.building_type == "rail_cross" ) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Prefix "text-". A null type gives false.
  /// </summary>
  public static bool IsText( JsonBuilding jb ) {
    if ( jb.building_type != null && jb.building_type.StartsWith( "text-" ) ) {
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Prefix match on "land"; the helpers below use the same pattern with other prefixes or exact
  /// names.
  /// </summary>
  public static bool IsGround( JsonBuilding jb ) {
    if ( jb.building_type != null && jb.building_type.StartsWith( "land" ) ) {
      return true;
    }
    return false;
  }

  public static bool IsRoad( JsonBuilding jb ) {
    if ( jb.building_type != null && jb.building_type.StartsWith( "road" ) ) {
      return true;
    }
    return false;
  }

  public static bool IsBombFactory( JsonBuilding jb ) {
    if ( jb.building_type != null ) {
      // Exact match on the US and GER bomb factory types only.
      if ( jb.building_type == "us-bomb-factory" || jb.building_type == "ger-bomb-factory" ) {
        return true;
      }
    }
    return false;
  }

  public static bool IsSignalman( JsonBuilding jb ) {
    if ( jb.building_type != null ) {
      // Exact match on the US and GER signal soldier types only.
      if ( jb.building_type == "us-signal-soldier" || jb.building_type == "ger-signal-soldier" ) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// The JsonBuildingType overloads test id rather than building_type, and return false for a null
  /// type.
  /// </summary>
  public static bool IsGround(JsonBuildingType jbt) {
    if (jbt != null && jbt.id.StartsWith("land")) {
      return true;
    }
    return false;
  }
  
  public static bool IsTile(JsonBuildingType jbt) {
    if (jbt != null && jbt.id.StartsWith("tile")) {
      return true;
    }
    return false;
  }
  
  public static bool IsRoad(JsonBuildingType jbt) {
    if (jbt != null && jbt.id.StartsWith("road")) {
      return true;
    }
    return false;
  }

  // ====== Building用 Logic ======
  // ★とりあえず大きさは正方形として計算する
  public static Vector2 GetBuildingBaseTilePos( Building _building ) {
    // Adds size minus one to both coordinates. JSON (3,5) with size 2 gives (4,6), and size 1
    // returns the position unchanged.
    int size = (int)_building.Type.size_.x;

    int maxX = _building.jvalue_.x + ( size - 1 );
    int maxY = _building.jvalue_.y + ( size - 1 );

    return new Vector2( maxX, maxY );
  }

  public static JsonRewardType GetBuildingReward( JsonBuildingType _jbt, int buildingLevel ) {
    // Sums the four max fields of the rewards for levels 1 through buildingLevel, stopping at the
    // number of reward entries. A level of 0 or below counts as 1. Example: level 3 with two
    // entries sums levels 1 and 2. Empty rewards return null.
    if( buildingLevel <= 0 ) buildingLevel = 1;
    JsonRewardType r = null;
    for (int level = 1; level <= buildingLevel && level - 1 < _jbt.rewards.Length; ++level) {
      JsonRewardType r2 = _jbt.get_reward( level );
      if ( r == null ) {
        r = new JsonRewardType();
      }
      r.energy_max += r2.energy_max;
      r.supply_max += r2.supply_max;
      r.fuel_max += r2.fuel_max;
      r.leadership_max += r2.leadership_max;
    }
    return r;
  }

  // 拠点で選択可能か
  public static bool IsEnableSelect( Building _building ) {
    // A decoration whose base tile lies outside the opened map cannot be selected.
    Vector2 v = GetBuildingBaseTilePos( _building );
    if ( !IsOpenMapPos( (int)v.x, (int)v.y ) && _building.Type.category_ == "decoration" ) {
      return false;
    }

    // バックグラウンドで再度建設された建物
    if ( IsCampGround( _building.jvalue_ ) && _building.jvalue_.construct_remain_time == null ) {
      // 建物が解体中で、
      // バックグラウンドで作成されている演習場だったら選択不可
      int size = (int)_building.Type.size_.x;
      // A training ground with no construct_remain_time is unselectable when its footprint in the
      // camp grid is not empty. The cemetery check below does the same against the cemetery grid,
      // with subtractEdge false in both.
      Vector2 builidngBasePos = Util.GetBuildingBaseTilePos( _building );
      const bool subtractEdge = false;
      if ( !WarcloudApp.BC.camp.isEmpty( (int)builidngBasePos.x, (int)builidngBasePos.y, size, subtractEdge ) ) {
        return false;
      }
    }

    if ( IsCemetery( _building.jvalue_ ) && _building.jvalue_.construct_remain_time == null ) {
      int size = (int)_building.Type.size_.x;
      Vector2 builidngBasePos = Util.GetBuildingBaseTilePos( _building );
      const bool subtractEdge = false;
      if ( !WarcloudApp.BC.cemetery.isEmpty( (int)builidngBasePos.x, (int)builidngBasePos.y, size, subtractEdge ) ) {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// The map editor allows every building to move. Otherwise land, oil and obstacle cannot move. A
  /// refinery of level 1 or more can move only when enable_move_refinery is on.
  /// </summary>
  public static bool IsEnableMove( Building _building ) {
    if ( DebugConfig.isMapEditor ) {
      // マップエディターではどのビルでも移動可能
      return true;
    }

    if ( IsGround( _building.jvalue_ ) ) {
      return false;
    }

    string category = _building.Type.category_;
    if ( category == "oil" || category == "obstacle" ) {
      return false;
    }

    // 外部非公開の場合は移動不能
    if ( !ContentsConfig.enable_move_refinery && category == "refinery" && _building.jvalue_.level >= 1 ) {
      return false;
    }

    return true;
  }

  /// <summary>
  /// PvP objects are types whose id ends in "flag", or the exact id "tomb".
  /// </summary>
  public static bool IsPVPObject( Building _building ) {
    string id_ = _building.Type.id_;
    if ( id_.EndsWith( "flag" ) || id_ == "tomb" ) {
      return true;
    }
    return false;
  }

  public static bool IsPopupOperationMap() {
    return ObjectTag.IsActive( ObjectType.Dialog, "operation" );
  }

  public static bool IsEnableSell( Building _building ) {
    // Each category listed here is never sellable. The checks after the switch apply only to other
    // categories.
    switch ( _building.Type.category_ ) {
    case "headquarter":
      return false;
    case "refinery":
      return false;
    case "oil": // 石油施設（自然）
      return false;
    case "landmark":
      return false;
    case "aidehouse":
      return false;
    case "ladder":      // 飛行機の掩蔽壕
      return false;
    case "corps":       // 軍団司令部
      return false;
    case "bomb":        // 焼夷弾
      return false;
    case "bomb-factory":      // 焼夷弾工場
      return false;
    case "factory":     // 工場
      return false;
    case "hospital":    // 病院
      return false;
    case "repair":      // 整備工場
      return false;
    case "supply":      // 軍議会堂
      return false;
    case "fuel":        // 精製工場
      return false;
    case "barrack":     // 兵営
      return false;
    case "research":    // 研究所
      return false;
    case "house":       // 居住区
      return false;
    case "tower":       // 物見櫓
      return false;
    case "defense":     // 防衛用建物
      return false;
    case "goldmine":    // 金鉱
      return false;
    case "training":    // 演習場
      return false;
    case "cemetery":    // 墓地
      return false;
    case "victory":     // 勝利記念碑
      return false;
    case "generator":   // 発電所
      return false;

    }
    if ( IsPVPObject( _building ) ) {
      return false;
    }

    JsonBuilding jb = _building.jvalue_;

    // 拡張されていない場所は売却不能
    if ( !IsOpenMapPos( jb.x, jb.y ) ) {
      return false;
    }

    // 状態を押している系
    if ( jb.building_type.EndsWith( "-up" ) ) {
      return false;
    }

    return true;
  }

  public static bool IsEnableRotation( Building _building ) {
    // Oil, obstacles, land, roads, training grounds, cemeteries, text and the three fixed rail
    // pieces cannot rotate. Everything else can.
    string category = _building.Type.category_;
    if ( category == "oil" || category == "obstacle" ) {
      return false;
    }
    if ( IsGround( _building.jvalue_ )
      || IsRoad( _building.jvalue_ )
      || IsCampGround( _building.jvalue_ )
      || IsCemetery( _building.jvalue_ )
      || IsText( _building.jvalue_ )
      || IsRailNotRotatable( _building.jvalue_ ) ) {
      return false;
    }
    return true;
  }

  // ジオメトリ用のヘルパー
  public static MapHelper GetMapHelper( JsonBuilding _jb ) {
    // Land uses the ground helper and all other types use the building helper. The two overloads
    // keep JsonBuilding and JsonBuildingType consistent.
    return IsGround( _jb ) ? WarcloudApp.mapGroundHelper : WarcloudApp.mapBuildingHelper;
  }

  public static MapHelper GetMapHelper( JsonBuildingType _jbt ) {
    return IsGround( _jbt ) ? WarcloudApp.mapGroundHelper : WarcloudApp.mapBuildingHelper;
  }

  // Building座標->タイル座標への変換
  // 入力：見た目の建物のbottom座標
  public static void UpdateBuildingPosStatus( Building _building, Vector3 _buildingTilePos, int id ) {
    UpdateBuildingPosStatus( _building, _buildingTilePos, id, true );
  }

  public static void UpdateBuildingPosStatus( Building _building, Vector3 _buildingTilePos, int id, bool update_status ) {
    // Writes id over the building's square footprint in the chosen helper and, when update_status
    // is true, opens or closes the camp or cemetery ground for training grounds and cemeteries.
    MapHelper h = GetMapHelper( _building.jvalue_ );

    bool isPvP = IsPVPObject( _building );
    if ( isPvP ) {
      Vector3 v = h.GetTilePos( _buildingTilePos );
      int status = h.GetMapStatus( (int)v.x, (int)v.y );
      // For PvP objects only the tile under the position is checked. Clearing (id 0) goes ahead
      // only when that tile holds this building's id, and setting goes ahead only when it holds 0.
      // Example: id 7 over status 3 returns with nothing changed.
      if ( !( id == 0 && status == _building.jvalue_.id || id != 0 && status == 0 ) ) {
        return;
      }
      // 続けてSetPosStatusを実行すると
      // ダラダラと指定した座標にフラグが立つが、
      // PvPフラグはPvP相手のフラグで、
      // そういう風にダラダラ伸びるのはおかしいので、
      // ここでリターンさせる
    }

    h.SetPosStatus( _buildingTilePos, (int)_building.Type.size_.x, id );

    if ( update_status ) {
      // 演習場の場合はCamp拡張を更新する
      if ( IsCampGround( _building.jvalue_ ) ) {
        int size = (int)_building.Type.size_.x;
        Vector2 builidngBasePos = Util.GetBuildingBaseTilePos( _building );
        // id != 0 passes true when the building is placed and false when it is cleared. The
        // cemetery branch follows the same rule.
        WarcloudApp.BC.camp.OpenGround( (int)builidngBasePos.x, (int)builidngBasePos.y, size, id != 0 );
      } else if ( IsCemetery( _building.jvalue_ ) ) {
        int size = (int)_building.Type.size_.x;
        Vector2 builidngBasePos = Util.GetBuildingBaseTilePos( _building );
        WarcloudApp.BC.cemetery.OpenGround( (int)builidngBasePos.x, (int)builidngBasePos.y, size, id != 0 );
      }
    }
  }
  // ==============================

  // それを画像はBuildingの見た目の座標とそのタイル座標の関係を
  public static Vector3 GetBuildingTilePos( Vector3 _buildingBottomPos ) {
    // Returns its input unchanged, so bottom and tile positions are the same value. The two
    // functions only show which space a value belongs to.
    return _buildingBottomPos;
  }

  public static Vector3 GetBuildingBottomPos( Vector3 _buildingTilePos ) {
    return _buildingTilePos;
  }

  public static Vector2 GetBuildingPos( JsonBuilding _jb ) {
    // Converts the JSON tile to pixels, then lowers y by tileHeight times (size minus one),
    // truncated to int. With tileHeight 16 and size 3, y drops by 32. An unknown type returns
    // Vector2.zero.
    MapHelper h = GetMapHelper( _jb );

    // とりあえず同じにする
    Vector3 v = h.GetPixelPos( new Vector3( _jb.x, _jb.y, 0 ) );
    BuildingType bt = BuildingTypes.Instance.LDict.Get( _jb.building_type );
    if ( bt == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "missing building type: " + _jb.building_type + ", id=" + _jb.id );
      }
      return Vector2.zero;
    }
    v.y -= (int)( h.tileHeight * ( bt.size_.x - 1 ) );

    return new Vector2( v.x, v.y );
  }

  public static Vector2 GetUnitTilePos( JsonUnit _ju ) {
    // basecamp用の座標にして返す
    Vector2 tilePos = new Vector2( (float)_ju.x, (float)_ju.y );

    // ユニットのサイズを考慮した座標位置を取得
    UnitType ut = UnitTypes.Instance.LDict.Get( _ju.unit_type );
    if ( ut == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "missing unit type: " + _ju.unit_type );
      }
      return Vector2.zero;
    }
    // Adds unit size minus one to both axes, so a size-2 unit at (4,4) gives (5,5). An unknown
    // unit type returns Vector2.zero.
    int dsize = (int)( ut.size_.x - 1 );

    tilePos.x += dsize;
    tilePos.y += dsize;

    return tilePos;
  }

  // 建物インスタンスのbuildingSizeとIDから建物インスタンスの左下のタイル座標を逆算して返す
  // 入力：見た目の建物のbottom座標
  public static Vector2 GetJsonBuildingPos( BuildingControl _bc, string buildingInstanceName ) {
    // Undoes GetBuildingPos: y is raised by tileHeight times (size minus one), truncated to int,
    // and the pixel position is then converted to a tile with the helper chosen from the type
    // found under buildingInstanceName.
    GameObject _go = _bc.gameObject;
    Vector3 tilePos = GetBuildingTilePos( _go.transform.position );

    BuildingType bt = BuildingTypes.Instance.LDict.Get( buildingInstanceName );
    if ( bt == null ) {
      if ( DebugHelper.enableLog ) {
        Debug.LogError( "missing building type: " + buildingInstanceName );
      }
      return Vector2.zero;
    }

    MapHelper h = GetMapHelper( bt.jvalue_ );
    tilePos.y += ( int )( h.tileHeight * ( bt.size_.x - 1 ) );

    Vector3 v = h.GetTilePos( tilePos );

    return (Vector2)v;
  }

  // 入力：見た目の建物のbottom座標
  public static Vector2 GetJsonBuildingPos( BuildingControl _bc, int buildingSize ) {
    GameObject _go = _bc.gameObject;
    // Same conversion with the size given directly and the helper taken from the building's own
    // JSON. The y offset is not truncated here.
    MapHelper h = GetMapHelper( _bc.building_.jvalue_ );
    Vector3 tilePos = GetBuildingTilePos( _go.transform.position );
    tilePos.y += h.tileHeight * ( buildingSize - 1 );
    Vector3 v = h.GetTilePos( tilePos );

    return (Vector2)v;
  }
  
  // 座標系は左下が(0,0)
  public static Vector2 GetJsonBuildingPos( Vector2 tilePos, int buildingSize ) {
    // Pure tile arithmetic that undoes GetBuildingBaseTilePos: (5,7) with size 3 gives (3,5).
    int jsonOffsetFromTilePosition = buildingSize - 1;
    tilePos.x -= jsonOffsetFromTilePosition;
    tilePos.y -= jsonOffsetFromTilePosition;
    
    return tilePos;
  }

  // Buildingの移動
  public static void MoveBuilding( JsonBuilding _jb, GameObject _go ) {
    // ピクセル位置から取得
    Vector2 v = Util.GetBuildingPos( _jb );
    // 描写タイル座標は左下なので変換:GetBuildingBottomPos(
    _go.transform.position = Util.GetBuildingBottomPos( v );

    // 深度情報の更新
    tk2dSprite spr = _go.GetComponent<tk2dSprite>();
    // After the object moves to the pixel position from GetBuildingPos, depth is recomputed, but
    // only when the object has a tk2dSprite.
    if ( spr != null ) {
      // タイル座標を使用
      float baseDepth = GetBuildingDepth( _go );
      Util.ApplyBuildingDepth( _go, baseDepth );
    }
  }

  public static void ShowBasecampStyle() {
    // Always applies the stored tile. The wall style is applied only when the fence differs from
    // the default, so the default fence never adds a FenceDecorator.
    string tile = Mode.basecamp_tile;
    string fence = Mode.basecamp_fence;
    Util.SetBasecampTile( tile );
    if ( fence != Mode.DefaultBasecampFence ) {
      Util.ShowBasecampWallStyle( fence );
    }
  }

  public static void ShowBasecampWallStyle(string decoID){
    // The FenceDecorator is added to the tile panel on first use and reused afterwards. Nothing
    // happens when TilePanel is null.
    if ( WarcloudApp.TilePanel != null ) {
        FenceDecorator fd = WarcloudApp.TilePanel.GetComponent<FenceDecorator>();
        if ( fd == null)
            fd = WarcloudApp.TilePanel.AddComponent<FenceDecorator>();

       fd.ShowStyle( decoID );
    }
  }

  public static void SetBasecampTile( string type ) {
    // 背景変更
    ObjectTag bg = ObjectTag.Find( ObjectType.Environment, "background" );
    // Without a background object, or when no texture is found, the background material keeps its
    // current texture.
    if ( bg != null ) {
      Material m = bg.gameObject.renderer.material;
      Texture t = GetBasecampTileTexture( type );
      if ( t != null ) {
        m.mainTexture = t;
      }
    }
  }

  public static Texture GetBasecampTileTexture( string type ) {
    Texture texture = null;
    JsonDecorationType jdt;
    // The type must be a key of decorationTypes. "default" loads the "basecamp" texture, and any
    // other type loads the name in its first option. The result is null when the type is unknown
    // or the loaded asset is not a Texture.
    if ( Mode.meta.decorationTypes.TryGetValue( type, out jdt ) ) {
      AssetBundle ab = _Main.GetAsset( "battlefield" );
      if ( type == "default" ) {
        texture = ab.Load( "basecamp" ) as Texture;
      } else {
        texture = ab.Load( jdt.options[0] ) as Texture;
      }
    }
    return texture;
  }

}
