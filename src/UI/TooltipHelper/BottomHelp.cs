using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The help line at the bottom of the battlefield screen, shown while the player picks where a
	/// unit moves or where a tactic lands; see CenterHelp.
	/// </summary>
	public class BottomHelp
	{
		/// <summary>
		/// _on tells whether the mode the help is about is on; the panel's checkbox shows it.
		/// </summary>
		public static void Show( string _key, bool _on )
		{
			GameObject panel = WarcloudApp.BF.SH.BottomHelp;
			CenterHelp.ShowPanel( panel, LangConf.GetText( _key ), 0.0f );
			foreach( UICheckbox check in panel.GetComponentsInChildren<UICheckbox>( true ) )
			{
				check.isChecked = _on;
			}
		}

		public static void Hide()
		{
			CenterHelp.HidePanel( WarcloudApp.BF.SH.BottomHelp );
		}
	}
}
