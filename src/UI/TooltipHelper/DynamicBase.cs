using UnityEngine;
using System.Collections;

namespace UI.TooltipHelper
{
	/// <summary>
	/// A balloon of its own for each owner that shows one, unlike the one shared panel of
	/// StaticBase. The derived classes pool their instances, and an instance keeps its panel,
	/// self_, between shows; Show runs the derived CO_Show, whose work up to its first yield is done
	/// before Show returns.
	/// </summary>
	public class DynamicBase<T> where T : GameObjectTooltipBase
	{
		protected GameObject self_ = null;
		protected T tooltip_ = null;

		public T Tooltip { get { return tooltip_; } }

		/// <summary>
		/// True while the panel is shown.
		/// </summary>
		public bool Enabled
		{
			get { return null != tooltip_ && tooltip_.gameObject.activeInHierarchy; }
		}

		public void Show( BuildingControl _owner )
		{
			Util.StartCoroutine( CO_Show( _owner ) );
		}

		public void Show( UnitControl _owner )
		{
			Util.StartCoroutine( CO_Show( _owner ) );
		}

		public void Show( Vector3 _pos )
		{
			Util.StartCoroutine( CO_Show( _pos ) );
		}

		/// <summary>
		/// The panel is kept for the next show, owned by nobody.
		/// </summary>
		public void Hide()
		{
			if( Enabled )
			{
				tooltip_.SetActive( false );
				tooltip_.Parent = null;
			}
		}

		// A balloon answers only the owners it is made for; the others show nothing.
		protected virtual IEnumerator CO_Show( BuildingControl _owner )
		{
			yield break;
		}

		protected virtual IEnumerator CO_Show( UnitControl _owner )
		{
			yield break;
		}

		protected virtual IEnumerator CO_Show( Vector3 _pos )
		{
			yield break;
		}
	}
}
