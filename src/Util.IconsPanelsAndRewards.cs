/*
 * Static helpers on the shared Util class that place invasion flags on the map, open UI panels and
 * popups, show reward and heal effects, and manage clouds and the floor-tile lattice. Reward
 * amounts go two ways. DisplayReward splits a number into chunks and calls AddRewardItemPanel once
 * per chunk. AddDropReward filters each resource against its cap and forwards the change to the
 * top menu, and RemoveDropReward negates the value. Several popups call CloseAllDialog before
 * adding a prefab, while the notice and guide creators return an already tagged dialog instead of
 * adding a second one. InitFloorTile must run before ResizeFloorTile, because it fills the static
 * FloorLight, FloorTile, FloorTiles and sprite-id fields that ResizeFloorTile uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Helper;
using Facebook;

public partial class Util
{
	/// <summary>
	/// Places the building for an invasion and returns it, or returns null when no headquarter
	/// exists. A lost invasion with a free cemetery slot goes into the cemetery. Any other invasion
	/// is scattered near the headquarter and snapped to an empty basecamp spot. The pixel position
	/// is then turned into tile coordinates on jb before the building is created, so jb's x and y
	/// are overwritten.
	/// </summary>
	public static GameObject CreateFlag( bool isUS, JsonInvasion ji )
	{
		JsonBuilding jb = GetInvasionBuilding( isUS, ji );
		
		int unit_type = 1;
		
		MapHelper mapHelper = WarcloudApp.mapBuildingHelper;
		
		Vector3 orig_pos;
		Vector2 pos;
		// Because of short-circuiting, the cemetery is only searched for lost invasions; if it has
		// no empty slot, the flag falls through to the headquarter branch like a win.
		if( ji.status == "lose" && WarcloudApp.BC.cemetery.GetRandomEmptyPos( unit_type, out pos ) )
		{
			int x = (int)pos.x;
			int y = (int)pos.y;
			orig_pos = WarcloudApp.BC.cemetery.GetPixelPos( x, y );
			
			// Cemetery에 의해서 Placement
			WarcloudApp.BC.cemetery.AddUnit( ji.id, x, y, unit_type );
		}
		else
		{
			GameObject headquarter = GetHeadquarter();
			
			// Returns before jb or the cemetery are touched, so a missing headquarter leaves no
			// partial state.
			if( headquarter == null ) return null;
	
			Vector3 lp = headquarter.transform.localPosition;
			// Random offset of up to about four tile widths sideways and five tile heights
			// vertically around the headquarter.
			lp.x += UnityEngine.Random.Range( -4 * WarcloudApp.TileWidth, 4 * WarcloudApp.TileWidth );
			lp.y += UnityEngine.Random.Range( -5 * WarcloudApp.TileHeight, 5 * WarcloudApp.TileHeight );

			// Passes 20 as the last argument, where the shorter overload below passes 5.
			orig_pos = Util.GetBasecampNearEmptyPos( mapHelper, lp, unit_type, 20 );
		}

		// jb stores the tile position truncated to int, e.g. (12.7, 3.2) becomes (12, 3).
		Vector3 v3 = mapHelper.GetTilePos( orig_pos );
		jb.x = (int)v3.x;
		jb.y = (int)v3.y;
		
		GameObject flag = Helper.Net.init_building( jb );
		
		BuildingControl bc = Util.GetBuildingControl( flag );
		if( bc != null )
		{
			bc.UpdateDepth();
			bc.ShowInvadeTooltip( ji );
		}
		
		// The PVP tag uses the invasion id as its name, so the flag can later be found by that id;
		// flags without an id stay untagged.
		if( flag != null && ji.id != null )
			ObjectTag.Tagging( flag, ObjectType.PVP, ji.id.ToString() );
		
		return flag;
	}
	
	/// <summary>
	/// Help is not needed only when visiting a neighbor whose invasion was already lost; every
	/// other case returns true.
	/// </summary>
	public static bool IsNeedNeighborHelp( JsonInvasion ji )
	{
		if( Mode.AtNeighbor && ji.status == "lose" )
			return false;
		return true;
	}
	
	public static Color GetNationalityColor( string nationality )
	{
		// Any nationality other than exactly "us", including null, gets the German color.
		return nationality == "us" ? ColorUS : ColorGER;
	}

	public static string GetUnitIcon()
	{
		return GetUnitIcon( Mode.abs_me.force.nationality );
	}

	public static string GetUnitIcon( string nationality )
	{
		return ( nationality == "us" ) ? "unit_icon_us" : "unit_icon_ger";
	}
	
	/// <summary>
	/// Unknown rank ids give null here, while GetRankIcon below gives an empty string.
	/// </summary>
	public static JsonRankInfo GetJsonRankInfo( string rankid )
	{
		JsonRankInfo rankInfo;
		if( Mode.meta.rankInfo.TryGetValue( rankid, out rankInfo ) ) return rankInfo;
		return null;
	}
	public static string GetRankIcon( string rankid )
	{
		JsonRankInfo rankInfo;
		if( Mode.meta.rankInfo.TryGetValue( rankid, out rankInfo ) ) return rankInfo.sprite;
		return string.Empty;
	}
	
	public static string GetFlagIcon( string nationality )
	{
		return GetFlagIcon( nationality, true );
	}
	
	public static string GetFlagIcon( string nationality, bool enabled )
	{
		// Any nationality other than "us" maps to the Germany sprite; the disabled state uses the
		// "_push" variant.
		if( enabled )
			return nationality == "us" ? "img_oper_flag_allies" : "img_oper_flag_germany";
		else
			return nationality == "us" ? "img_oper_flag_allies_push" : "img_oper_flag_germany_push";
	}

	/// <summary>
	/// Sums the cells row by row and returns true as soon as the running total reaches 2. For
	/// example, a single 1 gives false, while two 1s or one 2 give true. A null pattern gives
	/// false.
	/// </summary>
	public static bool IsAreaDamagePattern( int[ , ] damage_pattern )
	{
		if( damage_pattern != null )
		{
			int area = 0;
			int[ , ] dp = damage_pattern;
			if( damage_pattern != null )
			{
				for( int y = 0; y < dp.GetLength(1); y++ )
				{
					for( int x = 0; x < dp.GetLength(0); x++ )
					{
						area += dp[ x, y ];
						if( area >= 2 )
							return true;
					}
				}
			}
		}
		return false;
	}

	public static bool isGuestLogin()
	{
		// Without a loaded force id the result is false, and versions not listed below also fall
		// through to false.
		if( Mode.abs_me != null && Mode.abs_me.force != null && Mode.abs_me.force.id != null )
		{
			string user_id = Mode.abs_me.force.id;
			if( Version.isKorean() || Version.isIndonesia() || Version.isVietnam() )
			{
				// Drops one leading minus sign before the length test, so "-" followed by 18
				// characters counts as a guest, the same as an 18-character id.
				if( user_id.StartsWith("-") ) user_id = user_id.Remove(0,1);
				return (user_id.Length == 18);
			}
			else if( Version.isTaiwanese() )
			{
				return user_id.StartsWith("g");
			}
			else if( Version.isOneWorld() )
			{
				return user_id.StartsWith("g");
			}
		}
		// With no loaded force id the user is not treated as a guest.
		return false;
	}

	public static bool isShowGuestLevelLimitDialog()
	{
		// Short-circuiting lets the level read rely on isGuestLogin having confirmed abs_me and
		// force are not null; guests at or above the server's guest level maximum get the dialog.
		return isGuestLogin() && (Mode.abs_me.force.level >= Util_ServerValue.GetGuestLevelMax());
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	public static void ForeachDamagePattern( int[ , ] damage_pattern, int baseX, int baseY, int direction, DamagePatternDelegate dpDelegate )
	{
		// Cell (0,0) is placed at (baseX-2, baseY-2), so a 5x5 pattern is centered on the base
		// tile. When direction >= 0, columns are read mirrored. For example, with 5 columns and i
		// = 0, the callback at baseX-2 receives column 4.
		int ox = -2;
		int oy = -2;
		int x_length = damage_pattern.GetLength(0); // 행 수
		int y_length = damage_pattern.GetLength(1); // 열 수

		for( int j = 0; j < y_length; ++j )
		{
			for( int i = 0; i < x_length; ++i )
			{
				int damage = (direction >= 0) ? ( ( x_length - 1 ) - i ) : i; // 0 ~ x_length
				// The mirrored column index is replaced by the cell value; the delegate receives
				// the value, not the index.
				damage = damage_pattern[ damage, j ];
				int xx = baseX + ox + i;
				int yy = baseY + oy + j;
				dpDelegate( xx, yy, damage );
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////
	public static fade_title_panel AddFadeTitlePanel( string title, fade_title_panel.FadeOutCallback _fadeOutCallback )
	{
		// The three fade helpers differ only in prefab and object name; each parents the panel to
		// the UI camera object and hands the callback to SetTitle.
		GameObject fade_panel = NGUITools.AddChild( WarcloudApp.UICam.mainObject, WarcloudApp.Common.FadeTitlePanelPrefab );
		fade_panel.name = "fade_title_panel";
		fade_title_panel fp = fade_panel.GetComponent<fade_title_panel>();
		fp.SetTitle( title, _fadeOutCallback );

		return fp;
	}

	public static fade_title_panel AddFadeLoadingPanel( string title, fade_title_panel.FadeOutCallback _fadeOutCallback )
	{
		GameObject fade_panel = NGUITools.AddChild( WarcloudApp.UICam.mainObject, WarcloudApp.Common.FadeLoadingPanelPrefab );
		fade_panel.name = "fade_loading_panel";
		fade_title_panel fp = fade_panel.GetComponent<fade_title_panel>();
		fp.SetTitle( title, _fadeOutCallback );

		return fp;
	}

	public static fade_title_panel AddFadeCreditPanel( string title, fade_title_panel.FadeOutCallback _fadeOutCallback )
	{
		GameObject fade_panel = NGUITools.AddChild( WarcloudApp.UICam.mainObject, WarcloudApp.Common.FadeCreditPanelPrefab );
		fade_panel.name = "fade_credit_panel";
		fade_title_panel fp = fade_panel.GetComponent<fade_title_panel>();
		fp.SetTitle( title, _fadeOutCallback );

		return fp;
	}
	
	public static GameObject AddNoticePanel()  
	{
		// Reuses a live notice dialog as is; only when none exists are other dialogs closed and a
		// new one added.
		ObjectTag notice_tag = ObjectTag.Find( ObjectType.Dialog, "notice" );
		if( notice_tag == null || notice_tag.gameObject == null )
		{
			CloseAllDialog();
			GameObject notice_panel = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.NoticePanelPrefab, "notice_panel" );
			return notice_panel;
		}
		return notice_tag.gameObject;
	}

	public static void PopupReachLevelLimitAsGuest()
	{
		PopupReachLevelLimitAsGuest( "ReachGuestLevelLimitMessage" );
	}

	public static void PopupReachLevelLimitAsGuest( string textkey )
	{
		// The name looked up here is the name passed to AddPrefab below, so a repeat call while
		// the dialog exists changes nothing, not even the text.
		if( null != GameObject.Find( "guest_level_limit_notice_dialog" ) )
			return;
		CloseAllDialog();
		GameObject dialog = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.GuestLevelLimitNoticePanelPrefab, "guest_level_limit_notice_dialog" );
		guest_limit_level_dialog panel = dialog.GetComponent<guest_limit_level_dialog>();
		panel.descLabel.text = LangConf.GetText( textkey );
	}

	public static void PopupGuestLogin( string textkey, Delegate.VoidDelegate ok, Delegate.VoidDelegate cancel )
	{
		// Same duplicate guard as the guest level dialog; a repeat call keeps the first callbacks
		// and text.
		if( null != GameObject.Find( "guest_login_notice_dialog" ) )
			return;
		CloseAllDialog();
		GameObject dialog = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.GuestLoginNoticePanelPrefab, "guest_login_notice_dialog" );
		guest_login_notice_dialog panel = dialog.GetComponent<guest_login_notice_dialog>();
		panel.descLabel.text = LangConf.GetText( textkey );
		panel.OKCallback = ok;
		panel.CancelCallback = cancel;
	}

	public static void PopupFlurryAgrement( bool checkCooltime )
	{
		// Users who already allowed analytics never see the agreement.
		if( Mode.abs_me.account.allow_flurry )
			return;

		// The hide date is stored as a tick count. The default "0" becomes the earliest DateTime,
		// so a first run is never held back by the cooldown. A stored value that isn't a number
		// makes long.Parse throw.
		string v = PlayerPrefs.GetString( "FLURRY_HIDE_DATE", "0" );
		long binData = long.Parse( v );
		System.DateTime hide_date = new DateTime( binData );

		// With checkCooltime, the popup is suppressed for 5 days after the stored date. For
		// example, a date stored 3 days ago returns here, while one stored 6 days ago shows the
		// popup.
		if( checkCooltime && (DateTime.Now < hide_date.AddDays( 5 ) ) )
			return;

		CloseAllDialog();
		WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.FlurryEulaPrefab, "flurry_eula" );
	}

	public static void PopupPVPDefensePanel( JsonInvasion ji, GameObject buildingObj, tooltip_invade _tooltip )
	{
		// Unlike the guest popups, this doesn't close other dialogs; it only skips when a
		// pvp_defense dialog is already active.
		if( !ObjectTag.IsActive( ObjectType.Dialog, "pvp_defense" ) )
		{
			GameObject defense_panel = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.PVPDefensePrefab, "pvp_defense_panel" );
			pvp_defense_panel pvpPanel = defense_panel.GetComponent<pvp_defense_panel>();
			pvpPanel.SetInvader( ji, buildingObj, _tooltip );
		}
	}

	public static _help_panel AddHelpPanel( string langText, string langDesc, UISprite spriteIcon = null )
	{
		// The overloads chain down to the full version with an empty param and no close handler.
		return AddHelpPanel( langText, langDesc, spriteIcon, string.Empty );
	}

	public static _help_panel AddHelpPanel( string langText, string langDesc, UISprite spriteIcon, string param )
	{
		return AddHelpPanel(langText, langDesc, spriteIcon, param, null);
	}

	public static _help_panel AddHelpPanel( string langText, string langDesc, UISprite spriteIcon, string param, _help_panel.OnCloseHandler onClose)
	{
		// The description key is recorded in the action history before the panel is built.
		PushActionHistory( "AddHelpPanel=" + langDesc );
		GameObject help_panel = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.HelpPanelPrefab, "HelpPanel" );
		_help_panel hh = help_panel.GetComponent<_help_panel>();
		// The param is set before SetHelp, so the help text is filled with it already present.
		hh.SetParam( param );
		hh.SetHelp( langText, langDesc, spriteIcon );
		hh.SetOnCloseHandler( onClose );
		ObjectTag ot = help_panel.GetComponent<ObjectTag>();
		// Tag initialisation runs after the panel is configured, and only if the prefab carries an
		// ObjectTag.
		if( ot != null )
			ot.Init();
		return hh;
	}
	
	public static guide_panel AddGuidePanel( string langDesc, string spriteName = null )
	{
		// History is pushed even when an existing guide is returned. In that case the new langDesc
		// and spriteName are not applied to it.
		PushActionHistory( "AddGuidePanel=" + langDesc );
		ObjectTag guide_tag = ObjectTag.Find( ObjectType.Dialog, "guide" );
		if( guide_tag == null || guide_tag.gameObject == null )
		{
			GameObject guide_panel = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.Common.GuidePanelPrefab, "GuidePanel" );
			guide_panel gPanel = guide_panel.GetComponent<guide_panel>();
			gPanel.SetHelp( langDesc, spriteName );
			return gPanel;
		}
		return guide_tag.gameObject.GetComponent<guide_panel>();
	}

	public static guide_say_panel AddGuideSayPanel( GameObject parent, string langDesc, float delayTime )
	{
		// A null parent falls back to the UI camera object.
		if( parent == null )
			parent = WarcloudApp.UICam.mainObject;

		ObjectTag guide_tag = ObjectTag.Find( ObjectType.Dialog, "guide_say" );
		// An existing guide_say dialog is returned untouched, so its text and delay stay as first
		// set.
		if( guide_tag == null || guide_tag.gameObject == null )
		{
			GameObject guide_panel = WarcloudApp.Main.Script.AddPrefab( parent, WarcloudApp.Common.GuideSayPanelPrefab, "guide_say_panel" );
			guide_say_panel speech = guide_panel.GetComponent<guide_say_panel>();
			speech.SetSay( langDesc, delayTime );
			return speech;
		}
		return guide_tag.gameObject.GetComponent<guide_say_panel>();
	}

	// 팝업 아이템 패널 ( UIPanel가 없는 Parent는 못붙임 )
	// 자원 획득 / 건설 아이템이 생기는 곳에 가까이 표시해준다.
	public static void AddRewardItemPanel( GameObject parent, string _type, int number )
	{
		// Uses the Normal HUD apply mode.
		AddRewardItemPanel( parent, _type, number, Helper.Net.RewardApply.Normal );
	}

	public static void AddRewardItemPanel( GameObject parent, string _type, int number, Helper.Net.RewardApply applyToHUD )
	{
		// Parent choice follows whether a tile panel currently exists; this flag also picks the
		// placement rules below.
		bool IsTileParent = (WarcloudApp.TilePanel != null);
		GameObject panel = IsTileParent ? WarcloudApp.TilePanel : WarcloudApp.BF.CoreScript.gameObject;
		
		GameObject reward_item_prefab = WarcloudApp.Common.RewardItemPanelPrefab;
		GameObject reward_item_panel = NGUITools.AddChild( panel, reward_item_prefab );
		reward_item_panel.name = "reward_item_panel";
		
		bool IsScreenCenter = false;		// 툴팁이 없는 객체일경우: GameObject.FindGameObjectsWithTag( "PVP") 참고
		
		// Parents on the "Default" layer or on a layer named "null" are treated as having no map
		// position, so the panel is put at the screen center.
		if( parent.layer == LayerMask.NameToLayer( "Default" ) ||
		    parent.layer == LayerMask.NameToLayer( "null" ) )
		{
			Vector3 out_pos = Util.ConvertCenterScreenToMapPos( reward_item_panel.transform );
			out_pos.z = -500f;
			reward_item_panel.transform.localPosition = out_pos;
			IsScreenCenter = true;
		}
		else
		{
			Vector3 parent_pos = parent.transform.localPosition;
			if( IsTileParent )
			{
				// Also pulls the panel to z -500 so it draws in front of the tiles.
				parent_pos.y += WarcloudApp.TileHeight;		// 타일 상단으로 보낸다.
				parent_pos.z = -500f;
			}
			else
			{
				parent_pos.y -= 180f;						// HUD좌표까지 가야함.
			}
			reward_item_panel.transform.localPosition = parent_pos;
		}

		_reward_item_panel rip = reward_item_panel.GetComponent<_reward_item_panel>();

		// For non-tile parents, the earlier localPosition is replaced entirely. The panel moves to
		// the Default layer and under the UI camera, then is positioned relative to the screen
		// center.
		if( !IsTileParent ) // Parent가 Tile(MapObjectPanel, SubBuildingPanel...)이 아닌 오브젝트일 경우
		{
			NGUITools.SetLayer( reward_item_panel, LayerMask.NameToLayer( "Default" ) );
			reward_item_panel.transform.parent = WarcloudApp.Main.Script.uiCameraObject.transform;

			Vector3 parentWorldPosition = parent.transform.position;
			Vector3 x = WarcloudApp.Cam.mainCamera.WorldToScreenPoint( parentWorldPosition );
			if( IsScreenCenter )
			{
				x.x = Screen.width * 0.5f;
				x.y = Screen.height * 0.5f;
			}
			// Screen coordinates are shifted so the center is 0. For example, on a 1280x720 screen
			// a parent at (900, 500) gives (260, 140).
			float fx = x.x - Screen.width * 0.5f;
			float fy = x.y - Screen.height * 0.5f;
			// Depth also rises with the parent's local y; a parent at y 1000 adds 20.
			float fz = -500f							// MapWorldToNGUI에서 * 0.02f를 하는데, -500fd을 표시하기 위해 * 0.02f해서 -500f해줌
						+ reward_item_prefab.transform.localPosition.z
							+ (parent.transform.localPosition.y/50f);

			reward_item_panel.transform.localPosition = new Vector3( fx, fy, fz );
		}
		
		// The HUD mode must be set before SetIconType, which receives the amount.
		rip.SetApplyToHUD( applyToHUD );
		rip.SetIconType( _type, number );
	}

	public static void PlayRewardSound( RewardValue _type )
	{
		// Reward types without a case play no sound.
		switch (_type)
		{
		case RewardValue.Exp:
			SFXTable.Play( SFX.EXP_UP );
			break;
		case RewardValue.Coin:
			SFXTable.Play( SFX.COIN_UP );
			break;
		case RewardValue.Cash:
			SFXTable.Play( SFX.CASH_UP );
			break;
		case RewardValue.Energy:
			SFXTable.Play( SFX.ENERGY_UP );
			break;
		case RewardValue.Supply:
			SFXTable.Play( SFX.SUPPLY_UP );
			break;
		case RewardValue.Fuel:
			SFXTable.Play( SFX.FUEL_UP );
			break;
		case RewardValue.Fame:
			SFXTable.Play( SFX.FAME_UP );
			break;
		}
	}

	public static void AddDropReward( JsonRewardType jrt )
	{
		// Each positive field is forwarded without sound, but only while the current value is
		// under its cap. The amount isn't clamped. For example, exp 50 with exp one below exp_max
		// still forwards 50. Cash has no cap check.
		JsonForce jf = Mode.abs_me.force;

		// 0 이상일때만
		if(jrt.exp > 0)
		{
			if( jf.exp < jf.exp_max )
				AddDropReward( RewardValue.Exp, jrt.exp, false );
		}
		if(jrt.coin > 0 )
		{
			if( jf.coin < Util_ServerValue.GetCoinMax() )
				AddDropReward( RewardValue.Coin, jrt.coin, false );
		}

		if(jrt.cash > 0)
			AddDropReward( RewardValue.Cash, jrt.cash, false );

		if(jrt.energy > 0)
		{
			if( jf.energy.current < jf.energy.max )
				AddDropReward( RewardValue.Energy, jrt.energy, false );
		}
		if(jrt.supply > 0)
		{
			if( jf.supply < jf.supply_max )
				AddDropReward( RewardValue.Supply, jrt.supply, false );
		}
		if(jrt.fuel > 0)
		{
			if( jf.fuel < jf.fuel_max )
				AddDropReward( RewardValue.Fuel, jrt.fuel, false );
		}
		if(jrt.fame > 0)
		{
			if( jf.fame < jf.fame_max )
				AddDropReward( RewardValue.Fame, jrt.fame, false );
		}
	}

	public static void AddDropReward( RewardValue _type, int _value )
	{
		// This overload plays sound, though the full method only plays it for negative values.
		AddDropReward( _type, _value, true );
	}

	// etc( Exp, Supply, Coin )일 때 외부에서 사용하는 함수, 상단메뉴의 레벨 경험치 표시값을 조정한다.
	public static void AddDropReward( RewardValue _type, int _value, bool playSound )
	{
		// Without a top menu, nothing happens at all. Sound only plays for negative values, which
		// come from RemoveDropReward, so gains never play a sound here.
		_main_top_Anchor top = GetTopMenu();
		
		if( top != null )
		{
			// 오른쪽 버튼 - ( Coin, Supply, Fuel )
			if( _value < 0 )
			{
				if( playSound )
					PlayRewardSound( _type );
			}

			top.ApplyDropRewardValue( _type, _value );
		}
	}
	
	// Decrease Buildings enterCost
	public static void RemoveDropReward( RewardValue _type, int _value )
	{
		RemoveDropReward( _type, _value, true );
	}
	
	public static void RemoveDropReward( RewardValue _type, int _value, bool playSound )
	{
		// Removal is addition of the negated value, which is what makes the sound branch above
		// fire.
		AddDropReward( _type, -_value, playSound );
	}
	
	public static void DisplayReward( string _type, GameObject _go, int number )
	{
		// Uses the Normal HUD apply mode.
		DisplayReward( _type, _go, number, Helper.Net.RewardApply.Normal );
	}

	public static void DisplayReward( string _type, GameObject _go, int number, Helper.Net.RewardApply applyToHUD )
	{
		// Null targets and numbers of zero or less show nothing.
		if( _go != null && number > 0 )
		{
			// unit grows by powers of ten until it is at least number. The chunk size is then
			// unit/5 when number exceeds unit/5, else unit/20. For example, 7 gives three panels
			// of 2 plus one of 1. 150 gives three panels of 50. 500 gives two of 200 plus one of
			// 100.
			int unit = 10;
			while( true )
			{
				if( number <= unit )
				{
					int n = number;

					// When the chunk size would be 0, as for numbers up to 2, setCount is 0 and
					// the whole number goes into one panel below.
					int set = ( n > (unit/5) ) ? 5 : 20;
					int setCount = unit / set;

					if( setCount > 0 )
					{
						int times = n / setCount;
						for( int j = 0; j < times; ++j )
						{
							AddRewardItemPanel( _go, _type, setCount, applyToHUD );
							n -= setCount;
						}
					}
					
					// The remainder left after the full chunks becomes one last smaller panel.
					if( n > 0 )	AddRewardItemPanel( _go, _type, n, applyToHUD );
			
					break;
				}
				unit *= 10;
			}
		}
	}

	// 상단 메뉴의 리소스와 레벨 표시를 갱신하고자 할 때 사용
	public static void RefreshTopMenu()
	{
		_main_top_Anchor top = GetTopMenu();
		if( top != null )
			top.Refresh();
	}
	
	public static _main_top_Anchor GetTopMenu()
	{
		// Returns null when no topmenu environment tag exists, and every caller here checks for
		// that.
		ObjectTag topmenu_tag = ObjectTag.Find( ObjectType.Environment, "topmenu" );
		if( topmenu_tag != null )
		{
			_main_top_Anchor top = topmenu_tag.GetComponent<_main_top_Anchor>();
			return top;
		}
		return null;
	}

	// 카메라 높이에 따라 구름을 표시할 지 결정를 체크함.
	// 캠이 고도가 높으면 구름을 보여준다.
	public static void CheckShowCloudsPanel()
	{
		// With the cloud option off, this changes nothing, so clouds already shown stay as they
		// are.
		if( PConf.Ins.Value.game_cloud )
		{
			float zoom = PConf.Ins.Value.bc_zoom_val;
			float minZoom = PConf.Ins.Value.bc_zoom_max + 235f; // Clouds(235)
			// For example, with bc_zoom_max 800, clouds appear once the zoom value reaches 1035.
			bool enabled = (zoom >= minZoom);
			ShowCloudsPanel( enabled );
		}
	}
	
	public static void ShowCloudsPanel( bool show )
	{
		ObjectTag clouds_tag = ObjectTag.Find( ObjectType.Environment, "clouds" );
		// Hiding when no clouds exist does nothing; showing creates them lazily the first time.
		if( clouds_tag != null )
		{
			GameObject clouds = clouds_tag.gameObject;
			UIHelper.SetActive( clouds, show );
			UIHelper.ShowByLayer( clouds, show );
		}
		else if( show )
		{
			CreateCloudsPanel();
		}
	}
	
	public static void CreateCloudsPanel()
	{
		GameObject parent = (GameObject)Resources.Load( "Prefabs/CloudsPanel" );
		GameObject cloud = (GameObject)Resources.Load( "Prefabs/Clouds" );
		
		// Bounds are reset before cloud positions are drawn from CloudsFlow.Bound below.
		CloudsFlow.Reset();

		GameObject cloud_panel = NGUITools.AddChild( WarcloudApp.UICam.mainObject, parent );
		cloud_panel.name = parent.name;
		
		Camera cam = WarcloudApp.UICam.mainObject.camera;
		// Centers the panel on the screen through the UI camera, then restores the prefab's own z
		// so its depth is unchanged.
		Vector3 coord = cam.ScreenToWorldPoint( new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 0f ) );
		cloud_panel.transform.position = coord;
		Vector3 parent_pos = cloud_panel.transform.localPosition;
		parent_pos.z = parent.transform.localPosition.z;
		cloud_panel.transform.localPosition = parent_pos;
		
		// Twenty clouds get random positions inside the bounds and a uniform random scale from 0.7
		// to 2.5.
		for( int i = 0; i < 20; i++ )
		{
			GameObject child = NGUITools.AddChild( cloud_panel, cloud );
			child.name = cloud.name + i;
			
			float pos_x = UnityEngine.Random.Range( CloudsFlow.Bound.xMin, CloudsFlow.Bound.xMax );
			float pos_y = UnityEngine.Random.Range( CloudsFlow.Bound.yMin, CloudsFlow.Bound.yMax );
			float scale = UnityEngine.Random.Range( 0.7f, 2.5f );
			
			Vector3 child_pos = new Vector3( pos_x, pos_y, 0f );
			Vector3 child_scale = new Vector3( scale, scale, 1f );
			
			child.transform.localPosition = child_pos;
			child.transform.localScale = child_scale;
		}
	}
	
	public static void AddUnitHealPanel( GameObject parent, ObjectTag unitTag, int amount, bool isInfantry )
	{
		// Placement follows AddRewardItemPanel, except the HUD offset is 120 instead of 180 and
		// the screen-center case keeps its z.
		bool IsTileParent = ( WarcloudApp.TilePanel != null );
		GameObject panel = IsTileParent ? WarcloudApp.TilePanel : WarcloudApp.BF.CoreScript.gameObject;
		GameObject UnitHealPanel = NGUITools.AddChild( panel, WarcloudApp.Common.UnitHealPanelPrefab );
		UnitHealPanel.name = "unit_heal_panel";
		
		if( parent.layer == LayerMask.NameToLayer( "Default" ) ||
		    parent.layer == LayerMask.NameToLayer( "null" ) )
		{
			Vector3 out_pos = Util.ConvertCenterScreenToMapPos( UnitHealPanel.transform );
			UnitHealPanel.transform.localPosition = out_pos;
		}
		else
		{
			Vector3 parent_pos = parent.transform.localPosition;
			if( IsTileParent )
			{
				parent_pos.y += WarcloudApp.TileHeight;		// 타일 상단으로 보낸다.
				parent_pos.z = -500f;
			}
			else
			{				
				parent_pos.y -= 120f;						// HUD좌표까지 가야함.
			}
			UnitHealPanel.transform.localPosition = parent_pos;
		}
		
		if( !IsTileParent )	// Parent가 Tile(MapObjectPanel, SubBuildingPanel...)이 아닌 오브젝트일 경우 * 타일의 각도를 따라가고 싶으면 주석문
		{
			// Instead of reparenting to the UI camera, non-tile panels are tilted 315 degrees
			// about x.
			UnitHealPanel.transform.localRotation = Quaternion.Euler( new Vector3( 315f, 0f, 0f ) );
		}
		
		// Infantry get the cure icon and other units the repair icon. The panel tracks the unit
		// through its tag name.
		string _type = isInfantry ? "icon_unit_cure" : "icon_repair";

		_moving_item_panel _mip = UnitHealPanel.GetComponent< _moving_item_panel >();
		_mip.SetIcon( _type, ObjectType.Unit, unitTag.tagName, amount );
	}
	
	public static void AddDefenseClearPanel( GameObject parent, ObjectTag unitTag, int amount, _moving_item_panel.ApplyHandler applyHandler )
	{
		// Same placement as AddUnitHealPanel, but the panel is tied to a PVP object and carries
		// the caller's apply handler.
		bool IsTileParent = ( WarcloudApp.TilePanel != null );
		GameObject panel = IsTileParent ? WarcloudApp.TilePanel : WarcloudApp.BF.CoreScript.gameObject;
		GameObject DefenseClearPanel = NGUITools.AddChild( panel, WarcloudApp.Common.DefenseClearPanelPrefab );
		DefenseClearPanel.name = "defense_clear_panel";
		
		if( parent.layer == LayerMask.NameToLayer( "Default" ) ||
		    parent.layer == LayerMask.NameToLayer( "null" ) )
		{
			Vector3 out_pos = Util.ConvertCenterScreenToMapPos( DefenseClearPanel.transform );
			DefenseClearPanel.transform.localPosition = out_pos;
		}
		else
		{
			Vector3 parent_pos = parent.transform.localPosition;
			if( IsTileParent )
			{
				parent_pos.y += WarcloudApp.TileHeight;		// 타일 상단으로 보낸다.
				parent_pos.z = -500f;
			}
			else
			{				
				parent_pos.y -= 120f;						// HUD좌표까지 가야함.
			}
			DefenseClearPanel.transform.localPosition = parent_pos;
		}
		
		if( !IsTileParent )	// Parent가 Tile(MapObjectPanel, SubBuildingPanel...)이 아닌 오브젝트일 경우 * 타일의 각도를 따라가고 싶으면 주석문
		{
			DefenseClearPanel.transform.localRotation = Quaternion.Euler( new Vector3( 315f, 0f, 0f ) );
		}
		
		string _type = "icon_tower";

		_moving_item_panel _mip = DefenseClearPanel.GetComponent< _moving_item_panel >();
		_mip.SetIcon( _type, ObjectType.PVP, unitTag.tagName, amount, applyHandler );
	}

	// 전투 기본값
	public static void ResetUnitSelected()
	{
		// Clears the selection flag on every unit the player owns.
		foreach( var u in Mode.Player.Units.VCollection )
			u.Selected = false;
	}

	public static bool IsMyUnit( string unit_type )
	{
		JsonUnitType jut;
		// Unknown unit types count as not mine.
		if( Mode.meta.unitTypes.TryGetValue(unit_type, out jut ) )
			return jut.nationality == Mode.abs_me.force.nationality;
		return false;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////////
	// etc 편의함수들
	public static bool IsScreenEdge()
	{
		return IsScreenEdge( 1, 1, 1 );
	}

	public static bool IsScreenEdge( float edgeScaleX, float edgeScaleTop, float edgeScaleBottom )
	{
		// The edge band is a tenth of the width and a sixth of the height, scaled per side. Unity
		// screen y starts at the bottom, so low y uses edgeScaleBottom. For example, on 1280x720
		// with scales 1, a touch at x 100 is within 128 and returns true.
		int ex = Screen.width/10;
		int ey = Screen.height/6;
		int x = (int)UICamera.lastTouchPosition.x;
		int y = (int)UICamera.lastTouchPosition.y;
		if( ( x <= ex * edgeScaleX || x >= ( Screen.width - ex * edgeScaleX ) )
		 || ( y <= ey * edgeScaleBottom || y >= ( Screen.height - ey * edgeScaleTop ) ) )
		{
			return true;
		}
		return false;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////////
	public static Vector2 GetScreenEdgeScrollValue( float deltaTime )
	{
		Vector2 v = Vector2.zero;
		float speed = 3f;
		float x = deltaTime * Screen.width * speed;
		float y = deltaTime * Screen.height * speed;
		
		Vector3 pos = Input.mousePosition;
		// Uses the sine of the mouse offset over 40% of the screen, negated so the view moves
		// opposite the mouse. At the right edge, sin(1.25) is about 0.95 of deltaTime × width × 3.
		v.x = -Mathf.Sin( ( pos.x-Screen.width/2 ) / ( Screen.width * 0.4f ) ) * x;
		v.y = -Mathf.Sin( ( Input.mousePosition.y-Screen.height/2 ) / ( Screen.height * 0.4f ) ) * y;
		
		// When one axis is exactly zero, the other axis is doubled so that movement along a single
		// axis isn't slower.
		if( v.x==0 ) v.y = v.y*2;
		else if( v.y==0 ) v.x = v.x*2;
		
		return v;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////
	public static void InitFloorTile()
	{
		// Objects are found by name, so they must exist in the scene before this runs. The tiles
		// start hidden.
		FloorLight = GameObject.Find( "FloorLight" );
		FloorTile = GameObject.Find( "FloorTile" );
		
		InitFloorTiles();

		HideFloorTile();
	}

	public static void ShowFloorTile()
	{
		// There is no null check here, unlike HideFloorTile, so InitFloorTile must have found both
		// objects.
		SetActiveRecursively( FloorLight, true );
		SetActiveRecursively( FloorTile, true );
	}
	
	public static void HideFloorTile()
	{
		// Each object is deactivated only when it is currently active.
		if( FloorLight != null && FloorLight.activeInHierarchy )
			SetActiveRecursively( FloorLight, false );
		
		if( FloorTile != null && FloorTile.activeInHierarchy )
		{
			SetActiveRecursively( FloorTile, false );
		}
	}
	
	private static void InitFloorTiles()
	{
		// Nine planes allow lattices of at most 3x3 in ResizeFloorTile.
		FloorTiles = new GameObject[]
		{
			GameObject.Find( "Plane1" ),
			GameObject.Find( "Plane2" ),
			GameObject.Find( "Plane3" ),
			GameObject.Find( "Plane4" ),
			GameObject.Find( "Plane5" ),
			GameObject.Find( "Plane6" ),
			GameObject.Find( "Plane7" ),
			GameObject.Find( "Plane8" ),
			GameObject.Find( "Plane9" ),
		};
		
		// Sprite ids are looked up once, on the first plane, while validTexture still holds a
		// negative value.
		if( validTexture < 0 )
		{
			tk2dSprite sprite = FloorTiles[0].GetComponent<tk2dSprite>();
			validTexture = sprite.GetSpriteIdByName( "build_tile_a" );
			invalidTexture = sprite.GetSpriteIdByName( "build_tile_d" );
		}
	}
	
	public static void ResizeFloorTile( int latticeSize )
	{
		// Y값이 바닥 이하 즉, Z값이  XY 평면보다 높이 올라와있다면 보이지 않는다..
		float yPos = -10000f;
		// Pushes the container far below the floor and resets it.
		FloorTile.transform.localPosition = new Vector3( 0, yPos, -64 ); 

		// All planes are hidden first, so planes beyond the new lattice stay hidden.
		foreach( GameObject tile in FloorTiles )
			tile.renderer.enabled = false;

		// 바닥을 0, 0번째 기준으로  64, 32 간격으로  latticeSize 크기 만큼 생성해준다.
		for( int i = 0; i < latticeSize; ++i )
		{
			for( int j = 0; j < latticeSize; ++j )
			{
				// Isometric layout. For example, latticeSize 2 puts tiles 0 to 3 at (0,0),
				// (-halfW,halfH), (halfW,halfH) and (0,2·halfH).
				int xPos = ( i - j ) * WarcloudApp.TileWidthHalf;
				int zPos = ( i + j ) * WarcloudApp.TileHeightHalf;

				// Tiles are indexed row-major, so latticeSize above 3 reads past the nine planes
				// and throws.
				GameObject tile = FloorTiles[ i * latticeSize + j ];
				if( tile != null )
				{
					tile.transform.localPosition = new Vector3( xPos, zPos, 0 );
					tk2dSprite sprite = tile.GetComponent<tk2dSprite>();
					if( sprite != null )
						sprite.spriteId = validTexture;

					tile.renderer.enabled = true;
				}
			}
		}
	}
	
	public static BuildingControl GetExistGround( Vector3 _pos, int buildingSize )
	{
		// 전체 v3에 대한 주변 타일 5x5 가능한 타일 유무를 검색
		// buildingSize보다 여유는 무조건 있도록 한다.
		MapHelper mapHelper = WarcloudApp.mapGroundHelper;
		// 인접 타일 개수만큼 v3 에 검색한다.
		Vector3 v3 = Util.GetBuildingTilePos( _pos );
		// Converts the position to a lattice cell on the ground map and reads the status of
		// buildingSize × buildingSize tiles around it.
		Vector3 lattice = Util.GetLattice( mapHelper, v3 );
		
		TilePosition[] posArr = mapHelper.GetPosStatus( lattice, buildingSize );
		
		// 한개라도 인접한 타일이 부쉬일 경우 false.
		int ground_key = posArr[0].status;
		// Every other tile must have a non-negative status equal to the first one. For example,
		// buildingSize 2 compares entries 1 to 3 with entry 0.
		for( int i = 1; i < (buildingSize*buildingSize); ++i )
		{
			if( posArr[i].status < 0 )
			{
				return null;
			}
			else if( ground_key != posArr[i].status )
			{
				return null;		// 모두가 연결된 상태가 아니다.
			}
		}
		
		// The shared status is used as the key of a player building, and that building's control
		// is returned.
		Building bo = Mode.Player.Buildings.LDict.Get( ground_key );
		if( bo != null )
		{
			return Util.GetBuildingControl( bo.gameObject );
		}
		
		return null;
	}
	
	public static Vector3 GetConstructStartPos( Building _building, Vector3 pos, int buildingSize )
	{
		// Refineries keep the requested position outside the map editor; inside the editor they
		// are snapped like other buildings.
		if( _building.Type.category_ == "refinery" && !DebugConfig.isMapEditor )
		{
			// 정유소는 플레이어 기지외에 설치 가능함.
			return pos;
		}
		
		if( Util.IsGround( _building.jvalue_ ) )
		{
			// 건물이 있어야할 곳에 기지가 존재해도 설치가 가능해야한다..
			return pos;
		}
		
		// All other buildings are snapped to an empty basecamp spot near pos, using the map helper
		// for that building.
		MapHelper mapHelper = Util.GetMapHelper( _building.jvalue_ );
		
		return Util.GetBasecampNearEmptyPos( mapHelper, pos, buildingSize );
	}
	
	
	public static Vector3 GetBasecampNearEmptyPos( MapHelper mapHelper, Vector3 pos, int buildingSize  )
	{
		// Passes 5 as the last argument, where CreateFlag passes 20.
		return GetBasecampNearEmptyPos( mapHelper, pos, buildingSize, 5 );
	}
}
