/*
 * Fills the friend grid once: the coroutine polls every second until the RPC object, the player
 * and the player's neighbors exist, then adds one column per neighbor, waiting a frame before each
 * column gets its data, and repositions the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _main_friend_list_Anchor : UI.ScriptBase {
	public GameObject Column_Prefab;
	public GameObject Friends_Grid;
	
	private UIGrid grid_;
	private List<_friendlist_column> friends_;
	
	void Start () {
		StartCoroutine(UpdateFriends());
	}
	
	void Update () {
	}
	
	IEnumerator UpdateFriends() {
		grid_ = Friends_Grid.GetComponent<UIGrid>();
		friends_ = new List<_friendlist_column>();
		
		while(true) {
			yield return new WaitForSeconds(1.0f);
			
			if(null == Util.RPC) continue;
			if(null == Mode.abs_me) continue;
			if(null == Mode.abs_me.neighbors) continue;
			
			yield return null;
			
			GameObject go = null;
			foreach(var jn in Mode.abs_me.neighbors.Values) {
				go = AddPrefab(Friends_Grid, Column_Prefab, "friendlist_column");
				go.transform.localScale = new Vector3(1, 1, 1);
				yield return null;
				
				var comp = go.GetComponent<_friendlist_column>();
				friends_.Add(comp);
				comp.UpdateJson(jn);
			}
			
			grid_.Reposition();
			// Ends the coroutine after one fill; the loop only repeats while data is missing.
			yield break;
		}
	}
}
