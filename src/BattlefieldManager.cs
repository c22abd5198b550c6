/*
 * Tracks a 10 by 5 battle grid split into two 5-column halves, with a left area (tile columns 0 to
 * 4) and a right area (columns 5 to 9). For each tile it records the occupying GameObject and any
 * ground effects. It converts between tile coordinates, per-area coordinates and local pixel
 * positions, and spawns obstacle, bunker-back, battle-object and ground-effect objects under the
 * battlefield's Obstacles parent. Coloured marker tiles are taken from a pool by CreateTile and
 * listed per TileType; the Hide methods deactivate them, return them to the pool and clear the
 * list. Most Show methods first hide the category they are about to redraw, so repeated calls
 * replace markers rather than stacking them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattlefieldManager {
    /// <summary>
    /// Marker categories, each value indexing one list in mTiles. Max counts the categories and
    /// must stay last, because the constructor and HideAllTileMark loop up to it.
    /// </summary>
    public enum TileType {
        AttackRange,
        Owner,
        NPC,
        Hit,
        HitTarget,
        UnitMove,
        TargetingAttackArea,
        Max
    }

    /// <summary>
    /// Pairs a spawned effect object with the string key that identifies its kind on a tile.
    /// </summary>
    public class EffectInfo {
        public GameObject effectObject;
        public string effectType;

        public EffectInfo() {
        }

        public void Reset() {
            effectObject = null;
            effectType = string.Empty;
        }
    }

    /// <summary>
    /// Per-tile state: at most one occupant, plus effects keyed by type string, with no more than
    /// one per type because AddEffect skips duplicates.
    /// </summary>
    public class TileInfo {
        public GameObject gameObject;
        List<EffectInfo> effects = new List<EffectInfo>();

        public TileInfo() {
        }

        public void Reset() {
            gameObject = null;
            effects.Clear();
        }

        /// <summary>
        /// A duplicate type returns early, so the passed object is not recorded in the list.
        /// </summary>
        public void AddEffect(string _effectType, GameObject _effectObject) {
            if(this.IsExistEffect(_effectType)) return;

            var info = new EffectInfo();

            info.effectType = _effectType;
            info.effectObject = _effectObject;
            effects.Add(info);
        }

        /// <summary>
        /// The break right after Remove matters: changing the list and then continuing the foreach
        /// would throw on the next iteration. An unknown type does nothing.
        /// </summary>
        public void RemoveEffect(string _effectType) {
            foreach(var info in effects) {
                if(info.effectType == _effectType) {
                    GameObject.Destroy(info.effectObject);
                    effects.Remove(info);
                    break;
                }
            }
        }

        public bool IsExistEffect(string _effectType) {
            foreach(var info in effects) {
                if(info.effectType == _effectType) {
                    return true;
                }
            }

            return false;
        }
    }

    GameObject BattleTilePrefab = null;
    GameObject Prefab_BattleObstacle = null;
    GameObject Prefab_BattleObject = null;
    GameObject Prefab_BattleGroundEffect = null;
    GameObject Prefab_BattleObstacleBunkerBack = null;

    // map size of area
    public int tileWidth = 216;
    /// <summary>
    /// Tile size in local pixel units, used by both GetTilePos and GetPixelPos. areaWidth is the
    /// column count of each half.
    /// </summary>
    public int tileHeight = 216;
    public int mapWidth = 10;
    public int mapHeight = 5;
    public int areaWidth = 5;

    /// <summary>
    /// Local-space origin of the bottom-left corner of tile column 0 on the lowest drawn row.
    /// </summary>
    float xbase = -1150;
    float ybase = -90;

    /// <summary>
    /// Indexed [x, y] in tile coordinates, with tile row 0 drawn highest.
    /// </summary>
    public TileInfo[,] tileInfos;
    /// <summary>
    /// One list per TileType holding the marker tiles currently shown, so that HideTiles can free
    /// exactly that category.
    /// </summary>
    List<GameObject>[] mTiles;
    /// <summary>
    /// Every occupant added through AddObject. A multi-tile obstacle appears once per tile it
    /// covers, because LoadObstacle calls AddObject for each tile.
    /// </summary>
    public List<GameObject> objects = new List<GameObject>();

    /// <summary>
    /// Reuses marker tiles between redraws. AllocTile takes from it and FreeTile gives back.
    /// </summary>
    ObjectPool mTilePool = new ObjectPool();

    /// <summary>
    /// Every grid cell starts with an empty TileInfo. The tile prefab is loaded here because
    /// CreateTile instantiates it without checking for null.
    /// </summary>
    public BattlefieldManager() {
        tileInfos = new TileInfo[mapWidth, mapHeight];
        for(int y = 0; y < mapHeight; y++) {
            for(int x = 0; x < mapWidth; x++) {
                var info = new TileInfo();
                info.Reset();
                tileInfos[x, y] = info;
            }
        }

        mTiles = new List<GameObject>[(int)TileType.Max];
        for(int i = 0; i < (int)TileType.Max; i++) {
            mTiles[i] = new List<GameObject>();
        }

        BattleTilePrefab = _Main.GetAsset("anim").Load("BattleTile") as GameObject;
    }

    /// <summary>
    /// When the pool yields nothing, a fresh tile is built, parented under BattleTiles and passed
    /// to mTilePool.Add. Either way the tile is activated before it is returned.
    /// </summary>
    private GameObject AllocTile() {
        var tile = (GameObject)mTilePool.Alloc();

        if(tile == null) {
            tile = CreateTile();
            mTilePool.Add(tile);
        }

        NGUITools.SetActive(tile, true);

        return tile;
    }

    private void FreeTile(GameObject tile) {
        NGUITools.SetActive(tile, false);
        mTilePool.Free(tile);
    }

    /// <summary>
    /// Inverse of GetPixelPos, which leaves a one-tile gap between the halves. Raw column 5 is that
    /// gap and becomes -1, which isValid rejects; raw columns above 5 shift down by one. Example:
    /// pixel x 254 gives (254 + 1150) / 216 = 6.5, truncated to 6, then 5.
    /// </summary>
    public Vector3 GetTilePos(Vector3 pixelPos) {
        int tilePosX = (int)((pixelPos.x - xbase)  / tileWidth);
        int tilePosY = (int)((pixelPos.y - ybase) / tileHeight);

        if(tilePosX == 5) {
            tilePosX = -1;
        }
        else if(tilePosX > 5) {
            tilePosX--;
        }

        // Flips rows so that the lowest pixel row becomes tile row 4. Example: pixel y 18 gives
        // raw row 0, which becomes tile y 4.
        return new Vector3(tilePosX, mapHeight - 1 - tilePosY, 0);
    }

    /// <summary>
    /// Returns the centre of a tile. Columns 5 and up skip one extra tile width to form the gap
    /// between halves. Example: tile (5, 0) gives x = -1150 + 6 * 216 + 108 = 254 and y = -90 + 4 *
    /// 216 + 108 = 882.
    /// </summary>
    public Vector3 GetPixelPos(Vector3 tilePos) {
        int pixelPosX = (int)(xbase + (((tilePos.x >= 5) ? 1 : 0) + tilePos.x) * tileWidth);
        int pixelPosY = (int)(ybase + (mapHeight - 1 - tilePos.y) * tileHeight);

        pixelPosY = pixelPosY + (tileHeight / 2);
        pixelPosX = pixelPosX + (tileWidth / 2);

        return new Vector3(pixelPosX, pixelPosY, 0);
    }

    /// <summary>
    /// Bounds check in tile coordinates. GetTileInfo and all marker placement rely on it to reject
    /// off-map cells, including the -1 returned for the gap column.
    /// </summary>
    public bool isValid(int _x, int _y) {
        return (_x >= 0 && _x < mapWidth && _y >= 0 && _y < mapHeight);
    }

    public TileInfo GetTileInfo(int _x, int _y) {
        if(isValid(_x, _y)) {
            return tileInfos[_x, _y];
        }

        return null;
    }

    /// <summary>
    /// The existence check runs before anything is spawned, so an already-present type creates no
    /// stray object. Whatever effectType is passed, the visual is always the flame_loop clip at
    /// scale 1. Returns false when the tile is off the map or already has that type.
    /// </summary>
    public bool AddGroundEffect(int tileX, int tileY, string effectType) {
        if(isValid(tileX, tileY)) {
            TileInfo info = GetTileInfo(tileX, tileY);

            if(info != null) {
                if(info.IsExistEffect(effectType) == false) {
                    string brushAni = "flame_loop";
                    float scale = 1;

                    GameObject effectObject = CreateBattleGroundEffect(tileX, tileY, brushAni, scale);

                    info.AddEffect(effectType, effectObject);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true for any on-map tile, even when no effect of that type existed.
    /// </summary>
    public bool RemoveGroundEffect(int tileX, int tileY, string effectType) {
        TileInfo info = GetTileInfo(tileX, tileY);

        if(info != null) {
            info.RemoveEffect(effectType);
            return true;
        }

        return false;
    }

    /// <summary>
    /// One occupant per tile. A null object, an off-map tile or an occupied tile returns false and
    /// leaves objects unchanged.
    /// </summary>
    public bool AddObject(int tileX, int tileY, GameObject _go) {
        if(_go != null) {
            if(isValid(tileX, tileY)) {
                TileInfo info = GetTileInfo(tileX, tileY);

                if(info != null) {
                    if(info.gameObject == null) {
                        info.gameObject = _go;

                        objects.Add(_go);

                        return true;
                    }
                }
            }
        }

        return false;
    }

    public GameObject GetObject(int tileX, int tileY) {
        TileInfo info = GetTileInfo(tileX, tileY);

        if(info != null) {
            return info.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Clears the occupant but does not destroy it. Returns true for any on-map tile, occupied or
    /// not. On an empty tile, Remove(null) finds nothing, because AddObject never stores null.
    /// </summary>
    public bool RemoveObject(int tileX, int tileY) {
        TileInfo info = GetTileInfo(tileX, tileY);

        if(info != null) {
            objects.Remove(info.gameObject);

            info.gameObject = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears a size.x by size.y block that grows toward higher x and y from the given tile.
    /// Off-map cells are skipped inside the single-tile overload. Returns false regardless of what
    /// was cleared.
    /// </summary>
    public bool RemoveObject(int tileX, int tileY, Vector2 size) {
        for(int y = 0; y < size.y; ++y) {
            for(int x = 0; x < size.x; ++x) {
                RemoveObject(tileX + x, tileY + y);
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the live list, so callers that modify it change the manager's own record.
    /// </summary>
    public List<GameObject> GetObjects() {
        return objects;
    }

    /// <summary>
    /// Walks the saved obstacle instances and spawns those still present. When curObstacles is
    /// given, a matching current obstacle (same x, y and type) that is not deployable skips the
    /// instance; with no match, plain obstacles, mines and bunkers are skipped. The id counter
    /// advances for skipped instances too, so ids stay equal to array positions. Example: with
    /// instances A, B and C where B is skipped, A loads as 0 and C as 2.
    /// </summary>
    public void LoadObstacles(JsonCombatObstacleInstance[] obstacles, JsonCombatObstacle[] curObstacles, JsonCombatObstacle[] curGroundObstacles, bool isCorpsCombat) {
        if(obstacles != null) {
            int id = 0;
            foreach(JsonCombatObstacleInstance obs in obstacles) {
                if(curObstacles != null) {
                    JsonCombatObstacle targetObstacle = Array.Find<JsonCombatObstacle>(curObstacles, o => o.x == obs.x && o.y == obs.y && o.obstacle_type == obs.obstacle_type);
                    if(targetObstacle != null) {
                        if(targetObstacle.isDeployable == false) {
                            ++id;
                            continue;
                        }
                    }
                    else {
                        if(obs.isObstacle || obs.isMine || obs.isBunker) {
                            ++id;
                            continue;
                        }
                    }
                }

                if(obs.isBlock) { // battleend.json에서 쓰이기 때문에 아래 조건보다 위에서 먼저 처리
                    // When curGroundObstacles is null, blocks are not filtered here and continue
                    // to the later checks.
                    if(curGroundObstacles != null) {
                        JsonCombatObstacle targetObstacle = Array.Find<JsonCombatObstacle>(curGroundObstacles, o => o.x == obs.x && o.y == obs.y && o.obstacle_type == obs.obstacle_type);
                        if(targetObstacle == null) {
                            ++id;
                            continue;
                        }
                    }
                }

                // Without current-state data, mines appear only in the battle editor or the PvP
                // map editor.
                if(curObstacles == null) {
                    if(obs.isMine && !DebugConfig.isBattleEditor && !ContentsConfig.pvpMapEditor) {
                        ++id;
                        continue;
                    }
                }

                // id has already been advanced, so the corps-combat skip of destroyed obstacles
                // below still keeps later positions aligned. In corps combat the instance's own id
                // replaces the position index.
                int oid = id++;
                if(isCorpsCombat) {
                    oid = obs.id;
                    if(obs.hp <= 0)
                        continue;
                }

                LoadObstacle(oid, obs, isCorpsCombat);
            }
        }
    }

    /// <summary>
    /// Builds one sprite object for a possibly multi-tile obstacle and attaches it to every covered
    /// tile and FieldUnit. The sprite is anchored at row y + size.y - 1, the bottom row of the
    /// footprint, since tile rows grow downward on screen. Only the first FieldUnit found gets the
    /// BattleObstacleControl. That FieldUnit is returned, or null if no covered cell had one.
    /// </summary>
    public FieldUnit LoadObstacle(int id, JsonCombatObstacleInstance obs, bool isCorpsCombat) {
        WarcloudBattlefield CoreScript = WarcloudApp.BF.CoreScript;

        JsonCombatObstacleType type = Mode.meta.combatObstacleTypes[obs.obstacle_type];
        Vector3 size = (Vector3)type.GetSize();

        int tileX = obs.x;
        int tileY = obs.y;

        GameObject obstacle = CreateObstacle(tileX, tileY + (int)size.y - 1);

        tk2dSprite sprite = obstacle.GetComponent<tk2dSprite>();
        // The base sprite scale is 320 per unit of type.scale.
        float scale = type.scale * 320;
        float scaleX = 1.0f;
        // Zigzag flips alternate cells by parity. Example: (3, 1) sums to 4, which is even, so it
        // faces normally, while (3, 2) is mirrored.
        if(type.option.IndexOf("zigzag") >= 0) { // 지그재그
            int mod = (tileX + tileY) % 2;
            scaleX = (mod == 0) ? (1.0f) : (-1.0f);
        }
        // Checked after zigzag, so mirror wins when both options are set. Right-half obstacles
        // face the other way.
        if(type.option.IndexOf("mirror") >= 0) { // 상대방 거울
            scaleX = (tileX >= areaWidth) ? (-1.0f) : (1.0f);
        }
        sprite.scale = new Vector3(scaleX * scale, scale, 1);
        // Enlarged sprites are raised 32 units per unit of extra scale. Example: scale 1.5 lifts
        // the sprite by 16.
        if(type.scale > 1.0f) {
            Vector3 target_pos = obstacle.transform.localPosition;
            target_pos.y = target_pos.y + (type.scale - 1.0f) * 32.0f;
            obstacle.transform.localPosition = target_pos;
        }

        JsonCombatObstacle jco = UT.CombatObjectHelper.CreateCombatObstacle(id, obs, isCorpsCombat);

        // 모든 ft에 동일한 obstacleObject 정보를 넣어준다
        FieldUnit leftTopFieldUnit = null;
        for(int y = 0; y < size.y; ++y) {
            for(int x = 0; x < size.x; ++x) {
                int tx = tileX + x;
                int ty = tileY + y;

                AddObject(tx, ty, obstacle);

                // The area is chosen by tile column, then the tile is converted into that area's
                // coordinates using its direction.
                BattleFieldArea bfa = (tx >= areaWidth) ? CoreScript.BFArea2_ : CoreScript.BFArea1_;
                int ax = ToAreaX(tx, bfa.direction);
                int ay = ToAreaY(ty);

                FieldUnit ft = bfa.At(ax, ay);
                if(ft != null) {
                    ft.obstacleObject = obstacle;
                    ft.obstacle_ = jco;

                    if(leftTopFieldUnit == null) {
                        leftTopFieldUnit = ft;

                        BattleObstacleControl comp = obstacle.AddComponent<BattleObstacleControl>();
                        comp.jv_ = ft.obstacle_;
                    }

                    CoreScript.AddObstacleUnit(id, ft);
                }
            }
        }

        if(type.category == "bunker") {
            CreateObstacleBunkerBack(obstacle, sprite, type);
        }

        return leftTopFieldUnit;
    }

    public GameObject CreateObstacle(int tileX, int tileY) {
        if(Prefab_BattleObstacle == null) {
            Prefab_BattleObstacle = _Main.GetAsset("anim").Load("BattleObstacle") as GameObject;
        }

        Vector3 tilePos = new Vector3(tileX, tileY, 0);
        Vector3 pixelPos = GetPixelPos(tilePos);

        var obstacle = (GameObject)UnityEngine.Object.Instantiate(Prefab_BattleObstacle);
        obstacle.transform.parent = WarcloudApp.BF.CoreScript.Obstacles.transform;
        obstacle.transform.localPosition = pixelPos;

        GameObject.Destroy(obstacle.GetComponent<MeshCollider>());

        return obstacle;
    }

    /// <summary>
    /// Re-applies the prefab's local position and rotation after parenting, because assigning
    /// transform.parent keeps the world position. It copies the front sprite's scale so the mirror
    /// or zigzag flip carries over to the back piece.
    /// </summary>
    public GameObject CreateObstacleBunkerBack(GameObject parent, tk2dSprite parentSpr, JsonCombatObstacleType obsType) {
        if(Prefab_BattleObstacleBunkerBack == null) {
            Prefab_BattleObstacleBunkerBack = _Main.GetAsset("anim").Load("bunker_back") as GameObject;
        }

        var Prefab_Back = (GameObject)UnityEngine.Object.Instantiate(Prefab_BattleObstacleBunkerBack);
        Prefab_Back.transform.parent = parent.transform;
        Prefab_Back.transform.localPosition = Prefab_BattleObstacleBunkerBack.transform.localPosition;
        Prefab_Back.transform.localRotation = Prefab_BattleObstacleBunkerBack.transform.localRotation;

        tk2dSprite sprite = Prefab_Back.GetComponent<tk2dSprite>();
        if(sprite != null) {
            sprite.spriteId = sprite.GetSpriteIdByName(obsType.sprite + "_back");
            sprite.scale = parentSpr.scale;
        }

        GameObject.Destroy(Prefab_Back.GetComponent<MeshCollider>());

        return Prefab_Back;
    }

    /// <summary>
    /// The sprite id is written on the loaded prefab before Instantiate, so the clone inherits it
    /// and the prefab keeps the last name used.
    /// </summary>
    public GameObject CreateBattleObject(int tileX, int tileY, string spriteName) {
        if(Prefab_BattleObject == null) {
            Prefab_BattleObject = _Main.GetAsset("anim").Load("BattleObject") as GameObject;
        }

        BattleObjectControl control = Prefab_BattleObject.GetComponent<BattleObjectControl>();

        control.body.spriteId = control.body.GetSpriteIdByName(spriteName);

        Vector3 tilePos = new Vector3(tileX, tileY, 0);
        Vector3 pixelPos = GetPixelPos(tilePos);

        var obstacle = (GameObject)UnityEngine.Object.Instantiate(Prefab_BattleObject);
        obstacle.name = Prefab_BattleObject.name + " (" + spriteName + ")";
        obstacle.transform.parent = WarcloudApp.BF.CoreScript.Obstacles.transform;
        obstacle.transform.localPosition = pixelPos;

        return obstacle;
    }

    /// <summary>
    /// Places an animated effect at the tile centre with a uniform scale of 320 * scale and selects
    /// the clip named aniName.
    /// </summary>
    public GameObject CreateBattleGroundEffect(int tileX, int tileY, string aniName, float scale) {
        if(Prefab_BattleGroundEffect == null) {
            Prefab_BattleGroundEffect = _Main.GetAsset("anim").Load("BattleGroundEffect") as GameObject;
        }

        Vector3 tilePos = new Vector3(tileX, tileY, 0);
        Vector3 pixelPos = GetPixelPos(tilePos);

        var obstacle = (GameObject)UnityEngine.Object.Instantiate(Prefab_BattleGroundEffect);
        obstacle.transform.parent = WarcloudApp.BF.CoreScript.Obstacles.transform;
        obstacle.transform.localPosition = pixelPos;

        GameObject.Destroy(obstacle.GetComponent<MeshCollider>());

        tk2dAnimatedSprite sprite = obstacle.GetComponent<tk2dAnimatedSprite>();
        if(sprite != null) {
            float xscale = 320 * scale;

            sprite.scale = new Vector3(xscale, xscale, 1);

            sprite.clipId = sprite.GetClipIdByName(aniName);
        }

        return obstacle;
    }

    void AddTile(TileType tileType, GameObject tile) {
        mTiles[(int)tileType].Add(tile);
    }

    /// <summary>
    /// Each tile is deactivated and returned to the pool, and the category list is emptied. Null
    /// entries, which include destroyed objects in Unity, are skipped.
    /// </summary>
    public void HideTiles(TileType tileType) {
        foreach(GameObject tile in mTiles[(int)tileType]) {
            if(tile != null) {
                FreeTile(tile);
            }
        }
        mTiles[(int)tileType].Clear();
    }

    /// <summary>
    /// Clears the attack-related categories. NPC, UnitMove and TargetingAttackArea markers are left
    /// in place.
    /// </summary>
    public void HideAttackRangeMark() {
        HideTiles(TileType.AttackRange);
        HideTiles(TileType.Hit);
        HideTiles(TileType.Owner);
        HideTiles(TileType.HitTarget);
    }

    public void HideAllTileMark() {
        for(int i = 0; i < (int)TileType.Max; i++) {
            HideTiles((TileType)i);
        }
    }

    public void HideUnitMoveTile() {
        HideTiles(TileType.UnitMove);
    }

    public void HideTargetingAttackArea() {
        HideTiles(TileType.TargetingAttackArea);
    }

    public void ShowHitPos(BattleFieldArea bfa, int areaX, int areaY, int range) {
        int tileX = ToTileX(areaX, bfa.direction);
        int tileY = ToTileY(areaY, bfa.direction);

        ShowHitPos(tileX, tileY, range);
    }

    /// <summary>
    /// Marks only right-half tiles (columns 5 to 9) whose Manhattan distance to the target is
    /// within range. minDistance is reset for each tile, so it simply equals that tile's distance.
    /// Example: target (6, 2) with range 1 marks (6, 2), (5, 2), (7, 2), (6, 1) and (6, 3).
    /// </summary>
    public void ShowHitPos(int tileX, int tileY, int range) {
        HideTiles(TileType.Hit);

        for(int y = 0; y < mapHeight; ++y) {
            for(int x = areaWidth; x < mapWidth; ++x) {
                int minDistance = -1;
                int distance = Mathf.Abs(tileX - x) + Mathf.Abs(tileY - y);
                if(minDistance < 0 || distance < minDistance) {
                    minDistance = distance;
                }

                bool hit = (minDistance <= range);
                if(hit) {
                    string spriteName = "tile_hit_pos";
                    GameObject tile = CreateTile(x, y, spriteName);
                    AddTile(TileType.Hit, tile);
                }
            }
        }
    }

    public void ShowTargetingAttackArea(BattleFieldArea bfa, int areaX, int areaY, string damageType, int[,] damage_pattern, int attackDirection, bool isAttack) {
        int tileX = ToTileX(areaX, bfa.direction);
        int tileY = ToTileY(areaY, bfa.direction);

        ShowTargetingAttackArea(tileX, tileY, attackDirection, damageType, damage_pattern, isAttack);
    }

    /// <summary>
    /// Draws the damage pattern around the target tile. Cells on the opposite half from the target,
    /// cells with damage of zero or less, and cells shielded by a wall are skipped. Railway
    /// howitzer damage is never blocked by walls.
    /// </summary>
    public void ShowTargetingAttackArea(int tileX, int tileY, int direction, string damageType, int[,] damage_pattern, bool isAttack) {
        bool ignoreSplashDamageByWall = (damageType != "railway howitzer");

        HideTargetingAttackArea();

        Util.ForeachDamagePattern(damage_pattern, tileX, tileY, direction, (int x, int y, int damage) => {
            if((tileX < areaWidth && x >= areaWidth) || (tileX >= areaWidth && x < areaWidth))
                return;

            if(damage <= 0)
                return;

            if(ignoreSplashDamageByWall && IsProtectByWall(tileX, tileY, x, y))
                return;

            AddTargetingAttackAreaTile(x, y, damage, isAttack);
        });
    }

    /// <summary>
    /// Only active when the preventWallSplashDamage setting is on. The scan runs along the damaged
    /// cell's row, from the column next to it toward the hit column inclusive. Example: hit (3, 2)
    /// and damage (1, 2) in the left half checks columns 2 and 3. A damaged cell on the far side of
    /// the hit column makes the loop run zero times, which gives false.
    /// </summary>
    public bool IsProtectByWall(int hitX, int hiY, int damageX, int damageY) {
        if(ContentsConfig.preventWallSplashDamage == false)
            return false;

        WarcloudBattlefield CoreScript = WarcloudApp.BF.CoreScript;

        bool isLeftArea = hitX < areaWidth;
        if(isLeftArea) {
            for(int x = damageX + 1; x <= hitX; ++x) {
                if(CoreScript.IsExistWall(x, damageY)) {
                    return true;
                }
            }
        }
        else {
            for(int x = damageX - 1; x >= hitX; --x) {
                if(CoreScript.IsExistWall(x, damageY)) {
                    return true;
                }
            }
        }

        return false;
    }

    void AddTargetingAttackAreaTile(int x, int y, int damage) {
        AddTargetingAttackAreaTile(x, y, damage, true);
    }

    /// <summary>
    /// Damage 1 uses the light sprite. Damage of 2 or more uses the full attack sprite or, for
    /// support, the help sprite. Off-map cells are skipped.
    /// </summary>
    void AddTargetingAttackAreaTile(int x, int y, int damage, bool isAttack) {
        if(isValid(x, y)) {
            string spriteName = string.Empty;

            if(isAttack) {
                spriteName = (damage < 2) ? "tile_targeting_area" : "tile_targeting_area100";
            }
            else {
                spriteName = (damage < 2) ? "tile_targeting_area" : "tile_help_area";
            }

            GameObject tile = CreateTile(x, y, spriteName);
            AddTile(TileType.TargetingAttackArea, tile);
        }
    }

    public void ShowAttackRange(BattleFieldArea bfa, int areaX, int areaY, int ownerSizeX, int ownerSizeY, int[,] ranges, bool unableAttack, bool checkBlock) {
        int tileX = ToTileX(areaX, bfa.direction);
        int tileY = ToTileY(areaY, bfa.direction);

        ShowAttackRange(tileX, tileY, ownerSizeX, ownerSizeY, ranges, bfa.direction, unableAttack, checkBlock);
    }

    /// <summary>
    /// Maps a range strength to opacity: 3 is full, 2 is 80, 1 is 60, and anything else, including
    /// 0 and cells outside the array, is 40.
    /// </summary>
    string GetAttackRangeSprite(int rangeValue) {
        switch(rangeValue) {
        case 3: return "tile_attack_range";
        case 2: return "tile_attack_range80";
        case 1: return "tile_attack_range60";
        default: return "tile_attack_range40";
        }
    }

    /// <summary>
    /// Clears attack marks, draws the owner's footprint, then shades every tile of the opposing
    /// half from the ranges table. The owner's footprint extends by direction in x and upward in
    /// tile rows, and is recorded under AttackRange rather than Owner.
    /// </summary>
    void ShowAttackRange(int tileX, int tileY, int ownerSizeX, int ownerSizeY, int[,] ranges, int direction, bool unableAttack, bool checkBlock) {
        HideAttackRangeMark();

        for(int x = 0; x < ownerSizeX; ++x) {
            for(int y = 0; y < ownerSizeY; ++y) {
                GameObject tile = CreateTile(tileX + x * direction, tileY - y, "tile_owner");
                AddTile(TileType.AttackRange, tile);
            }
        }

        WarcloudBattlefield CoreScript = WarcloudApp.BF.CoreScript;

        // Aligns the owner's front column and the middle row of ranges with the owner's tile.
        // Example: with 5 table rows, startY is 2, so an owner on tile row 1 gives offsetY -1 and
        // tile row 1 reads table row 2.
        int startX = areaWidth - 1;
        int startY = ranges.GetLength(1) / 2;

        int offsetX = tileX - startX;
        int offsetY = tileY - startY;

        for(int ty = 0; ty < mapHeight; ++ty) {
            // The blocked flag restarts on each row, so an obstacle only shadows the tiles behind
            // it in its own row.
            bool unable = unableAttack;

            for(int tx = areaWidth; tx < mapWidth; ++tx) {
                int px = tx;
                int py = ty;

                int arrayX = 0;
                int arrayY = ty - offsetY;
                // For a left owner (direction -1) at column 4, offsetX is 0, so tile column 5
                // reads table column 0. For a right owner at column 5, offsetX is 1, so tx 5 reads
                // column 0 and is drawn at px 4. Either way table column 0 is the enemy column
                // nearest the centre.
                if(direction < 0) {
                    arrayX = tx - areaWidth - offsetX;
                }
                else {
                    arrayX = tx - areaWidth + offsetX - 1;
                    px = mapWidth - 1 - px;
                }

                int attackRangeValue = 0;
                if(arrayX < 0 || arrayX >= ranges.GetLength(0) || arrayY < 0 || arrayY >= ranges.GetLength(1)) {
                    // outside of array
                }
                else {
                    attackRangeValue = ranges[arrayX, arrayY];
                }

                string spriteName = string.Empty;
                if(unable) {
                    spriteName = "tile_blocked";
                }
                else {
                    spriteName = GetAttackRangeSprite(attackRangeValue);
                }

                GameObject tile = CreateTile(px, py, spriteName);
                AddTile(TileType.AttackRange, tile);

                // The check comes after drawing, so the obstacle's own tile keeps its range
                // colour. Only the tiles beyond it, moving away from the owner, turn blocked.
                if(checkBlock) {
                    FieldUnit fu = CoreScript.GetFieldUnitObstacle(px, py);
                    if(fu != null && fu.obstacle_ != null) {
                        if(fu.obstacle_.hp > 0) {
                            unable = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A multi-tile unit is marked on every lattice cell; anything else on its own cell. A null
    /// unit changes nothing, not even the existing owner marks.
    /// </summary>
    public void ShowTurnOwner(FieldUnit _fu) {
        if(_fu == null)
            return;

        HideTiles(TileType.Owner);

        if(_fu.bunit != null && _fu.bunit.lattices != null) {
            foreach(FieldUnit ft in _fu.bunit.lattices)
                AddTurnOwnerTile(ft);
        }
        else {
            AddTurnOwnerTile(_fu);
        }
    }

    /// <summary>
    /// The footprint grows from the unit's area cell in area coordinates. Each cell is converted,
    /// and off-map cells are skipped.
    /// </summary>
    public void ShowTurnOwner(FieldUnit _fu, Vector2 _size) {
        HideTiles(TileType.Owner);

        int area_dir = _fu.area_.direction;
        for(int x = 0; x < _size.x; ++x) {
            for(int y = 0; y < _size.y; ++y) {
                int tileX = ToTileX(_fu.x + x, area_dir);
                int tileY = ToTileY(_fu.y + y, area_dir);

                if(isValid(tileX, tileY)) {
                    GameObject tile = CreateTile(tileX, tileY, "tile_owner");
                    AddTile(TileType.Owner, tile);
                }
            }
        }
    }

    /// <summary>
    /// Marks one cell, converting the unit's area coordinates to tile coordinates with its area's
    /// direction.
    /// </summary>
    void AddTileObject(FieldUnit _fu, TileType tileType, string spriteName) {
        int area_dir = _fu.area_.direction;
        int tileX = ToTileX(_fu.x, area_dir);
        int tileY = ToTileY(_fu.y, area_dir);

        GameObject tile = CreateTile(tileX, tileY, spriteName);
        AddTile(tileType, tile);
    }

    void AddTurnOwnerTile(FieldUnit _fu) {
        AddTileObject(_fu, TileType.Owner, "tile_owner");
    }

    /// <summary>
    /// Hit target marks accumulate across calls. They go only when HitTarget is hidden, for example
    /// by HideAttackRangeMark.
    /// </summary>
    public void ShowHitTargetTile(FieldUnit _fu) {
        AddTileObject(_fu, TileType.HitTarget, "tile_attack_range");
    }

    public void ShowHelpTargetTile(FieldUnit _fu) {
        AddTileObject(_fu, TileType.HitTarget, "tile_help_range");
    }

    /// <summary>
    /// Damage below 2 uses the lighter attack sprite or the help-attack sprite; 2 and up uses the
    /// full sprite.
    /// </summary>
    public void ShowHitTargetTile(FieldUnit _fu, int damage, bool isAttack) {
        if(isAttack) {
            string sprite = (damage < 2) ? "tile_attack_range80" : "tile_attack_range";
            AddTileObject(_fu, TileType.HitTarget, sprite);
        }
        else {
            string sprite = (damage < 2) ? "tile_help_attack" : "tile_help_range";
            AddTileObject(_fu, TileType.HitTarget, sprite);
        }
    }

    public void ShowNPC(FieldUnit _fu) {
        ShowFieldUnitTile(_fu, TileType.NPC, "tile_npc");
    }

    /// <summary>
    /// startFU must be non-null because it is dereferenced. The target footprint and move diamond
    /// are drawn only when both a target and the start unit's BattleUnit exist.
    /// </summary>
    public void ShowUnitMove(FieldUnit startFU, FieldUnit targetFU, bool enable) {
        HideTiles(TileType.UnitMove);

        ShowFieldUnitTile(startFU, TileType.UnitMove, "tile_unit_move");

        if(targetFU != null && startFU.bunit != null) {
            ShowFieldUnitTile(targetFU, TileType.UnitMove, enable == false ? "tile_unit_move_unable" : "tile_unit_move", startFU.bunit.Type.size_);

            int unit_move = startFU.bunit.Type.jvalue_.move;
            int area_dir = startFU.area_.direction;

            // Marks every cell within Manhattan distance unit_move of the start cell, excluding
            // the cell itself, and keeps only cells on the start unit's own half. Example: move 1
            // gives the four orthogonal neighbours.
            for(int rx = -unit_move; rx <= unit_move; ++rx) {
                for(int ry = -unit_move; ry <= unit_move; ++ry) {
                    if(rx == 0 && ry == 0)
                        continue;

                    if(Mathf.Abs(rx) + Mathf.Abs(ry) > unit_move)
                        continue;

                    int tileX = ToTileX(startFU.x + rx, area_dir);
                    if(startFU.isLeftArea && tileX >= areaWidth)
                        continue;
                    if(startFU.isLeftArea == false && tileX < areaWidth)
                        continue;

                    int tileY = ToTileY(startFU.y + ry, area_dir);
                    if(isValid(tileX, tileY)) {
                        GameObject tile = CreateTile(tileX, tileY, "tile_unit_move");
                        AddTile(TileType.UnitMove, tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the unit type's size when the cell holds a BattleUnit, and 1 by 1 otherwise.
    /// </summary>
    void ShowFieldUnitTile(FieldUnit _fu, TileType _tileType, string _tileImage) {
        int sizeX = 1;
        int sizeY = 1;

        if(_fu.bunit != null) {
            sizeX = (int)_fu.bunit.Type.size_.x;
            sizeY = (int)_fu.bunit.Type.size_.y;
        }

        ShowFieldUnitTile(_fu, _tileType, _tileImage, sizeX, sizeY);
    }

    void ShowFieldUnitTile(FieldUnit _fu, TileType _tileType, string _tileImage, Vector2 _size) {
        ShowFieldUnitTile(_fu, _tileType, _tileImage, (int)_size.x, (int)_size.y);
    }

    void ShowFieldUnitTile(FieldUnit _fu, TileType _tileType, string _tileImage, int sizeX, int sizeY) {
        int area_dir = _fu.area_.direction;

        for(int x = 0; x < sizeX; ++x) {
            for(int y = 0; y < sizeY; ++y) {
                int tileX = ToTileX(_fu.x + x, area_dir);
                int tileY = ToTileY(_fu.y + y, area_dir);

                if(isValid(tileX, tileY)) {
                    GameObject tile = CreateTile(tileX, tileY, _tileImage);
                    AddTile(_tileType, tile);
                }
            }
        }
    }

    /// <summary>
    /// Builds an unpooled tile under BattleTiles. Only AllocTile calls it, when the pool has
    /// nothing to reuse.
    /// </summary>
    GameObject CreateTile() {
        var tile = (GameObject)UnityEngine.Object.Instantiate(BattleTilePrefab);

        tile.transform.parent = WarcloudApp.BF.CoreScript.BattleTiles.transform;

        return tile;
    }

    /// <summary>
    /// The tile prefab must contain at least one tk2dSlicedSprite, since the first one is indexed
    /// directly. The true argument also finds it on inactive children, which matters right after a
    /// pooled tile is reactivated.
    /// </summary>
    GameObject CreateTile(int tileX, int tileY, string spriteName) {
        Vector3 tilePos = new Vector3(tileX, tileY, 0);
        Vector3 pixelPos = GetPixelPos(tilePos);

        GameObject tile = AllocTile();
        tile.transform.localPosition = pixelPos;

        var sprites = tile.GetComponentsInChildren<tk2dSlicedSprite>(true);
        var sprite = sprites[0];
        sprite.spriteId = sprite.GetSpriteIdByName(spriteName);

        return tile;
    }

    #region convert 
    // _direction: -1 / 1
    public int ToTileX(int _areaX, int _direction) {
        int tileX = 0;

        if(_direction == 1) {
            tileX = _areaX + areaWidth;
        }
        else if(_direction == -1) {
            tileX = areaWidth - 1 - _areaX;
        }

        return tileX;
    }

    /// <summary>
    /// Direction is ignored. Area row 0 becomes tile row 4, the row GetPixelPos draws lowest.
    /// </summary>
    public int ToTileY(int _areaY, int _direction) {
        return mapHeight - 1 - _areaY;
    }

    /// <summary>
    /// Inverse of ToTileX for the same direction. Example: tile 7 with direction 1 gives area 2.
    /// Any other direction returns 0.
    /// </summary>
    public int ToAreaX(int _tileX, int _direction) {
        int areaX = 0;

        if(_direction == 1) {
            areaX = _tileX - areaWidth;
        }
        else if(_direction == -1) {
            areaX = areaWidth - 1 - _tileX;
        }

        return areaX;
    }

    public int ToAreaY(int _tileY) {
        return mapHeight - 1 - _tileY;
    }
    #endregion

    /// <summary>
    /// Works in area coordinates. An off-map cell counts as not empty.
    /// </summary>
    public bool IsEmpty(BattleFieldArea bfa, int areaX, int areaY) {
        int tileX = ToTileX(areaX, bfa.direction);
        int tileY = ToTileY(areaY, bfa.direction);

        TileInfo info = GetTileInfo(tileX, tileY);
        if(info == null || info.gameObject != null)
            return false;

        return true;
    }

    /// <summary>
    /// Returns false for an unknown unit type. Otherwise every cell of the type's footprint must
    /// exist in the area chosen by jdu.x and hold neither a unit nor an obstacle object.
    /// </summary>
    public bool CanDeploy(JsonDefenseUnit jdu, JsonUnit ju) {
        WarcloudBattlefield CoreScript = WarcloudApp.BF.CoreScript;

        BattleFieldArea bfa = (jdu.x >= areaWidth) ? CoreScript.BFArea2_ : CoreScript.BFArea1_;

        JsonUnitType jut;
        if(!Mode.meta.unitTypes.TryGetValue(ju.unit_type, out jut)) {
            return false;
        }
        Vector2 size = Util._ParseSize(jut.size);
        for(int ix = 0; ix < size.x; ++ix) {
            for(int iy = 0; iy < size.y; ++iy) {
                int tileX = jdu.x + ix;
                int tileY = jdu.y + iy;
                FieldUnit fu = bfa.At(tileX, tileY);

                if(fu == null) {
                    return false;
                }
                if(fu.unitObject != null) { // deployed unit
                    return false;
                }
                if(fu.obstacleObject != null) { // deployed obstacle and not deployable
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// An empty cell always allows deployment. An occupied cell allows it only for an owner unit,
    /// deferring to FieldUnit.CanDeployWith.
    /// </summary>
    public bool CanDeploy(FieldUnit targetFU, BattleUnit ownerBU, JsonCombatObstacle ownerObstacle) {
        bool isEmpty = IsEmpty(targetFU.area_, targetFU.x, targetFU.y);
        if(isEmpty) // ok
            return true;

        if(ownerBU == null) // no
            return false;

        return targetFU.CanDeployWith(ownerBU, ownerObstacle); // check ownerBU has deployer ability and targetUnit is obstacle with deployable option
    }

    /// <summary>
    /// Checks a footprint that extends toward lower tile columns and higher tile rows from the
    /// converted origin. Any off-map or occupied cell returns false.
    /// </summary>
    public bool CanDeploy(BattleFieldArea bfa, int areaX, int areaY, int sizeX, int sizeY) {
        int tileX = ToTileX(areaX, bfa.direction);
        int tileY = ToTileY(areaY, bfa.direction);

        for(int y = 0; y < sizeY; ++y) {
            for(int x = 0; x < sizeX; ++x) {
                TileInfo info = GetTileInfo(tileX - x, tileY + y);

                if(info == null || info.gameObject != null)
                    return false;
            }
        }

        return true;
    }
}
