/*
 * Parses a shop category row and keeps its product ids as a list. The name property asks LangConf
 * for text on each call, with the row's own name as the fallback.
 */
using System.Collections.Generic;

// A shop tab and the product ids it lists.
public class JsonProductCategory
{
	public string id;
	public string name_default;
	public List<string> products;

	public JsonProductCategory()
	{
	}

	public static string GetID(JsonProductCategory m)
	{
		return m.id;
	}

	public static JsonProductCategory Parse(DictReader r)
	{
		var result = new JsonProductCategory();
		r.Read("id", out result.id);
		// The table's name column becomes the fallback text for the name property.
		r.Read("name", out result.name_default);
		string[] products;
		r.Read("products", out products);
		// A missing products column gives an empty list, so callers never get null.
		result.products = products != null ? new List<string>(products) : new List<string>();
		return result;
	}

	public string name
	{
		get {
			return LangConf.GetText("ProductCategory["+id+"].name", name_default);
		}
	}
}
