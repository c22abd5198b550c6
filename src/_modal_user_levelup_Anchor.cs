/*
 * Shows a level-up popup for the first entry of LevelUpQueue_, listing what the new level unlocks.
 * RefreshUserLevelUP reads the level from the queue head, clears the item grid and adds at most
 * four columns: map expansion, a medal fever notice, and units, buildings and tactics whose unlock
 * level matches. It also shows the coin-maximum panel when server config allows it. Close removes
 * that queue head and hides the popup. The Facebook button logs in if needed, then asks before
 * posting a screenshot feed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

/// <summary>
/// ユーザのレベルアップのポップアップクラス（クライアントでレベルアップを監視する時に使用）
/// </summary>
public class _modal_user_levelup_Anchor : ScriptBase
{
	/// <summary>
	/// Cap on columns per refresh; AddColumn returns null once it is reached, so the fifth and
	/// later unlocks are not shown.
	/// </summary>
	const int MAX_ITEM_COUNT = 4;

    public UILabel NewLevel;
    public GameObject ItemColumnPrefab;
    public UIGrid itemGrid;

	public GameObject Button_Facebook;

	//トレジャーラッシュ要素追加によるコイン最大値増加要素
	public GameObject Panel_GoldMax;

	public UILabel Label_GoldMax;

	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;         // 左上のオブジェクト
	public GameObject pivotRightBottom;     // 右下のオブジェクト
	public GameObject stretchedView;        // このビューのサイズを決めます

	/// <summary>
	/// True until the first LateUpdate, so the grid is stretched only once per instance.
	/// </summary>
	bool applyStretch = true;
	/// <summary>
	/// Counts columns made since the last refresh; RefreshUserLevelUP resets it to 0.
	/// </summary>
	int added_item_count = 0;
	public UIButtonEx FacebookBtn;
	

	/// <summary>
	/// Without Facebook support the button is destroyed before the first refresh fills the popup.
	/// </summary>
	void Start()
	{
		if( ContentsConfig.enable_facebook == false )
		{
			Destroy( Button_Facebook );
		}
		RefreshUserLevelUP();
	}
	
	/// <summary>
	/// Frame counter for Update: the check before it returns for 30 frames (count 0 to 29), so the
	/// layer check runs on every 31st frame.
	/// </summary>
	int count = 0;
	// Update is called once per frame
	void Update(){

        if (count++ < 30)
        {
            return;
        }
        count = 0;

		// While the loading wait is active the popup is moved to another layer, and it goes back
		// to "Default" once loading ends.
		if( WarcloudApp.Common.LoadingWait.active == false )
		{
            Helper.View.ResetLayer( gameObject, "Default" );
		}
		else
		{
            Helper.View.ResetLayer( gameObject, "null" );
		}
        
	}

	void LateUpdate()
	{
		if (applyStretch)
		{
			StartCoroutine( ApplyStretch() );
			applyStretch = false;
		}
	}

	IEnumerator ApplyStretch()
	{
		// Waits one frame so the grid and its children are laid out before StretchGrid measures
		// them.
		yield return null;

		UIHelper.StretchGrid( dragPanelObject, itemGrid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom );
	}

	/// <summary>
	/// Adds one column prefab under the grid and returns its component, or null when MAX_ITEM_COUNT
	/// columns already exist; the typed overloads skip SetItem on null.
	/// </summary>
	public user_levelup_item_column AddColumn()
	{
		if( added_item_count < MAX_ITEM_COUNT )
		{
			added_item_count++;
			GameObject go = AddPrefab(itemGrid.gameObject, ItemColumnPrefab, "column");
			user_levelup_item_column item = go.GetComponent<user_levelup_item_column>();
			
			return item;
		}
		return null;
	}

    public void AddColumn(JsonUnitType jut)
    {
		user_levelup_item_column item = AddColumn();
		if( item != null )
			item.SetItem(jut);
    }

    public void AddColumn(JsonBuildingType jbt, int buildingLevel)
    {
		user_levelup_item_column item = AddColumn();
		if( item != null )
			item.SetItem(jbt, buildingLevel);
    }

    public void AddColumn(JsonTacticType jtt)
    {
		user_levelup_item_column item = AddColumn();
		if( item != null )
			item.SetItem(jtt);
    }
    public void AddColumn_MapExpand( int addCount )
    {
		user_levelup_item_column item = AddColumn();
		if( item != null )
			item.SetMapExpand( addCount );
    }

	public void AddColumn_EnableMedalFever()
	{
		user_levelup_item_column item = AddColumn();
		item.SetEnableMedalFever();
	}

    public List<JsonEventLevelUp> LevelUpQueue_;

	/// <summary>
	/// 現在の状態で再表示します
	/// </summary>
    public void RefreshUserLevelUP()
    {
        // An empty queue shows nothing; Close also does nothing then, because it only acts when an
        // entry exists.
        if( LevelUpQueue_.Count == 0 )
        {
            Close();
            return;
        }
    
		// Resets the column cap before ClearItemGrid and the unlock checks add new columns.
		added_item_count = 0;
		SFXTable.Play( SFX.CONGRATULATION_1 );

		NGUITools.SetActive( gameObject, true );

		JsonEventLevelUp jel = LevelUpQueue_[0];

		int level = jel.level;

		NewLevel.text = string.Format( LangConf.GetText("text_levelup_comment"), level );

		ClearItemGrid();

		// Stays 1 for level 1, so the map and coin comparisons below see no change from the
		// previous level.
		int prevLevel = 1;
		if (level > 1)
		{
			// もしクリアされたエリアがあれば、解説に追加してください
			// 例：レベルアップしたと、大陸ダンジョンの数が2から3になる
			// 例：レベルアップしたと、草原地帯が使えるようになる

			//ユーザーレベルは必ず順調に昇っていくものとして処理を実施（slackにて文章確認）
			prevLevel = level - 1;

			JsonLevelInfo prevLevelInfo;
			JsonLevelInfo levelInfo;
			if (Mode.meta.levelInfo.TryGetValue(prevLevel.ToString(), out prevLevelInfo)
				&& Mode.meta.levelInfo.TryGetValue(level.ToString(), out levelInfo))
			{
				// Example: max_expand 5 at level 6 and 7 at level 7 gives 2, so one map-expansion
				// column shows 2. If either level is missing from levelInfo, nothing is added.
				int addMapPanel = levelInfo.max_expand - prevLevelInfo.max_expand;
				if (addMapPanel > 0)
				{
					AddColumn_MapExpand(addMapPanel);
				}
			}
		}

		// トレジャーラッシュが有効なワールドは増加に条件をつける
		bool isConfigEvent = Util_ServerValue.GetConfigInt("coin_max_increase_by_div_level", 0) > 0;
		bool isIncreaseEvent = false;
		if (!Version.isKorean() && !Version.isOneWorld())
		{
			// The coin-max change is only checked outside the Korean and one-world versions;
			// elsewhere isIncreaseEvent stays false and the gold panel stays hidden.
			isIncreaseEvent = Util_ServerValue.GetCoinMax_Vietnam(level) != Util_ServerValue.GetCoinMax_Vietnam(prevLevel);
		}
		bool show = isConfigEvent && isIncreaseEvent;

		UIHelper.SetActive(Panel_GoldMax, show);

		// コイン最大値増加要素追記
		if (show)
		{
			Label_GoldMax.text = Util_ServerValue.GetCoinMax().ToString();
		}
		
		if (ContentsConfig.enable_unit_bonus_fever)
		{
			if (Util_ServerValue.IsEnableConfig("enable_unit_medal_refresh_fever", true) && level == Util_ServerValue.GetEnableFeverLevel())
			{
				AddColumn_EnableMedalFever();
			}
		}

		//
		// もし、新規ユニットが利用可能になっていたら、追加してください
		// 例：レベルアップしたので、レンジャーが使えるようになる
		// 例：レベルアップしたので、ボスが・・・！
		//
		foreach (JsonUnitType jut in Mode.meta.unitTypes.Values)
        {
            if (jut.IsVersionSupported() == false) continue;
            
            // A unit is listed only when it belongs to the player's nationality and its unlock
            // level equals the new level.
            if (jut.nationality == Mode.me.force.nationality &&
                jut.unlock_cost.level == level)
            {
                AddColumn(jut);
            }
        }

        //
        // もし、建物が利用可能になっていたら、追加してください
        // 例：レベルアップしたので、兵舎が使えるようになる
        // 例：レベルアップしたので、カジノが・・・！
        //
        foreach (JsonBuildingType jbt in Mode.meta.buildingTypes.Values) {
            if (jbt.IsVersionSupported() == false) continue;
            
            if (jbt.nationality == Mode.me.force.nationality) {
                if (!jbt.disabled) {
                    // Becomes the 1-based position of the first build cost whose level matches.
                    // Example: cost levels [3, 8, 15] at level 8 gives building level 2.
                    int buildingLevel = 0;
                    foreach (JsonBuildCost jbc in jbt.build_costs) {
                        buildingLevel++;
                        if (jbc.level == level) {
                            AddColumn(jbt, buildingLevel);
                            break;
                        }
                    }
                }
            }
        }

        //
        // もし、攻撃タクティクスが利用可能になっていたら、追加してください
        // 例：レベルアップしたので、クレイモアが使えるようになる
        //
        foreach (JsonTacticType jtt in Mode.meta.tacticTypes.Values)
        {
            if (jtt.IsVersionSupported() == false) continue;
            
            if (jtt.unlock_cost != null)
            {
                if (jtt.unlock_cost.level == level)
                {
                    AddColumn(jtt);
                    // The loop stops at the first matching tactic, so at most one tactic column is
                    // added per level-up.
                    break;
                }
            }
        }

        // Runs after all AddColumn calls so the grid lays out the new columns.
        itemGrid.Reposition();
    }

	private void ClearItemGrid()
	{
		Transform gridTransform = itemGrid.gameObject.transform;
		for (int i = 0; i < gridTransform.childCount; i++)
		{
			Transform child = gridTransform.GetChild(i);
            // Destroy only takes effect later in the frame, so each child is deactivated first to
            // hide it at once.
            child.gameObject.active = false;
			Destroy(child.gameObject);
		}
	}

	public void Close()
	{
        // Only removes the front entry and hides the popup; showing the next entry needs another
        // RefreshUserLevelUP call.
        if( LevelUpQueue_.Count > 0 )
        {
            LevelUpQueue_.RemoveAt(0);
            NGUITools.SetActive( gameObject, false );
        }
    }

	void OnClose()
	{
        Close();
	}

	void OnFacebook()
	{
		// When the user is not logged in, login runs first and FBCallback continues to
		// PostOnFacebook only if the result has no error.
		if( ! FB.IsLoggedIn )
		{
			ExternalAPIModule.FacebookLogin( FBCallback );
			return;
		}

		PostOnFacebook();
	}

	void PostOnFacebook()
	{
        Helper.View.Modal.ShowSimpleAsk( "text_ask_for_screenshot_posting_to_fb"
								, "fb_icon"
	                          	, "facebook"
	                          	, delegate
								{
									// Disables the button before the screenshot coroutine starts,
									// so a second post cannot be started while one is running.
									FacebookBtn.isEnabled = false;

                                    Dictionary<string,string> dicShare = new Dictionary<string, string>();
                                    dicShare.Add( "name", Mode.abs_me.force.nickname );
                                    StartCoroutine( FBHelper.CO_FacebookScreenShotFeed( "levelup", dicShare ) );
                                }
								, delegate
								{
                                } );
    }

	void FBCallback( FBResult result ){
		
		//	エラーだったら終了
		if( string.IsNullOrEmpty( result.Error ) == false )
			return;
		
		PostOnFacebook();
	}

}
