using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The basecamp's one unit information dialog, shown for a unit on the map or picked from the
	/// upgrade list.
	/// </summary>
	public class UnitInfoDialog : StaticBase<_dialog_unit_info_anchor>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.UnitInfoDialog.GetComponent<_dialog_unit_info_anchor>();
		}

		static void Open( GameObject _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}

			tooltip_.SetActive( true );
			tooltip_.Parent = _owner;
		}

		public static void Show( UnitControl _owner )
		{
			Open( _owner.gameObject );
			tooltip_.Refresh( _owner );
		}

		/// <summary>
		/// Opens with the bonus choice of a unit that has levelled up.
		/// </summary>
		public static void ShowForLevelUp( UnitControl _owner )
		{
			Open( _owner.gameObject );
			tooltip_.RefreshForLevelUp( _owner, _owner.unit.unit_ );
		}

		/// <summary>
		/// The bonus choice needs the unit on the map, so it is looked up by its tag; a unit that is
		/// not on the map is only shown.
		/// </summary>
		public static void ShowForLevelUpFromUpgradeDialog( Unit _unit )
		{
			GameObject go = TagUtil.FindUnit( _unit.jvalue_ );
			UnitControl uc = ( go != null ) ? go.GetComponent<UnitControl>() : null;
			if( uc != null )
			{
				Open( go );
				tooltip_.RefreshForLevelUp( uc, _unit );
			}
			else
			{
				Open( null );
				tooltip_.Refresh( _unit );
			}
		}

		/// <summary>
		/// Shows again what changed of the unit the open dialog is for.
		/// </summary>
		public static void Refresh()
		{
			if( Enabled && tooltip_.gameObject.activeInHierarchy && tooltip_.Parent != null )
			{
				UnitControl uc = tooltip_.Parent.GetComponent<UnitControl>();
				if( uc != null )
				{
					tooltip_.Refresh( uc );
				}
			}
		}
	}
}
