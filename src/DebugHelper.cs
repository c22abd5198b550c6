/*
 * Captures exception logs into a size-capped dump file under the data path and uploads that file
 * to the server as an ErrorReport. Init registers HandleErrorLog only when the server enables
 * dumps. Each exception that is not filtered out is appended with timing, scene, phase, mode state
 * and RPC history. CheckClearDump deletes the file when the stored version differs. IsSendDump
 * decides whether to upload (a dev host, a forced flag or a random draw). SendDump reads, deletes
 * and sends the file, and isSendingDump blocks further sends.
 */
using UnityEngine;
using System;

using System.IO;

/// <summary>
/// Debug helper.
/// Dump all debug log to file.
/// Send file to server.
/// </summary>
public class DebugHelper
{
    /// <summary>
    /// Incremented only for exceptions chosen for dumping, before AppendDump checks the size cap.
    /// </summary>
    public static int 			exceptionCount						= 0;

	private static 	string		dumpDir								= "dump";
	private static 	string		dumpFilename						= "error";

    /// <summary>
    /// Set when a report is sent; it is cleared by the success handler or by Reset, and the error
    /// handler leaves it set.
    /// </summary>
    private static  bool        isSendingDump                       = false;

    public static bool          enableDump
    {
        get { return Util_ServerValue.IsEnableClientDump(); }
    }
    public static bool          enableLog
    {
        get { return Debug.isDebugBuild; }
    }

    public static void Assert(bool iAssumeThisIsTrue, string message)
    {
        if (false == iAssumeThisIsTrue)
        {
            if (enableLog) {
                Debug.LogError("Assert Failed! " + message);
            }
        }
    }

    public static void Init()
    {
        if (enableDump) {
            Application.RegisterLogCallback(HandleErrorLog);
        }
    }

    public static void Reset()
    {
        isSendingDump = false;
    }

    //
    // file
    //

    private static string			GetDumpPath(string filename)
	{
        return Metadata.GetDataPath() + "/" + dumpDir + "/" + filename + ".txt";
    }

    private static void            CreateDumpDirectory()
    {
        string dir_path = Metadata.GetDataPath() + "/" + dumpDir;
        if (false == Directory.Exists (dir_path)) {
            Directory.CreateDirectory(dir_path);
        }
    }

    public static void              AppendDump(string text)
    {
        string info = string.Empty;

        // Each entry gets a comma-separated context prefix; realtimeSinceStartup keeps up to two
        // decimals, so 12.3456 becomes 12.35.
        info += string.Format("{0:0.##}", UnityEngine.Time.realtimeSinceStartup) + ",";
        info += WarcloudApp.loadedLevelName + ",";
        if (WarcloudApp.Main != null && WarcloudApp.Main.Script != null)
        {
            info += WarcloudApp.Main.Script.phase + ",";
        }
        info += Mode.State+ ",";
        info += RPCClient.history;

        string path = GetDumpPath(dumpFilename);

        CreateDumpDirectory();


        FileStream		f	= new FileStream(path, 
                                      FileMode.Append);

        // check size of dump
        if (f.Length < MaxSendDumpSize) {

            StreamWriter	w	= new StreamWriter(f, System.Text.Encoding.UTF8);
            w.BaseStream.Seek(0, SeekOrigin.End);
            w.WriteLine("[" + Version.version + "] {" + info + "} " + text + "\n");
            w.Flush();
            w.Close();
        }
        else {
            f.Close();
        }
    }

