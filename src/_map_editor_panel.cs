/*
 * Drives the map editor panel. While the editor flag is on, pressing C places another building of
 * the last constructed type. The ground checkbox is broadcast to the tile panel, and quitting
 * clears the editor flags and destroys the panel.
 */
using UnityEngine;
using System.Collections;

public class _map_editor_panel : MonoBehaviour
{
    private static string MapExt = "wmap";
    private static string ServerMapExt = "txt";
    private static string lastPath = "noname." + MapExt;
    public UICheckbox groundCheck;

    // Use this for initialization
    void Start()
    {
        groundCheck.isChecked = false;
        UIHelper.HideFromStart(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        var isMapEditor = DebugConfig.isMapEditor;
        // The null check keeps C inert until a building type has been recorded.
        if (isMapEditor && MapEditorUtil.sLastConstructBuildingType != null 
            && Input.GetKeyDown(KeyCode.C))
        {
            CreateLastConstructBuilding();
        }
    }

    // 最後に作ったのと同じ空間に建物を作ります
    void CreateLastConstructBuilding()
    {
        BuildingType type = MapEditorUtil.sLastConstructBuildingType;
        Util.CreateConstructBuilding(type, null);
    }

    #region ButtonFunctions
    void OnMapSave()
    {
    }

    void OnMapExportServer()
    {
    }

    void OnMapLoad()
    {
    }

    void OnGroundCheck(bool check)
    {
        if (DebugHelper.enableLog) {
            Debug.Log("OnGroundCheck:" + check);
        }
        // DontRequireReceiver lets tile objects without an OnGroundCheck method ignore the message
        // instead of raising an error.
        WarcloudApp.TilePanel.BroadcastMessage("OnGroundCheck", check,
                                               SendMessageOptions.DontRequireReceiver);
    }

    void OnMapQuit()
    {
        if (DebugHelper.enableLog) {
            Debug.Log("OnMapQuit");
        }
        DebugConfig.SetMapEditor(false);
        MapEditorUtil.EnableMapEditor(false);
        GameObject.Destroy(gameObject);
    }

    IEnumerator ReloadBasecamp()
    {
        WarcloudApp.Main.Script.ReloadBasecamp();
        
        // Waits one frame after reloading the base camp before starting Complete_Me for Mode.me.
        yield return null;
        
        Util.StartCoroutine(Helper.Net.Complete_Me(Mode.me));
    }
    #endregion // ButtonFunction
}
