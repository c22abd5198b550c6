/*
 * A list with one lazily created shared instance per TType, plus a bounds-checked At.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SingletonList< TType > : List< TType >
{
    private static SingletonList< TType> instance_;

    private TType nullval_ = default(TType);
    
	static SingletonList()
	{
	}

	public static SingletonList< TType> Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new SingletonList< TType>();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						Debug.Log("Fail to get Singleton List Manager Instance");
			}
			return instance_;
		}
	}
	public TType At(int _i)
	{
		// An index that is negative or too large returns default(TType), which is null for
		// reference types, instead of throwing.
		if(0 <= _i && _i < this.Count)
			return this[_i];
		
		return nullval_;
	}
}