    private static void             DeleteDump()
	{
		string path = GetDumpPath(dumpFilename);

		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	private static void				HandleErrorLog(string logString, string stackTrace, LogType type)
	{
        if (type == LogType.Exception)
        {
            // Logging follows the debug build flag, while dumping needs the server switch and a
            // message that IsNeedDumpString lets through.
            bool doLog = enableLog;
            bool doDump = (enableDump && IsNeedDumpString(logString));

            if (doLog || doDump)
            {
                string text = "[" + type + "] " + logString + "\n" + stackTrace;
                if (doLog) {
                    Log.Warning(text);

                    // The notification carries at most the first 200 characters of the text.
                    Util.AddNotification(LogType.Error.ToString(), text.Substring(0, Mathf.Min(text.Length, 200)));
                }

                if (doDump) {
                    exceptionCount++;
                    AppendDump(text);
                }
            }
        }
	}

    /// <summary>
    /// Returns false for messages containing "is inactive" or "destroyed but", which keeps them out
    /// of the dump.
    /// </summary>
    private static bool IsNeedDumpString(string logString)
    {
        // disable dump
        if (logString.IndexOf("is inactive") >= 0 ||  
            logString.IndexOf("destroyed but") >= 0)
        {
            return false;
        }
        return true;
    }

    //
    //
    //
    public static bool isDevServer {
        get {
            try {
                // Any exception while reading the host key is swallowed and treated as not a dev
                // server.
                if (Util.RPC.host_key == "pmang" || Util.RPC.host_key == "dev") {
                    return true;
                }
            } catch (System.Exception)
            {
                // do nothing
            }
            return false;
        }
    }
    static int MaxSendDumpSize {
        get {
            if (DebugHelper.isDevServer)
            {
                // 20 * 1024 = 20480 on dev hosts and 8192 elsewhere; this cap is compared with
                // file bytes when appending and with characters when sending.
                return 20 * 1024;
            }
            return 8 * 1024;
        }
    }

    public static void  CheckClearDump()
    {
        string new_version = Version.version;
        // The default "none" makes the first run delete any existing dump and record the current
        // version.
        string loaded_version = PlayerPrefs.GetString("WARSTORY_DUMP_VERSION", "none");
        if (loaded_version != new_version) {
            DebugHelper.DeleteDump();
            PlayerPrefs.SetString("WARSTORY_DUMP_VERSION", new_version);
        }
    }

    //
    // Force Send Dump
    // 
    // 릴리즈에서는 특정 상황에서 확률적으로 덤프를 전송하지만, dev 서버나 forcesend를 한다면 확률로 덤프전송을 하지 않습니다.
    public static void  SetForceSendDump()
    {
        try {
            PlayerPrefs.SetString("FORCE_SEND_DUMP", "True");
        } catch (System.Exception)
        {
            // do nothing
        }
    }

    public static void  ClearForceSendDump()
    {
        try {
            PlayerPrefs.SetString("FORCE_SEND_DUMP", "False");
        } catch (System.Exception)
        {
            // do nothing
        }
    }

    public static bool  IsSendDump()
    {
        bool result = false;
        try {
            // Any stored value other than "False" counts as forced.
            bool force_send = PlayerPrefs.GetString("FORCE_SEND_DUMP", "False") == "False" ? false: true;

            // Random.Range(0, 100000) with int bounds yields 0 to 99999, so a ratio of 500 sends
            // about 0.5% of the time; a positive decision also clears the forced flag.
            if (isDevServer || force_send || UnityEngine.Random.Range(0, 100000) < Util_ServerValue.GetSendDumpRatio())
            {
                result = true;
                
                ClearForceSendDump();   // reset
            }
        } catch (System.Exception)
        {
            // do nothing
        }

        return result;
    }

    public static bool  SendDump()
	{
        if (!DebugHelper.enableDump)
        {
            return false;
        }

        // prevent duplicated call 
        if (isSendingDump) 
        {
            return false;
        }

		string path = GetDumpPath(dumpFilename);

		if (!File.Exists(path))
		{
			return false;
		}
        
		FileStream		f	= new FileStream(path, 
                             FileMode.Open,
                             FileAccess.Read);

		if (f == null)
		{
			return false;
		}

		bool			abnormal	= false;

        StreamReader	reader		= new StreamReader(f, System.Text.Encoding.UTF8);
        string			text		= string.Empty;

        try
		{
            reader.BaseStream.Seek(0, SeekOrigin.Begin);
            text = reader.ReadToEnd();
            // Only the first MaxSendDumpSize characters are sent.
            text = text.Substring(0, Mathf.Min(text.Length, MaxSendDumpSize ));
            
			reader.Close();
		}
        catch (Exception e)
		{
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(e);
            }
			reader.Close();
			abnormal	= true;
			// On a read failure the file is still deleted, and whatever text was read, possibly
			// empty, is sent.
			DeleteDump();
		}

		if (!abnormal) 
		{
			DeleteDump();
		}

        isSendingDump = true;
        // We don't resend dump even if it's failed to send. :<
        Util.RPC_Send(new ErrorReport(Version.version, text), new RPCHandlers(
          (req, client) =>
          {
              isSendingDump = false;
          }
        , (req, client) =>
          {
          }
		)
		);          

        return true;
	}
}
