using UnityEngine;
using System.Collections.Generic;

namespace UI
{
	/// <summary>
	/// Base of the scripts that build their screens from prefabs: every object made with AddPrefab
	/// is kept in Prefabs until ClearPrefabs destroys them all.
	/// </summary>
	public class ScriptBase : MonoBehaviour
	{
		public delegate GameObject Del_AddPrefab( GameObject _parent, GameObject _prefab, string _name );

		/// <summary>
		/// Null until the first AddPrefab.
		/// </summary>
		protected List< GameObject > Prefabs = null;

		/// <summary>
		/// A copy of the prefab under the parent, at its origin.
		/// </summary>
		public GameObject AddPrefab( GameObject _parent, GameObject _prefab, string _name )
		{
			GameObject go = NGUITools.AddChild( _parent, _prefab );
			go.name = _name;
			Keep( go );
			return go;
		}

		/// <summary>
		/// A copy of the prefab at the top of the scene, where the prefab places it.
		/// </summary>
		public GameObject AddPrefab( GameObject _prefab, string _name )
		{
			GameObject go = Instantiate( _prefab ) as GameObject;
			go.name = _name;
			Keep( go );
			return go;
		}

		void Keep( GameObject _go )
		{
			if( Prefabs == null )
			{
				Prefabs = new List< GameObject >();
			}
			Prefabs.Add( _go );
		}

		/// <summary>
		/// Destroys what AddPrefab made and is still there.
		/// </summary>
		public void ClearPrefabs()
		{
			if( Prefabs == null )
			{
				return;
			}

			foreach( GameObject go in Prefabs )
			{
				if( go != null )
				{
					NGUITools.Destroy( go );
				}
			}
			Prefabs.Clear();
		}
	}
}
