/*
 * A string-keyed dictionary with one lazily created instance per TType. Combats, CombatTypes and
 * Operations read it through the inherited Instance, which holds a base-class object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingletonStringKeyDictionary<TType> : Dictionary<string, TType>
{
	private static SingletonStringKeyDictionary<TType> instance_ = null;

	static SingletonStringKeyDictionary()
	{
	}

	public static SingletonStringKeyDictionary<TType> Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new SingletonStringKeyDictionary<TType>();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						Debug.Log("Fail to get Singleton String Key Dictionary Manager Instance");
			}
			return instance_;
		}
	}
	
	public TType Get( string _s )
	{
		// Indexer lookup, so a missing key throws KeyNotFoundException, unlike
		// ListedDictionary.Get, which returns default.
		return this[_s];
	}
	
	public bool Exist( string _k )
	{
		TType t;
		return TryGetValue(_k, out t);
	}

	public void Replace( string _k, TType _t )
	{
		this[_k] = _t;
	}
}
