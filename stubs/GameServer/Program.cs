// Stands in for the game server: HTTP on the loopback, each request uri of src/ answered from its reply file, the player's data and the game tables; it runs no game rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GameServer
{
	public static class Program
	{
		// Calls that come before login, so without the WCSID cookie.
		static readonly string[] sOpenUris = { "/api/version", "/api/login", "/sys/ad", "/sys/notice", "/api/error-report" };

		static readonly JsonSerializerOptions sJsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static readonly HashSet<string> sSessions = new HashSet<string>();

		static string sRoot;

		// Serves on 127.0.0.1 (and ::1, so that "localhost" answers too), port from --port, 8088 by default.
		// With --bundle DIR it writes the tables compressed as the client bundles them (src/Resources/meta) and stops.
		public static int Main(string[] args)
		{
			sRoot = AppContext.BaseDirectory;
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(args);

			string bundle = builder.Configuration["bundle"];
			if (!string.IsNullOrEmpty(bundle))
			{
				WriteBundle(bundle);
				return 0;
			}

			int port = int.Parse(builder.Configuration["port"] ?? "8088");
			builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(port));
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			WebApplication app = builder.Build();
			app.Run(Answer);
			Console.WriteLine("game server stand-in on http://localhost:" + port + "/ (" + sRoot + ")");
			app.Run();
			return 0;
		}

		static async Task Answer(HttpContext ctx)
		{
			string uri = ctx.Request.Path.Value ?? "/";
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (KeyValuePair<string, StringValues> q in ctx.Request.Query)
				fields[q.Key] = q.Value.ToString();
			if (ctx.Request.HasFormContentType)
			{
				IFormCollection form = await ctx.Request.ReadFormAsync();
				foreach (KeyValuePair<string, StringValues> f in form)
					fields[f.Key] = f.Value.ToString();
			}
			Console.WriteLine(ctx.Request.Method + " " + uri + " " + string.Join(" ", fields.Keys));

			if (uri.StartsWith("/meta/"))
			{
				await AnswerTable(ctx, uri.Substring("/meta/".Length), fields);
				return;
			}
			if (uri == "/api/version")
			{
				await Write(ctx, "text/csv", VersionList());
				return;
			}

			string replyFile = ReplyPath(uri);
			if (replyFile == null)
			{
				await WriteError(ctx, "ServerError", "unknown uri: " + uri, 404);
				return;
			}
			string session;
			bool authorized = ctx.Request.Cookies.TryGetValue("WCSID", out session) && IsSession(session);
			if (!authorized && Array.IndexOf(sOpenUris, uri) < 0)
			{
				await WriteError(ctx, "ServerError", "not logged in", 401);
				return;
			}

			JsonNode reply;
			try
			{
				reply = new Reply(fields, Path.Combine(sRoot, "data")).Render(JsonNode.Parse(File.ReadAllText(replyFile)));
			}
			catch (ReplyException e)
			{
				await WriteError(ctx, "GameError", e.Message, 400);
				return;
			}

			if (uri == "/api/login")
			{
				session = Guid.NewGuid().ToString("N");
				lock (sSessions)
					sSessions.Add(session);
				ctx.Response.Headers["Set-Cookie"] = "WCSID=" + session + "; Path=/";
			}
			await Write(ctx, "application/json", reply.ToJsonString(sJsonOptions));
		}

		static bool IsSession(string session)
		{
			lock (sSessions)
				return sSessions.Contains(session);
		}

		// replies/<uri>.json, or null for a uri with no reply file.
		static string ReplyPath(string uri)
		{
			if (uri.Contains("..") || !Regex.IsMatch(uri, @"^(/[a-z0-9\-]+)+$"))
				return null;
			string file = Path.Combine(sRoot, "replies", uri.Substring(1) + ".json");
			return File.Exists(file) ? file : null;
		}

		// The error in the shape JsonError reads; the status stays 200 so that the client reads the body.
		static Task WriteError(HttpContext ctx, string type, string message, int code)
		{
			JsonObject error = new JsonObject { ["type"] = type, ["message"] = message, ["code"] = code };
			return Write(ctx, "application/json", new JsonObject { ["error"] = error }.ToJsonString(sJsonOptions));
		}

		// Gzipped when the client accepts it, as RPCClient unpacks by Content-Encoding.
		static async Task Write(HttpContext ctx, string contentType, string text)
		{
			byte[] body = Encoding.UTF8.GetBytes(text);
			ctx.Response.ContentType = contentType + "; charset=utf-8";
			if (ctx.Request.Headers.AcceptEncoding.ToString().Contains("gzip"))
			{
				MemoryStream packed = new MemoryStream();
				using (GZipStream gz = new GZipStream(packed, CompressionLevel.Optimal, true))
					gz.Write(body, 0, body.Length);
				body = packed.ToArray();
				ctx.Response.Headers.ContentEncoding = "gzip";
			}
			ctx.Response.ContentLength = body.Length;
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}

		//////////////////////////////////////////////////////////////////////////
		// tables
		//////////////////////////////////////////////////////////////////////////

		static string[] TableFiles()
		{
			string[] files = Directory.GetFiles(Path.Combine(sRoot, "tables"), "*.csv");
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		// CSV with the columns kind and version: each table's MD5 over its plain text, as VersionManager.Hash takes it.
		static string VersionList()
		{
			StringBuilder sb = new StringBuilder("kind,version\n");
			foreach (string file in TableFiles())
				sb.Append(Path.GetFileNameWithoutExtension(file)).Append(',').Append(Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)))).Append('\n');
			return sb.ToString();
		}

		// A table zlib-compressed, as the client caches it; plain CSV when format=csv is asked.
		static async Task AnswerTable(HttpContext ctx, string kind, Dictionary<string, string> fields)
		{
			string file = TableFiles().FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == kind);
			if (file == null)
			{
				await WriteError(ctx, "ServerError", "unknown table: " + kind, 404);
				return;
			}
			string format;
			if (fields.TryGetValue("format", out format) && format == "csv")
			{
				await Write(ctx, "text/csv", File.ReadAllText(file));
				return;
			}
			byte[] body = Compress(File.ReadAllBytes(file));
			ctx.Response.ContentType = "application/octet-stream";
			ctx.Response.ContentLength = body.Length;
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}

		static byte[] Compress(byte[] data)
		{
			MemoryStream packed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
				z.Write(data, 0, data.Length);
			return packed.ToArray();
		}

		static void WriteBundle(string dir)
		{
			Directory.CreateDirectory(dir);
			foreach (string file in TableFiles())
			{
				string target = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + ".bytes");
				File.WriteAllBytes(target, Compress(File.ReadAllBytes(file)));
				Console.WriteLine(target);
			}
		}
	}

	public class ReplyException : Exception
	{
		public ReplyException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Builds a reply from its file. In a string of the file, {{param:NAME}} is the request's field;
	/// a string that is all {{number:NAME}} is the field as a number; NAME|TEXT gives TEXT for a
	/// field the request leaves out (null for a number), where NAME alone answers an error; a
	/// string that is all {{FILE:PATH}} is that part of data/FILE.json (the player's data is
	/// data/player.json), where PATH is names joined by dots, each name maybe followed by
	/// [key=value] (the element of the list whose key is value) or [key in v1,v2] (the list of
	/// those elements; a name after it is taken from each), and PATH|TEXT gives TEXT where the data
	/// has no such part. An object with "$base" is the object that "$base" names (or the objects of
	/// a list of them, each put over the one before; null ones left out), with the object's other
	/// keys put over it; a key may hold {{param:NAME}} too. {"$sum": [...]} is the sum of the
	/// numbers (a list among them adds each of its numbers). {"$each": LIST, ...} is the list with
	/// the object's other keys put over each element, where {{each:PATH}} is that part of the
	/// element. {"$split": TEXT, "$keys": [...]} cuts TEXT at its commas into objects, one part to
	/// each key in turn, whole numbers as numbers. NAME[i] is the i-th of the field's
	/// comma-separated values (from 0), NAME[i:] those from the i-th on; an object with
	/// "$for": NAME is a list, the object's other keys once for each of the field's values,
	/// {{param:NAME}} in them being that value.
	/// </summary>
	public class Reply
	{
		static readonly Regex sParam = new Regex(@"\{\{param:([^{}]+)\}\}");
		static readonly Regex sNumber = new Regex(@"^\{\{number:([^{}]+)\}\}$");
		static readonly Regex sData = new Regex(@"^\{\{(\w+):([^{}]+)\}\}$");
		static readonly Regex sNames = new Regex(@"^\{\{(?!param:)\w+:");
		static readonly Regex sSegment = new Regex(@"^(\w+)(?:\[(\w+)(=| in )([^\]]*)\])?$");
		static readonly Regex sSlice = new Regex(@"^(.+)\[(\d+)(:?)\]$");

		readonly Dictionary<string, string> mFields;
		readonly string mDataDir;
		readonly Dictionary<string, JsonNode> mData = new Dictionary<string, JsonNode>();

		public Reply(Dictionary<string, string> fields, string dataDir)
		{
			mFields = fields;
			mDataDir = dataDir;
		}

		public JsonNode Render(JsonNode node)
		{
			JsonObject obj = node as JsonObject;
			if (obj != null && obj.ContainsKey("$for"))
				return RenderFor(obj);
			if (obj != null)
			{
				JsonNode special;
				if (obj.TryGetPropertyValue("$sum", out special))
					return Sum(Render(special));
				if (obj.TryGetPropertyValue("$each", out special))
					return Each(obj, Render(special));
				if (obj.TryGetPropertyValue("$split", out special))
					return Split(Render(special), obj["$keys"]);
				JsonObject result = new JsonObject();
				JsonNode baseNode;
				if (obj.TryGetPropertyValue("$base", out baseNode))
				{
					// One object, or a list of objects put one over the other.
					JsonNode bases = Render(baseNode);
					foreach (JsonNode b in bases is JsonArray ? ((JsonArray)bases).ToArray() : new JsonNode[] { bases })
					{
						if (b == null)
							continue;
						JsonObject part = b as JsonObject;
						if (part == null)
							throw new ReplyException("$base is no object: " + baseNode.ToJsonString());
						foreach (KeyValuePair<string, JsonNode> kv in part.ToArray())
							result[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
					}
				}
				Over(result, obj, "$base");
				return result;
			}
			JsonArray array = node as JsonArray;
			if (array != null)
			{
				JsonArray result = new JsonArray();
				foreach (JsonNode e in array)
					result.Add(e == null ? null : Render(e));
				return result;
			}
			string text;
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.String && (text = node.GetValue<string>()).Contains("{{"))
				return RenderString(text);
			return node.DeepClone();
		}

		// The object's keys but the one named, rendered over result.
		void Over(JsonObject result, JsonObject obj, string skip)
		{
			foreach (KeyValuePair<string, JsonNode> kv in obj)
			{
				if (kv.Key != skip)
					result[Params(kv.Key)] = kv.Value == null ? null : Render(kv.Value);
			}
		}

		static JsonNode Sum(JsonNode list)
		{
			JsonArray numbers = list as JsonArray;
			if (numbers == null)
				throw new ReplyException("$sum takes a list");
			double sum = 0;
			foreach (JsonNode e in numbers)
			{
				foreach (JsonNode n in e is JsonArray ? ((JsonArray)e).ToArray() : new JsonNode[] { e })
				{
					if (n == null || n.GetValueKind() != JsonValueKind.Number)
						throw new ReplyException("$sum of no number in " + list.ToJsonString());
					sum += double.Parse(n.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			return sum == Math.Floor(sum) ? JsonValue.Create((long)sum) : JsonValue.Create(sum);
		}

		JsonNode Each(JsonObject obj, JsonNode list)
		{
			JsonArray elements = list as JsonArray;
			if (elements == null)
				throw new ReplyException("$each takes a list");
			JsonNode outer = mData.GetValueOrDefault("each");
			JsonArray result = new JsonArray();
			foreach (JsonNode e in elements)
			{
				JsonObject one = e as JsonObject;
				if (one == null)
					throw new ReplyException("$each of no object in " + list.ToJsonString());
				mData["each"] = e;
				one = (JsonObject)one.DeepClone();
				Over(one, obj, "$each");
				result.Add(one);
			}
			if (outer == null)
				mData.Remove("each");
			else
				mData["each"] = outer;
			return result;
		}

		static JsonNode Split(JsonNode text, JsonNode keyList)
		{
			JsonArray keys = keyList as JsonArray;
			if (text == null || text.GetValueKind() != JsonValueKind.String || keys == null || keys.Count == 0)
				throw new ReplyException("$split takes a text and a list of $keys");
			string[] parts = Values(text.GetValue<string>());
			if (parts.Length % keys.Count != 0)
				throw new ReplyException("$split: " + parts.Length + " parts for " + keys.Count + " keys");
			JsonArray rows = new JsonArray();
			for (int i = 0; i < parts.Length; i += keys.Count)
			{
				JsonObject row = new JsonObject();
				for (int k = 0; k < keys.Count; k++)
				{
					long l;
					string part = parts[i + k];
					row[keys[k].GetValue<string>()] = long.TryParse(part, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out l) ? JsonValue.Create(l) : JsonValue.Create(part);
				}
				rows.Add(row);
			}
			return rows;
		}

		string Params(string text)
		{
			return sParam.Replace(text, p => Field(p.Groups[1].Value) ?? "");
		}

		// The object without "$for", once for each value of the field it names.
		JsonArray RenderFor(JsonObject obj)
		{
			string name = obj["$for"].GetValue<string>();
			JsonObject item = (JsonObject)obj.DeepClone();
			item.Remove("$for");
			string held;
			bool sent = mFields.TryGetValue(name, out held);
			JsonArray result = new JsonArray();
			foreach (string value in Values(Field(name)))
			{
				mFields[name] = value;
				result.Add(Render(item));
			}
			if (sent)
				mFields[name] = held;
			else
				mFields.Remove(name);
			return result;
		}

		static string[] Values(string text)
		{
			return (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		}

		JsonNode RenderString(string text)
		{
			Match m = sNumber.Match(text);
			if (m.Success)
			{
				string value = Field(m.Groups[1].Value);
				if (value == null)
					return null;
				long l;
				double d;
				if (long.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out l))
					return JsonValue.Create(l);
				if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
					return JsonValue.Create(d);
				throw new ReplyException("field " + m.Groups[1].Value + " is no number: " + value);
			}
			// Only the file's own text names data, never a field's value.
			bool names = sNames.IsMatch(text);
			text = Params(text);
			m = sData.Match(text);
			if (!names || !m.Success)
				return JsonValue.Create(text);
			JsonNode data = Data(m.Groups[1].Value);
			string path = m.Groups[2].Value;
			int bar = path.IndexOf('|');
			if (bar < 0)
				return Find(data, m.Groups[1].Value + ":" + path).DeepClone();
			try
			{
				return Find(data, m.Groups[1].Value + ":" + path.Substring(0, bar)).DeepClone();
			}
			catch (ReplyException)
			{
				string other = path.Substring(bar + 1);
				return other == "null" ? null : JsonValue.Create(other);
			}
		}

		// The field's text; for NAME|TEXT left out, TEXT ("null" stands for no value); NAME[i] and NAME[i:] take part of its values.
		string Field(string name)
		{
			string value;
			Match m = sSlice.Match(name);
			if (!mFields.ContainsKey(name) && m.Success)
			{
				string[] values = Values(Field(m.Groups[1].Value));
				int i = int.Parse(m.Groups[2].Value);
				if (m.Groups[3].Length > 0)
					return string.Join(",", values.Skip(i));
				if (i >= values.Length)
					throw new ReplyException("field " + m.Groups[1].Value + " has no value " + i);
				return values[i];
			}
			int bar = name.IndexOf('|');
			if (bar >= 0)
			{
				if (mFields.TryGetValue(name.Substring(0, bar), out value))
					return value;
				value = name.Substring(bar + 1);
				return value == "null" ? null : value;
			}
			if (!mFields.TryGetValue(name, out value))
				throw new ReplyException("missing field: " + name);
			return value;
		}

		JsonNode Data(string name)
		{
			JsonNode data;
			if (!mData.TryGetValue(name, out data))
			{
				string file = Path.Combine(mDataDir, name + ".json");
				if (!File.Exists(file))
					throw new ReplyException("no data file " + name);
				data = JsonNode.Parse(File.ReadAllText(file));
				mData[name] = data;
			}
			return data;
		}

		// PATH is FILE:PATH, the file name kept for messages.
		static JsonNode Find(JsonNode data, string path)
		{
			JsonNode node = data;
			foreach (string segment in path.Substring(path.IndexOf(':') + 1).Split('.'))
			{
				Match m = sSegment.Match(segment);
				if (!m.Success)
					throw new ReplyException("bad path: " + path);
				if (node is JsonArray)
				{
					// A name after a list takes it from each element.
					JsonArray each = new JsonArray();
					foreach (JsonNode e in (JsonArray)node)
						each.Add(Member(e, m.Groups[1].Value, path).DeepClone());
					node = each;
				}
				else
					node = Member(node, m.Groups[1].Value, path);
				if (!m.Groups[2].Success)
					continue;

				string key = m.Groups[2].Value;
				JsonArray list = node as JsonArray;
				if (list == null)
					throw new ReplyException(m.Groups[1].Value + " is no list");
				if (m.Groups[3].Value == "=")
				{
					string value = m.Groups[4].Value;
					node = list.FirstOrDefault(e => KeyText(e, key) == value);
					if (node == null)
						throw new ReplyException("no " + m.Groups[1].Value + " with " + key + " " + value + " in " + path);
				}
				else
				{
					JsonArray found = new JsonArray();
					foreach (string value in Values(m.Groups[4].Value))
					{
						JsonNode e = list.FirstOrDefault(x => KeyText(x, key) == value);
						if (e == null)
							throw new ReplyException("no " + m.Groups[1].Value + " with " + key + " " + value + " in " + path);
						found.Add(e.DeepClone());
					}
					node = found;
				}
			}
			return node;
		}

		static JsonNode Member(JsonNode node, string name, string path)
		{
			JsonObject obj = node as JsonObject;
			JsonNode value;
			if (obj == null || !obj.TryGetPropertyValue(name, out value) || value == null)
				throw new ReplyException("no " + name + " in " + path);
			return value;
		}

		static string KeyText(JsonNode element, string key)
		{
			JsonObject obj = element as JsonObject;
			JsonNode value;
			if (obj == null || !obj.TryGetPropertyValue(key, out value) || value == null)
				return null;
			return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
		}
	}
}
