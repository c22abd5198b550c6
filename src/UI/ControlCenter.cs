using System.Collections.Generic;

using UnityEngine;

namespace UI
{
	public class ControlCenter
	{	
		/// <summary>
		/// Open tooltips; the list is cleared once any click outside them closes them all.
		/// </summary>
		static List< GameObject > mTooltips = new List< GameObject >();

		/// <summary>
		/// Fits the aspect ratio of NGUI sprite to match it's original size.
		/// </summary>
		/// <param name="_ui">Ui.</param>
		public static void FitAspectRatio( UISprite _ui )
		{
			// Keeps the larger axis of the current scale and shrinks the other to the sprite's
			// width:height ratio, for example a 50x100 sprite at scale 80 becomes 40x80.
			float height, width;
			height = _ui.transform.localScale.y;
			width = 0;
			if( _ui.transform.localScale.y < _ui.transform.localScale.x )
			{
				height = _ui.transform.localScale.x;
			}

			if( _ui.GetAtlasSprite().outer.width < _ui.GetAtlasSprite().outer.height )
			{
				width = height * _ui.GetAtlasSprite().outer.width / _ui.GetAtlasSprite().outer.height;
				_ui.transform.localScale = new Vector3( width, height, 0 );
			}
			else
			{
				width = height * _ui.GetAtlasSprite().outer.height / _ui.GetAtlasSprite().outer.width;
				_ui.transform.localScale = new Vector3( height, width, 0 );
			}
		}

		public static void RegisterTooltip( GameObject _tooltip )
		{
			mTooltips.Add( _tooltip );
		}

		/// <summary>
		/// A click on a tooltip or one of its direct children keeps all tooltips open; deeper
		/// descendants do not count.
		/// </summary>
		public static void CheckTooltip( GameObject _clicked )
		{
			if( mTooltips.Count == 0 )
				return;

			foreach( GameObject tooltip in mTooltips )
			{
				if( tooltip == _clicked )
					return;

				for( int i=0; i < tooltip.transform.childCount; ++i )
				{
					Transform child = tooltip.transform.GetChild( i );
					if( child.gameObject == _clicked )
						return;
				}
			}

			foreach( GameObject tooltip in mTooltips )
			{
				NGUITools.SetActive( tooltip, false );
			}

            // Also clears the selected tile, but only while building selection is allowed.
            if (WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.SelectBuilding))
            {
                Util.HideSelectTile();
            }
            

			mTooltips.Clear();
        }

		public static void SetLayerRecursively( Transform _tr, LayerMask _mask )
		{
			_tr.gameObject.layer = (int)_mask;
			for( int i=0; i<_tr.childCount; ++i )
			{
				Transform child = _tr.GetChild( i );
				SetLayerRecursively( child, _mask );
			}
		}

		/// <summary>
		/// Adjust the scale of NGUI widget to be automatically scaled by Reference Scale (python).
		/// NGUI widget destroys its size by its parent's sizes and also destroys th local scale.
		/// To solve this, I add this function.
		/// </summary>
		/// <returns>Ngui widget</returns>
		/// <param name="_go">Ngui widget to be readjusted scale.</param>
		public static void AdjustNGUIWidget( GameObject _go )
		{
			Vector3 parentScale = Vector3.one;
			if( _go.transform.parent != null )
			{
				parentScale = _go.transform.parent.gameObject.transform.lossyScale;
			}

			// Divides by the parent's world scale so the widget
			// comes out at 1.4 in world terms.
			_go.transform.localScale = new Vector3( 1.4f / parentScale.x,
													1.4f / parentScale.y,
													1.4f / parentScale.z );
		}

		/// <summary>
		/// 3D object or panel widget (NGUI widget) can be added into this project. This function automatically adjust scale.
		/// </summary>
		/// <returns>added 3D object</returns>
		/// <param name="_addfunc">Add prefab function</param>
		/// <param name="_parent">specified parent controller.</param>
		/// <param name="_prefab">Prefab to be loaded.</param>
		/// <param name="_name">Name.</param>
		public static GameObject CreateNGUIWidget( ScriptBase.Del_AddPrefab _addfunc, GameObject _parent,
												   GameObject _prefab, string _name )
		{
			GameObject obj = _addfunc( _parent, _prefab, _name );
			// Widgets are put on the "sky" layer before their scale is adjusted.
			NGUITools.SetLayer( obj, LayerMask.NameToLayer( "sky" ) );
			AdjustNGUIWidget( obj );
			return obj;
		}
    }
}
