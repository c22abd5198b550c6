using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The help line in the middle of the basecamp screen; see CenterHelp.
	/// </summary>
	public class BCCenterHelp
	{
		public static void Show( string _key )
		{
			Show( _key, 0.0f );
		}

		/// <summary>
		/// A time above 0 hides the line after that many seconds.
		/// </summary>
		public static void Show( string _key, float _time )
		{
			CenterHelp.ShowPanel( WarcloudApp.BC.SH.CenterHelp, LangConf.GetText( _key ), _time );
		}

		public static void Hide()
		{
			CenterHelp.HidePanel( WarcloudApp.BC.SH.CenterHelp );
		}
	}
}
