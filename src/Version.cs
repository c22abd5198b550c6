/*
 * Holds a version string and a fixed country code, answers region checks against that code, and
 * builds a key string from a table of Base64 fragments, each decoded, passed through Util.XOR and
 * joined with separators.
 */
using UnityEngine;
using System.Text;
using System;
using System.Security.Cryptography;

public class Version
{

    public static string version = "1.3.2";
	private static string country_code = "one";
	
	public static bool isKorean()
	{
		// A null or empty code counts as Korean, matching the "kr" fallback in getCountryCode;
		// with "one" stored this returns false.
		return string.IsNullOrEmpty(country_code) ? true : (country_code == "kr");
	}
    public static bool isVietnam() { return "vn" == country_code; }
    public static bool isIndonesia() { return "id" == country_code; }
    public static bool isTaiwanese() { return "tw" == country_code; }
    /// <summary>
    /// Returns true whatever the country code holds.
    /// </summary>
    public static bool isOneWorld() { return true; }

	public static string getCountryCode()
	{
		if(string.IsNullOrEmpty(country_code))
			return "kr";
		else
			return country_code;
	}
	
	public static string getGooglePlayPublicKey()
	{
        var parts = new[] {
		"OiY7Jj4F",
		"OS0VDwYHGQ0wVgVUNQ==",
		"Jio0",
		"",
		"OCw=",
		"Jlc=",
		"OiY7JjQIOSc=",
		"Jio=",
		"AToELRs+KAk=",
		"Gzw+EUMZQg4fXRwHEV0UIlg5PyMFNTUjRRUjUxNENwNGCxMJLV42MDgISzcNJjANXAVdDEI4EQkOCgJXACoUVzE8FzRHIisSLQIINFwKNSAHIRMgDzwlBQ8iIgkOWAIyJDtEIiYXNjRP",
		"Rlk4Li07SjRHKh8IASYLHC0oCwohOiAATg0jLUQpEB0mCzoAAV4DBS8BQVAuLEoUBChFEj8OBS8CWDdTMQgKLD1cHCdBJxwOQg0bIwc2PTc6IEQLHx0+LUEfGjMkPTERFikVKQcfH1wtIj8LPjxKAxE7JEsZAjwQWDpGSzkNKFMtHwEuBR5BKy89BSAdPxwgRg0rAUYVISsmNgAvPDlKPDwgOU85Fw==",
		"AVsFCS82BiM9JyYwHjgTNS0iRAwPQEY9HiYBFSI/Pj0OHDsARgscHgYJNzU7BkJWBQUDISYEWTQ5AQY1Pis=",
		"Jg==",
		"NQ=="
		};

        string key = string.Empty;
        for (int i = 0; i < parts.Length; i++)
        {
            // Convert.FromBase64String throws FormatException if an entry is not valid Base64.
            string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(parts[i]));
            key += Util.XOR(decoded);
            // The 'A' goes only between fragments, so fourteen parts give thirteen separators.
            if (i < parts.Length - 1)
                key += 'A';
        }

        return key;
    }
}
