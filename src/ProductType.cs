/*
 * Plain data for one product: prices, stock, required level and items. It also caches a texture,
 * loaded from image_ on the first read and kept until ClearTexture.
 */
using UnityEngine;
using System.Collections.Generic;


public class ProductType
{
	public string				id_;
	public string				kind_;
	public string				name_;
	public string				image_;
	public string				description_;
	public int?					cash_;
	public int?					coin_;
	public int?					fcredit_;
	public int?					tcredit_;
	public bool					disabled_;
	public string				tag_;
	public int?					stock_;
	public int?					expiretime_;
	public int?					reqlevel_;
	public JsonProductType		jvalue_					= null;

	public List<JsonGenericItem>	Items;

	Texture						texture_				= null;
	
	public ProductType()
	{
		Items = new List<JsonGenericItem>();
	}

	public int finalCash
	{
		get{
			// A sale option overrides cash with saleCash; otherwise the result is cash_, or 0 when
			// cash_ is unset. jvalue_ and its option must be set before this is read.
			if(jvalue_.option.StartsWith("sale")) {
				return jvalue_.saleCash;
			} else {
				if(cash_ != null && cash_.HasValue) {
					return cash_.Value;			
				} else {
					return 0;
				}				
			}
		}
	}

	
	public Texture Texture
	{
		get
		{
			if (null == texture_)
			{
				// Drops the first character and the last four, so "/icon.png" (length 9) becomes
				// "icon", an extension-less Resources path. An image_ shorter than 5 characters
				// throws.
				texture_ = (Texture)Resources.Load(image_.Substring(1, image_.Length - 5));
			}
			
			return texture_;
		}
	}
	
	public void ClearTexture()
	{
		texture_ = null;
	}
	
	public bool isCashItem
	{
		get
		{
			return (cash_!=null && cash_.Value > 0);
		}
	}

	public bool isPackage {
		get{
			return jvalue_!=null && jvalue_.isPackage;
		}
	}
}
