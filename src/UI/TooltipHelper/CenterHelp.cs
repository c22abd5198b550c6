using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The help line in the middle of the battlefield screen. Show takes a text key, ShowText the
	/// text itself; with a time the line hides itself after that many seconds, unless something
	/// else has been shown on it since. BCCenterHelp and BottomHelp use the same panel code.
	/// </summary>
	public class CenterHelp
	{
		// How often each panel has been shown, so that a timed hide skips a panel shown again.
		static Dictionary<GameObject, int> mShowCount = new Dictionary<GameObject, int>();

		public static void Show( string _key )
		{
			ShowText( LangConf.GetText( _key ) );
		}

		public static void ShowText( string _text )
		{
			ShowPanel( WarcloudApp.BF.SH.CenterHelp, _text, 0.0f );
		}

		public static void ShowText( string _text, float _time )
		{
			ShowPanel( WarcloudApp.BF.SH.CenterHelp, _text, _time );
		}

		public static void Hide()
		{
			HidePanel( WarcloudApp.BF.SH.CenterHelp );
		}

		/// <summary>
		/// Shows the text on the panel's label; a time of 0 keeps it until hidden.
		/// </summary>
		internal static void ShowPanel( GameObject _panel, string _text, float _time )
		{
			NGUITools.SetActive( _panel, true );
			UILabel[] labels = _panel.GetComponentsInChildren<UILabel>( true );
			if( labels.Length > 0 )
			{
				labels[0].text = _text;
			}

			int count;
			mShowCount.TryGetValue( _panel, out count );
			mShowCount[_panel] = ++count;
			if( _time > 0.0f )
			{
				Util.StartCoroutine( CO_HideAfter( _panel, count, _time ) );
			}
		}

		internal static void HidePanel( GameObject _panel )
		{
			if( _panel != null )
			{
				NGUITools.SetActive( _panel, false );
			}
		}

		static IEnumerator CO_HideAfter( GameObject _panel, int _count, float _time )
		{
			yield return new WaitForSeconds( _time );

			int count;
			if( mShowCount.TryGetValue( _panel, out count ) && count == _count )
			{
				HidePanel( _panel );
			}
		}
	}
}
