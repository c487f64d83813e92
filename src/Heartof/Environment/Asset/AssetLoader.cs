/*
 * LoadBundle clears Obj and yields once; its four parameters are not read.
 */
using UnityEngine;
using System.Collections;

public class AssetLoader : AbstractManager<AssetLoader>
{
	public Object Obj;

	public IEnumerator LoadBundle<T>(string url, int version, string assetName, string assetPath) where T : Object
	{
		Obj = null;
		yield return null;
	}
}
