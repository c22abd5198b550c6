/*
 * Keeps one list of tactic types, built from Mode.meta.tacticTypes on the first Instance read.
 * Each starts with unlocked false, and the static Reset sets it back to false for all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TacticTypes
{
	private static TacticTypes
		instance_ = null;
	
	private List<TacticType>
		list_;
	
	public TacticTypes()
	{
		list_ = new List<TacticType>();
		LoadJson();
	}
	
	static public TacticTypes Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new TacticTypes();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						UnityEngine.Debug.Log("Fail to get Order Type Manager Instance");
			}
			return instance_;
		}
	}

	public int Count
	{
		get { return list_.Count; }
	}
	
	public void Clear()
	{
		if(list_ != null)
			list_.Clear();
	}
	
	public TacticType At(int _idx)
	{
		if (_idx < 0)
			return null;
		
		if (_idx < list_.Count)
			return list_[_idx];
		
		return null;
	}
	
	public TacticType GetById( string _id )
	{
        // Returns the first tactic with this id, or null; a later entry with the same id is never
        // returned.
        var item = list_.Find(_o => (_o.id_ == _id));
        return item != null ? item : null;
	}

	public static void Reset()
	{
		// Does nothing if Instance was never read, so it never triggers loading.
		if (instance_ != null)
		{
			foreach (TacticType tt in instance_.list_)
			{
				tt.Reset();
			}
		}
	}

	public void LoadJson()
	{
		foreach (JsonTacticType jtt in Mode.meta.tacticTypes.Values)
		{
			TacticType tt = new TacticType();
			tt.jvalue_ = jtt;
			tt.id_ = jtt.id;
			list_.Add(tt);            
		}
    }

	public void AddTacticForDebug(JsonTacticType jtt)
	{
		// Appends without checking whether the id already exists.
		TacticType tt = new TacticType();
		tt.jvalue_ = jtt;
		tt.id_ = jtt.id;
		list_.Add(tt);
	}
}
