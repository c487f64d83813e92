/*
 * A serializable record of an asset's id, version and URL.
 */
using System;
using System.Collections;

[Serializable]
public class AssetListModel
{
	int id;
	int version;
	string asset_url;

	public int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}
	
	public int Version
	{
		get
		{
			return version;
		}
		set
		{
			version = value;
		}
	}
	
	public string Url
	{
		get
		{
			return asset_url;
		}
		set
		{
			asset_url = value;
		}
	}
	
	/// <summary>
	/// Reads the id from "monster_id", the version from "vesion" and the URL from "asset_url".
	/// </summary>
	public void ConvertToModel(IDictionary dict)
	{
		id = WWWReceivedBaseModel.GetInteger(dict, "monster_id");
		version = WWWReceivedBaseModel.GetInteger(dict, "vesion");
		asset_url = WWWReceivedBaseModel.GetString(dict, "asset_url");
	}
}
