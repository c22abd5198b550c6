using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The battlefield's popup that buys missing resources with cash.
	/// </summary>
	public class ExchangePurchaseDlgInBattle : StaticBase<_tooltip_exchange_purchase>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BF.SH.ExchangePurchase.GetComponent<_tooltip_exchange_purchase>();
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
