using UnityEngine;
using System.Collections;

namespace UI
{
	/// <summary>
	/// A list button that opens its owner dialog's tooltip by a click; a second click while that
	/// tooltip is open over the button hides it again.
	/// </summary>
	public abstract class ClickTooltipHandler<T> : MonoBehaviour where T : DialogHandlerBase
	{
		protected T owner_;

		public void SetOwner( T _owner )
		{
			owner_ = _owner;
		}

		public T Owner
		{
			get { return owner_; }
		}

		void OnClick()
		{
			GameObject tooltip = owner_.tooltip;
			if( tooltip != null && tooltip.activeInHierarchy && owner_.RemoveTooltip( gameObject ) )
			{
				return;
			}
			Util.StartCoroutine( OnClickTarget() );
		}

		protected abstract IEnumerator OnClickTarget();

		/// <summary>
		/// Adds the handler and sets its owner in one step, so the owner is set before the first
		/// click.
		/// </summary>
		public static TSCRIPT AttachScript<TSCRIPT>( GameObject _go, T _owner )
			where TSCRIPT : ClickTooltipHandler<T>
		{
			TSCRIPT script = _go.AddComponent<TSCRIPT>();
			script.SetOwner( _owner );
			return script;
		}
	}
}
