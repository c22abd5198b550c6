/*
 * Keeps one list of game item types, built from Mode.meta.gameItemTypes when Instance is first
 * read. Entries are looked up by index or by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameItemTypes
{
	private static GameItemTypes
    instance_ = null;
	private List<GameItemType>
    list_;
	public GameItemTypes()
	{
		list_ = new List<GameItemType>();
		LoadJson();
	}

	static public GameItemTypes Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new GameItemTypes();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						UnityEngine.Debug.Log("Fail to get Product Types Instance");
			}
			return instance_;
		}
	}

	public int Count
	{
		get { return list_.Count; }
	}

	/// <summary>
	/// Empties the list without reloading it, so Count stays 0 until LoadJson runs again.
	/// </summary>
	public void Clear()
	{
		if(list_ != null)
			list_.Clear();
	}

    public GameItemType At(int _idx)
	{
		if (_idx < 0)
			return null;
		
		if (_idx < list_.Count)
			return list_[_idx];
		
		return null;
	}

	public GameItemType GetById( string _id )
	{
        // List.Find returns the first item whose id matches, or null when none does.
        var item = list_.Find(_o => (_o.id_ == _id));
        return item != null ? item : null;
	}

	public void LoadJson()
	{
		// Fills id, name, image, category and arg only, so kind_ and filter_ stay null. A second
		// call appends a second copy of every entry.
		foreach (JsonGameItemType jgit in Mode.meta.gameItemTypes.Values)
		{
			GameItemType git = new GameItemType();
            git.jvalue_ = jgit;
            git.id_ = jgit.id;
            git.name_ = jgit.name;
            git.image_ = jgit.sprite;
            git.category_ = jgit.category;
            git.arg_ = jgit.arg;
            list_.Add(git);

        }
    }
}
