/*
 * Builds the product categories once, on the first Instance read, from
 * Mode.meta.productCategories. For each category it keeps only the product ids whose product type
 * exists and whose version is available. While loading, it also records the ids of GameItemType
 * items found in enabled products. Those ids go into a static set that IsOnSale checks.
 */
using System.Collections.Generic;

public class ProductCategory
{
	public LinkSS		Link;
	public string		Kind;
	public string		Name;
	public List<string> Products;

	public ProductCategory()
	{
		Link		= new LinkSS();
		Products	= new List<string>();
	}
}

public class ProductCategories
{
	private static ProductCategories
		instance_					= null;
	/// <summary>
	/// Static, so it is shared by every ProductCategories instance; only LoadJson adds to it.
	/// </summary>
	private static System.Collections.Generic.HashSet<string> gameItemTypesOnSale = new System.Collections.Generic.HashSet<string>();

	public  List<ProductCategory>
		list_;

	public ProductCategories()
	{
		list_ = new List<ProductCategory>();
		LoadJson();
	}

	static public ProductCategories Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new ProductCategories();
				if (instance_ == null)
					if (DebugHelper.enableLog)
						UnityEngine.Debug.Log("Fail to get Product Categories Instance");
			}
			return instance_;
		}
	}

	public int Count
	{
		get { return list_.Count; }
	}
	
	public ProductCategory At(int _idx)
	{
		if (_idx < 0)
			return null;
		
		if (_idx < list_.Count)
			return list_[_idx];
		
		return null;
	}

	public ProductCategory GetById(string _uid)
	{
		// An empty id returns null at once; otherwise the first category whose Link.id_ matches is
		// returned.
		if (string.Empty == _uid)
			return null;
		
		for (int i = 0; i < list_.Count; ++i)
		{
			if (_uid == list_[i].Link.id_)
				return list_[i];
		}
		
		return null;
	}

	public ProductCategory GetByKey(string _ukey)
	{
		if (string.Empty == _ukey)
			return null;
		
		for (int i = 0; i < list_.Count; ++i)
		{
			if (_ukey == list_[i].Link.key_)
				return list_[i];
		}
		
		return null;
	}

	public bool IsOnSale(string gameitemtype)
	{
		bool ret = gameItemTypesOnSale.Contains(gameitemtype);
		return ret;
	}

	public void LoadJson() 
	{
		System.Collections.Generic.SortedDictionary<string, JsonProductCategory> productCategories = Mode.meta.productCategories;
		foreach (JsonProductCategory jpc in productCategories.Values)
		{
			ProductCategory pc = new ProductCategory();
			pc.Link.id_ = jpc.id;
			pc.Name = jpc.name;

			foreach (string ps in jpc.products)
			{
				JsonProductType jvalue;
				if (Mode.meta.productTypes.TryGetValue(ps, out jvalue) == false) continue;

				if (Metadata.isAvailableVersion(jvalue.version) == false) continue;

				// A disabled product, or one without items, adds nothing to the on-sale set but is
				// still listed in the category. An exception while scanning items is logged, and
				// the product is still added.
				try
				{
					if (jvalue.items != null && !jvalue.disabled)
					{
						for (int itemSeq = 0; itemSeq < jvalue.items.Length; itemSeq++)
						{
							JsonGenericItem item = jvalue.items[itemSeq];
							if (item.kind == "GameItemType")
							{
								gameItemTypesOnSale.Add(item.id);						
							}
						}
					}
				}catch(System.Exception e)
				{
					UnityEngine.Debug.LogError(e.ToString());
				}
				pc.Products.Add(ps);
			}

			list_.Add(pc);
		}
	}
}
