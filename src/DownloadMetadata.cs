/*
 * Fetches one kind of metadata as CSV with a GET and writes the raw response text to that kind's
 * cache file, replacing its contents. Parse is not used here, and a null or empty body leaves the
 * cache untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;

public class DownloadMetadata : RPCRequest {
	public string kind;
	public float timeout = 60f;

	public DownloadMetadata(string kind) {
		this.kind = kind;
		method = "GET";
		uri = "/meta/" + kind;
		param["format"] = "csv";
	}

	public override void Parse(Hashtable h) {
		if(DebugHelper.enableLog) {
			Debug.LogError ("never be called");	
		}
	}

	public override IEnumerator HandleResponse(RPCClient client) {
		if (responseText == null || responseText.Length == 0) {
			if(DebugHelper.enableLog) {
				Debug.LogError ("[" + kind + "] empty");	
			}
		} else {
			string filename = Metadata.GetCachePath (kind);
			if(DebugHelper.enableLog)
				Debug.Log ("[" + kind + "] cache updated: " + filename);
			// The using block closes the file before the coroutine finishes.
			using (StreamWriter w = new StreamWriter (filename)) {
				w.Write (responseText);
			}
		}
		yield break;
	}
}
