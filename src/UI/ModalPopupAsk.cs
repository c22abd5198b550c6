using UnityEngine;

namespace UI
{
	/// <summary>
	/// Base of the yes/no popups shown for a building or unit. Answering hides the popup and puts the
	/// basecamp back in its normal state; a CloseDialog message closes it the same way.
	/// </summary>
	public abstract class ModalPopupAsk : GameObjectTooltipBase
	{
		void Update()
		{
			OnUpdate();
		}

		protected abstract void OnUpdate();

		protected virtual void HideTooltip()
		{
			SetActive( false );

			WarcloudApp.Main.Script.uiState.SetState( UIState.State.Normal );
		}

		protected virtual void CloseDialog()
		{
			HideTooltip();
		}

		/// <summary>
		/// A hidden popup belongs to no owner any more.
		/// </summary>
		protected virtual void OnDisable()
		{
			Parent = null;
		}
	}
}
