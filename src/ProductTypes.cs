/*
 * Keeps one list of product types, built from Mode.meta.productTypes on the first Instance read.
 * Types whose version is not available are skipped. Each product's items are copied, and its kind_
 * is derived from those items. ClearAllTexture releases all cached textures at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ProductTypes
{
	private static ProductTypes
        instance_ = null;
	private List<ProductType>
		list_;

    public ProductTypes()
	{
		list_ = new List<ProductType>();
		LoadJson();
	}

	static public ProductTypes Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new ProductTypes();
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

	public void Clear()
	{
		if(list_ != null)
			list_.Clear();
	}

	public void ClearAllTexture()
	{
		for (int i = 0; i < list_.Count; ++i)
			list_[i].ClearTexture();
		// Dropping the cached references first lets UnloadUnusedAssets free those textures; each
		// one reloads on its next Texture read.
		Resources.UnloadUnusedAssets();
	}

	public ProductType At(int _idx)
	{
		if (_idx < 0)
			return null;
		
		if (_idx < list_.Count)
			return list_[_idx];
		
		return null;
	}

	public ProductType GetById(string _uid)
	{
		if (string.Empty == _uid)
			return null;

		for (int i = 0; i < list_.Count; ++i)
		{
			if (_uid == list_[i].id_)
				return list_[i];
		}
		
		return null;
	}

	public void LoadJson() ////load from meta datas, productType
	{
		System.Collections.Generic.SortedDictionary<string, JsonProductType> productTypes = Mode.meta.productTypes;
		foreach (JsonProductType jpt in productTypes.Values)
		{
			if(Metadata.isAvailableVersion(jpt.version)==false) continue;
			ProductType pt = new ProductType();
            pt.id_ = jpt.id;
            pt.name_ = jpt.name;
            pt.image_ = jpt.sprite;
            pt.description_ = jpt.description;
            pt.cash_ = jpt.cash;
            pt.coin_ = jpt.coin;
            pt.disabled_ = jpt.disabled;
			pt.reqlevel_ = jpt.req_level;
			pt.jvalue_ = jpt;

			foreach (JsonGenericItem item in jpt.items)
			{
				// Each item is copied into a new JsonGenericItem, so changes to Items leave the
				// metadata untouched.
				JsonGenericItem ji = new JsonGenericItem();
				ji.count = item.count;
				ji.id = item.id;
				ji.kind = item.kind;
				pt.Items.Add(ji);
				// Each matching item overwrites kind_, so the last match wins. A game item type id
				// sets "GameItemType"; otherwise a unit type id sets "UnitType"; with no match at
				// all kind_ stays null. Reading GameItemTypes.Instance here loads that list first
				// if it has not been built yet.
				if (GameItemTypes.Instance.GetById(item.id) != null)
				{
					pt.kind_ = "GameItemType";
				}
				else if (UnitTypes.Instance.LDict.Get(item.id) != null)
				{
					pt.kind_ = "UnitType";
				}
			}
			list_.Add(pt);
		}
	}
}
