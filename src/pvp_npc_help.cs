/*
 * Lists a random subset of invasions, shows their combined lost resources, and clears them all
 * with one ClearInvasion request. SetEnemies sets how many to pick from a server threshold and
 * shuffles the list. RefreshEnemies builds one grid item per picked invasion and sums the coin,
 * supply and fuel taken. The initialized flag lets the picked invasions be shown whether
 * SetEnemies runs before Start or after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class pvp_npc_help : MonoBehaviour
{
    public GameObject itemPrefab;
    public UIGrid grid;
    public CommonRewardDialog.RewardPanel[] lostPanels;
    
    List<JsonInvasion> enemies = new List<JsonInvasion>();
    
    bool initialized = false;
    
    void Awake()
    {
        ObjectTag.Tagging(gameObject, ObjectType.Dialog, "npc_help_invasion");
    }

    void Start()
    {
        RefreshEnemies();
        initialized = true;
    }

    void Update()
    {
        
    }
    
    public void SetEnemies(List<JsonInvasion> enemyWinners)
    {
        // Picks count - max + 1 invasions. Example: with the default 16 and 20 invasions, 5 are
        // picked; with 15 or fewer, pickCount is 0 or less and the dialog closes.
        int maxCount = Util_ServerValue.GetConfigInt("pvp_npc_help_number_from", 16);
        int count = enemyWinners.Count;
        int pickCount = count - maxCount + 1;

        if (pickCount <= 0) {
            CloseDialog();
            return;
        }
        
        var shuffled = enemyWinners.ToArray();
        // Fisher–Yates shuffle: Random.Range with int arguments excludes the upper bound, so j
        // ranges from i to the last index.
        for (int i = 0; i < shuffled.Length; i++) {
            JsonInvasion obj = shuffled[i];
            int j = UnityEngine.Random.Range(i, shuffled.Length);
            shuffled[i] = shuffled[j];
            shuffled[j] = obj;
        }
        
        for (int i = 0; i < pickCount; i++) {
            enemies.Add(shuffled[i]);
        }
        
        if (initialized) {
            RefreshEnemies();
        }
    }
    
    /// <summary>
    /// Each call instantiates items for every entry in enemies, then shows the summed loss; with no
    /// entries the loss panels show zeros.
    /// </summary>
    void RefreshEnemies()
    {
        JsonRewardType loss = new JsonRewardType();
        loss.coin = 0;
        loss.supply = 0;
        loss.fuel = 0;
        
        for (int i = 0; i < enemies.Count; i++) {
            JsonInvasion enemy = enemies[i];
            GameObject obj = Instantiate(itemPrefab) as GameObject;
            pvp_npc_help_item item = obj.GetComponent<pvp_npc_help_item>();
            if (item != null) {
                item.name.text = enemy.nickname;
                item.desc.text = enemy.message;
                item.level.text = enemy.level.ToString();
                item.user_id = enemy.id;
            }
    
            // Each new item is parented under the grid with unit scale and zero position;
            // grid.Reposition then lays the items out.
            obj.transform.parent = grid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            
            loss.coin += enemy.coin_taken;
            loss.supply += enemy.supply_taken;
            loss.fuel += enemy.fuel_taken;
        }

        grid.Reposition();

        CommonRewardDialog.ShowRewardPanel(lostPanels, loss);
    }
    
    void OnConfirm()
    {
        // Ids are joined with commas, for example three invasions give "a,b,c".
        string invasionIds = string.Empty;
        for (int i = 0; i < enemies.Count; i++) {
            if (!string.IsNullOrEmpty(invasionIds)) {
                invasionIds += ",";
            }
            
            invasionIds += enemies[i].id;
        }
        
        Util.ShowLoadingWait(true);
        
        ClearInvasion former = new ClearInvasion(invasionIds);
        // On success it applies force and reward with no building, removes the flags, closes, and
        // asks for an invasions refresh. On failure it only hides the loading wait and closes.
        Util.RPC_Send(former,
			   new RPCHandlers(new Delegate.MyOKHandler(
            delegate(object req, RPCClient client) {
                ClearInvasion response = (ClearInvasion)req;
                Helper.Net.update_force( response.response.force );
                Helper.Net.update_reward( response.response.reward, null );
                
                Util.ShowLoadingWait(false);
                
                RemoveFlags();
                
                CloseDialog();

                WarcloudApp.Cam.groupObject.SendMessage(
                    "DO_UpdateInvasions", 0.3f, SendMessageOptions.DontRequireReceiver);
            }),
            new Delegate.MyErrorHandler(
            delegate(object req, RPCClient client) {
                Util.ShowLoadingWait(false);
                CloseDialog();
            })
        ));
    }
    
    
    void CloseDialog()
    {
        Destroy(gameObject);
    }
    
    void RemoveFlags()
    {
        for (int i = 0; i < enemies.Count; i++) {
            // Each invasion's building is looked up by invasion id; ids with no object or no
            // BuildingControl are skipped.
            GameObject buildingObj = TagUtil.FindPVPObject(enemies[i].id);
            if (buildingObj != null) {
                BuildingControl bc = Util.GetBuildingControl(buildingObj);
                if (bc != null)
                {
                    bc.DestroyByPVP(enemies[i]);
                }
            }
        }
    }
}
