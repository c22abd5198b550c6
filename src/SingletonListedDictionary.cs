/*
 * Gives ListedDictionary<string, TType> one lazily created instance per TType. Instance returns
 * the base type, so subclasses such as CombatGroupTypes and OperationTypes reach that base object
 * through it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingletonListedDictionary<TType> :
	ListedDictionary<string, TType>
{
    private static SingletonListedDictionary<TType>
		instance_ = null;

	static SingletonListedDictionary()
	{
	}

	public static SingletonListedDictionary<TType> Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new SingletonListedDictionary<TType>();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						Debug.Log("Fail to get Singleton Listed Dictionary Manager Instance");
			}
			return instance_;
		}
	}
}
