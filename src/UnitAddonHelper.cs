/*
 * Instantiates the unit_addon prefab from Resources under the given object, keeps the prefab's
 * local position, and initialises its UnitAddon with the addon type; nothing happens if the prefab
 * fails to load.
 */
using UnityEngine;

public class UnitAddonHelper {
    public static void Attach(GameObject _go, string addon_type) {
        GameObject go = (GameObject)Resources.Load("Prefabs/unit_addon");
        if(go != null) {
            GameObject new_go = NGUITools.AddChild(_go, go);
            new_go.transform.localPosition = go.transform.localPosition;
            UnitAddon ua = new_go.GetComponent<UnitAddon>();
            if(ua != null) {
                ua.item_prefix = addon_type;
                ua.Init();
            }
        }
    }
}
