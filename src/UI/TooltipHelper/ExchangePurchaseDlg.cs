using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The basecamp's popup that buys missing resources with cash.
	/// </summary>
	public class ExchangePurchaseDlg : StaticBase<_tooltip_exchange_purchase>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.ExchangePurchase.GetComponent<_tooltip_exchange_purchase>();
		}

		public static void Show()
		{
			if( false == Enabled )
			{
				Initialize();
			}

			tooltip_.SetActive( true );
		}
	}
}
