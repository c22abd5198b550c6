/*
 * Keeps a pool of progress balloons, one per building showing one. Alloc reuses a pooled instance
 * or makes and adds a new one, CO_Show creates the panel on first use, then parents it to the
 * building and fills it, and Free hides it before pooling.
 */
using UnityEngine;
using System.Collections;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The progress balloon over a building while it builds, upgrades or makes something.
	/// </summary>
	public class BuildProgress : DynamicBase<_tooltip_build_progress>
	{
		private static ObjectPool mPool = new ObjectPool();

		public static BuildProgress Alloc()
		{
			BuildProgress obj = mPool.Alloc() as BuildProgress;
			if ( obj == null )
			{
				obj = new BuildProgress();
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
			// A panel made earlier is kept, so only the first show creates it.
			if ( !Enabled && self_ == null )
			{
				self_ = WarcloudApp.Main.Script.Create_tooltip_build_progress( WarcloudApp.Main.ToolTipObject );
				tooltip_ = self_.GetComponent<_tooltip_build_progress>();
			}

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
