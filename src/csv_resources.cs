using UnityEngine;
using System.IO;

/// <summary>
/// CSV resources.
/// </summary>
public class CSVResources
{
	public string version;
	public CSVResourceData[] data;

	/// <summary>
	/// Loads from file.
	/// </summary>
	/// <returns>The loaded resources, or null when there is no data.</returns>
	/// <param name="file_path">File path.</param>
	public static CSVResources LoadFromFile( string file_path )
	{
		CSVResources ret = null;
		using ( StreamReader reader = new StreamReader( file_path ) )
		{
			ret = new CSVResources();
			ret.version = reader.ReadLine();
			ret.data = LoadCSV( reader.ReadToEnd() );
		}

		if ( ret.data == null || ret.data.Length <= 0 )
		{
			ret = null;
		}

		return ret;
	}
	
	/// <summary>
	/// Loads the CSV.
	/// </summary>
	/// <returns>The CSV.</returns>
	/// <param name="_text">Text.</param>
	public static CSVResourceData[] LoadCSV( string _text )
	{
		JsonCollection< string , CSVResourceData > json_collection = new JsonCollection<string, CSVResourceData>();
		json_collection.FromString( _text , CSVResourceData.Parse , CSVResourceData.GetID );
		
		CSVResourceData[] ret = new CSVResourceData[json_collection.Count];
		foreach ( CSVResourceData csv_resource in json_collection.Values )
		{
			// Ids must be "1" to Count with no gaps: id "3" in a three-record list goes to index
			// 2. A non-numeric or out-of-range id throws. A gap leaves a null slot.
			ret[ int.Parse(csv_resource.id) - 1 ] = csv_resource;
			if ( DebugHelper.enableLog ) 
				Debug.Log("=== " + csv_resource.id + "," + csv_resource.url + "," + csv_resource.name );
		}

		return ret;
	}

}

/// <summary>
/// CSVResource data.
/// </summary>
public class CSVResourceData
{
	public string id;
	public int size;
	public string url;
	public string name;
	
	public CSVResourceData() 
	{
	}
	
	/// <summary>
	/// Each field is read by its column name.
	/// </summary>
	public CSVResourceData( DictReader r ) 
	{
		r.Read( "id" , out id );
		r.Read( "size" , out size );
		r.Read( "url" , out url  );
		r.Read( "name" , out name );
	}

	/// <summary>
	/// Gets the ID.
	/// </summary>
	/// <returns>The ID.</returns>
	/// <param name="m">Resource data.</param>
	public static string GetID( CSVResourceData m )
	{
		return m.id;
	}

	
	/// <summary>
	/// Parse the specified reader.
	/// </summary>
	/// <returns>The parsed data.</returns>
	/// <param name="r">Reader.</param>
	public static CSVResourceData Parse( DictReader r )
	{
		return new CSVResourceData( r );
	}	
}
