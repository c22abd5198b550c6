using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The popup that asks whether to open a covered area of the basecamp.
	/// </summary>
	public class MapExpand : StaticBase<_dialog_map_expand>
	{
		public static void Initialize()
		{
			tooltip_ = WarcloudApp.BC.SH.MapExpand.GetComponent<_dialog_map_expand>();
		}

		public static void Show( MapExpandCover _owner )
		{
			if( false == Enabled )
			{
				Initialize();
			}

			tooltip_.SetActive( true );
			tooltip_.Parent = _owner.gameObject;

			tooltip_.AdjustPositionTop( WarcloudApp.BC.Cameras.mainCamera );
			tooltip_.SetArea( _owner );
		}
	}
}
