/*
 * Three click handlers that forward button clicks to the owning _modal_medal_shop_Anchor, calling
 * MedalShopGet, MedalShopReset and Close respectively.
 */
using UnityEngine;
using System.Collections;
using UI;

public class _MedalShoppingGet : ClickHandler< _modal_medal_shop_Anchor>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.MedalShopGet();
		yield return null;
	}
}

public class _MedalShoppingReset : ClickHandler< _modal_medal_shop_Anchor>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.MedalShopReset();
		yield return null;
	}
}

public class _CloseMedalShoppingDialog : ClickHandler< _modal_medal_shop_Anchor>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.Close();
		yield return null;
	}
}
