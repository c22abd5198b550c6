/*
 * An ordered dictionary: dict_ answers lookups by key, while list_ keeps the keys in insertion
 * order for At and Keys. Add, Remove and Clear change both together. A lookup that misses returns
 * default(TValue).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ListedDictionary<TKey, TValue>
{
	List<TKey>					list_;
	Dictionary<TKey, TValue>	dict_;
	TValue						nullval_ = default(TValue);

	public ListedDictionary()
	{
		list_ = new List<TKey>();
		dict_ = new Dictionary<TKey, TValue>();
	}

	public int Count
	{
		get { return list_.Count; }
	}

	public bool Empty()
	{
		return (dict_.Count > 0)? false : true;
	}

	public bool Exist( TKey _k )
	{
		TValue v;
		return dict_.TryGetValue(_k, out v);
	}

	public TValue Get( TKey _k )
	{
		TValue t;
		if(dict_.TryGetValue(_k, out t))
			return dict_[_k];

		return nullval_;
	}

    public TValue At(int _i)
	{
		if(0 <= _i && _i < list_.Count)
			return dict_[list_[_i]];

		return nullval_;
	}

	public void Add( TKey _k, TValue _v )
	{
		// Dictionary.Add throws on a duplicate key before list_ is touched, so the two stay in
		// step.
		dict_.Add(_k, _v);
		list_.Add(_k);
	}

	public void Remove( TKey _k )
	{
		dict_.Remove(_k);
		list_.Remove(_k);
	}

	public void Replace( TKey _k, TValue _v )
	{
		// Only dict_ is written. An existing key keeps its position, but a new key is found by Get
		// and Exist and not by At, Keys or Count.
		dict_[_k] = _v;
	}

	public void Clear()
	{
		dict_.Clear();
		list_.Clear();
		dict_ = null;
		list_ = null;
		
		list_ = new List<TKey>();
		dict_ = new Dictionary<TKey, TValue>();
	}

    public List<TKey> Keys()
    {
		// Returns the live list, not a copy; a list taken before Clear is the old one, now
		// emptied.
		return list_;
	}
    
    public Dictionary<TKey, TValue>.ValueCollection ValueCollection
    {
		get{ return dict_.Values; }
	}
}
