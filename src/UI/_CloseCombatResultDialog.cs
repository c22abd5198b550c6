/*
 * A click handler that closes the combat result dialog by starting the owner's CO_CloseCombat
 * coroutine. It does this only when combat completion isn't pending and no adHandler is assigned.
 */
using System;
using System.Collections;

namespace UI
{
	public class _CloseCombatResultDialog : ClickHandler<CombatResultDialogBase>
	{
		public AdvertiseHandler		adHandler;

		protected override IEnumerator OnClickTarget()
		{
			if (UT.CombatNetworkHelper.isWaitingsCompleteCombat)
				yield break;

			if (!adHandler)
			{
				Util.StartCoroutine(CloseCombat(false));
			}

			yield return null;
		}

		public IEnumerator CloseCombat(bool ad_shown)
		{
			try
			{
				StartCoroutine(Owner.CO_CloseCombat());
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning(e);
			}

			yield return null;
		}
	}
}
