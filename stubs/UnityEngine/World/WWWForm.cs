// Stands in for the Unity engine: WWWForm, form fields encoded for a POST (url-encoded, or multipart once binary data is added).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<string> mNames = new List<string>();
		readonly List<byte[]> mValues = new List<byte[]>();
		readonly List<string> mFileNames = new List<string>();
		readonly string mBoundary = "----UnityForm" + System.Guid.NewGuid().ToString("N");
		bool mMultipart;

		public void AddField(string fieldName, string value)
		{
			mNames.Add(fieldName);
			mValues.Add(Encoding.UTF8.GetBytes(value ?? ""));
			mFileNames.Add(null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			mNames.Add(fieldName);
			mValues.Add(contents);
			mFileNames.Add(fileName);
			mMultipart = true;
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				for (int i = 0; i < mNames.Count; i++)
				{
					if (mMultipart)
					{
						string part = "--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + mNames[i] + "\"";
						// Unity gives AddBinaryData a default file name when none is passed, so
						// the part still goes as a file; in this stub a null file name makes the
						// part a plain text field.
						if (mFileNames[i] != null)
							part += "; filename=\"" + mFileNames[i] + "\"\r\nContent-Type: application/octet-stream";
						else
							part += "\r\nContent-Type: text/plain; charset=\"utf-8\"";
						Write(s, part + "\r\n\r\n");
						s.Write(mValues[i], 0, mValues[i].Length);
						Write(s, "\r\n");
					}
					else
					{
						if (i > 0)
							Write(s, "&");
						Write(s, WebUtility.UrlEncode(mNames[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(mValues[i])));
					}
				}
				if (mMultipart)
					Write(s, "--" + mBoundary + "--\r\n");
				return s.ToArray();
			}
		}

		static void Write(MemoryStream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
