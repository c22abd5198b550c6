/*
 * An int-keyed dictionary with one lazily created shared instance per TType.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingletonIntKeyDictionary<TType> : Dictionary<int, TType>
{
	private static SingletonIntKeyDictionary<TType> instance_ = null;
	
	static SingletonIntKeyDictionary()
	{
	}
	
	public static SingletonIntKeyDictionary<TType> Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new SingletonIntKeyDictionary<TType>();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						Debug.Log("Fail to get Singleton Int Key Dictionary Manager Instance");
			}
			return instance_;
		}
	}
	
	public TType Get( int _key )
	{
		// Uses the indexer, so a missing key throws KeyNotFoundException; check with Exist first
		// when unsure.
		return this[_key];
	}
	
	public bool Exist( int _key )
	{
		TType t;
		return TryGetValue(_key, out t);
	}
	
	public void Replace( int _key, TType _t )
	{
		// Adds the key, or overwrites its value if it is already present.
		this[_key] = _t;
	}
}
