/*
 * Gives each building its own balloon for finished work. Alloc takes an instance from a shared
 * pool, or makes and adds one when the pool gives none; Show builds the panel and pins it above
 * the building; Free hides it before handing it back.
 */
using UnityEngine;
using System.Collections;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The balloon over a building whose work is done and waits to be collected.
	/// </summary>
	public class BuildComplete : DynamicBase<_tooltip_build_complete>
	{
		private static ObjectPool mPool = new ObjectPool();

		public static BuildComplete Alloc()
		{
			BuildComplete obj = mPool.Alloc() as BuildComplete;
			if ( obj == null )
			{
				obj = new BuildComplete();
				mPool.Add( obj );
			}
			return obj;
		}

		public void Free()
		{
			Hide();
			mPool.Free( this );
		}

		protected override IEnumerator CO_Show( BuildingControl _owner )
		{
			// The panel is made once per instance, so a pooled instance shown again reuses its
			// self_.
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_build_complete( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_build_complete>();
			}

			// GetComponent may find no balloon script, and then nothing is shown.
			if ( tooltip_ != null )
			{
				tooltip_.SetActive( true );
				tooltip_.Parent = _owner.gameObject;
				tooltip_.AdjustPositionSpriteTop( WarcloudApp.BC.Cameras.mainCamera );
				tooltip_.SetBuilding( _owner );
			}

			yield return null;
		}
	}
}
