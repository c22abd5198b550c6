using UnityEngine;

namespace UI
{
	/// <summary>
	/// Base of the panels shown for a scene object, their Parent: balloons over buildings and
	/// units, and the popups that ask about them. Parent only names the owner; the panel stays where
	/// it was made and the AdjustPosition calls move it over the owner.
	/// </summary>
	public class GameObjectTooltipBase : ScriptBase
	{
		public GameObject Parent { get; set; }

		Transform mTransform;

		protected Transform myTransform
		{
			get
			{
				if( mTransform == null )
				{
					mTransform = transform;
				}
				return mTransform;
			}
		}

		public void SetActive( bool _state )
		{
			UIHelper.SetActive( gameObject, _state );
		}

		/// <summary>
		/// Places the panel over its Parent. A panel under the UI camera goes to the Parent's place
		/// on screen, as the given camera sees it, and keeps its own depth; a panel in the Parent's
		/// world stands 400 in front of it, as Util.AdjustPositionSpriteTop places them.
		/// </summary>
		public void AdjustPositionTop( Camera _camera )
		{
			Vector3 pos = Parent.transform.position;
			UICamera ui = NGUITools.FindInParents< UICamera >( gameObject );
			if( ui != null && ui.camera != null )
			{
				Vector3 screen = _camera.WorldToScreenPoint( pos );
				screen.z = ui.camera.WorldToScreenPoint( myTransform.position ).z;
				pos = ui.camera.ScreenToWorldPoint( screen );
			}
			else
			{
				pos.z -= 400.0f;
			}
			myTransform.position = pos;
		}

		public void AdjustPositionSpriteTop( Camera _camera )
		{
			AdjustPositionSpriteTopEx( _camera, 0.0f );
		}

		/// <summary>
		/// Places the panel above the top of its Parent's tk2d sprite, raised by _adjustY; these
		/// panels share the world of the camera, so no mapping is needed.
		/// </summary>
		public void AdjustPositionSpriteTopEx( Camera _camera, float _adjustY )
		{
			Util.AdjustPositionSpriteTop( gameObject, Parent, _adjustY );
		}
	}
}
