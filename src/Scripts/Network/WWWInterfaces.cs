/*
 * Interfaces used by the network layer. WWWWorker calls Progress on IWWWOperator while a request
 * runs and Response once when it ends.
 */
using System;
using UnityEngine;

public interface IWWWAssetbundleOperator
{
	string RequestURL { get; set; }

	void Response(HttpTransaction transaction, WWW www);
}

/// <summary>
/// Models fill themselves from a JSON string through ConvertToModel.
/// </summary>
public interface IWWWModel
{
	string Code { get; set; }

	void ConvertToModel(string jsonData, bool showLog = true);
}

public interface IWWWOperator
{
	string RequestURL { get; }

	void Response(HttpTransaction transaction, WWW www);

	void Progress(float progress);
}

interface IWWWPostReceiver
{
	/// <summary>
	/// Receives the transaction together with the parsed response model.
	/// </summary>
	Action<HttpTransaction, WWWReceivedBaseModel> OnReceivedResponseEvent { get; set; }
}
