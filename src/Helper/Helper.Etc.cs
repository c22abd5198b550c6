/*
 * Static helpers that test a nullable int for having no value and decide which server the client
 * targets from the API host key.
 */
using UnityEngine;

using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Helper
{
	public static class Etc
	{
		//--------
		// IsNull
		//--------
		public static bool IsNull(int? _val)
		{
			if(_val == null) return true;
			
			return (_val == null);
		}
		
		//--------
		// IsXxxServer
		//--------
		public static bool IsRealServer()
		{
			return false;
		}
		public static bool IsDevServer()
		{
			string hostkey = BaseExternalAPICaller.GetHostKey();

			// Only the exact key "dev" matches; any other key returns false.
			switch(hostkey)
			{
			case "dev":
				return true;
			}
			return false;
		}
	}
}
