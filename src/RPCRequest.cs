/*
 * Describes a server call that RPCClient.Send drives: method, uri and param become the form post,
 * Parse fills a typed response from the parsed JSON table, and HandleResponse or HandleError then
 * runs as a coroutine depending on whether error is set. GetVersion uses Validate to reset the
 * session cookie.
 */
#define ASSERT_LOG
#define TRACE_LOG
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UT.JSON;

public abstract class RPCRequest
{
	public string method = "POST";
	public string uri;
	public Dictionary<string,string> param = new Dictionary<string,string>();
	/// <summary>
	/// Seconds; Send adds frame time against it both while queued and while awaiting the reply.
	/// </summary>
	public float timeout = 30;

	public string responseText;
	/// <summary>
	/// Non-null after Send means HandleError runs instead of HandleResponse.
	/// </summary>
	public JsonError error;
	
	public object _target;
	
	protected RPCRequest()
	{
	}
	
	/// <summary>
	/// Empty makes Send fall back to the client's configured host.
	/// </summary>
	virtual public string host {
		get {
			return string.Empty;
		}
	}
	
	virtual public bool clearOnError {
		get {
			return true;
		}
	}
	
	public abstract void Parse(Hashtable h);
	
	public abstract IEnumerator HandleResponse(RPCClient client);
	
	virtual public bool Validate(RPCClient client) {
		return true;
	}
	
	public void SetError(string message) {
		error = new JsonError("Warning", message);
	}
	
	virtual public IEnumerator HandleError(RPCClient client)
	{
		yield break;
	}
}

public class GetCombatStatus : RPCRequest {
	public JsonCombatStatus response;
	
	public GetCombatStatus(string key) {
		method = "GET";
		uri = "/api/get-object";
		
		this.param["key"] = key;
	}
	
	public override void Parse(Hashtable h)
	{
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override IEnumerator HandleResponse(RPCClient client)
	{
		yield break;
	}
}

public class GetVersion : RPCRequest {

	public Response		response;
	
	public GetVersion(string apiVersion)
	{
		uri = "/api/version";
		param["version"] = apiVersion;
	}

	public override void Parse(Hashtable h)
	{
		UT.JSON.Loader.Parse(h, out response);
	}
	
	public override bool Validate(RPCClient client)
	{
		if(DebugHelper.enableLog)
			Debug.Log("dev01-------------------GetVersion:ClearCookie");
		// Removes only the WCSID cookie before the request is built; other stored cookies are
		// still sent.
		client.ClearCookie();
		return true;
	}
	
	public override IEnumerator HandleResponse(RPCClient client)
	{
		yield break;
	}
	
	public class VersionInfo
	{
		public string kind;
		public string version;
	}
	
	public class Response
	{		
		public VersionInfo[] data;
	}
}
