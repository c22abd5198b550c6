// Stands in for Crittercism's crash reports: the setup is accepted and no report is ever sent.
public class CrittercismConfig
{
	bool mLogcatReportingEnabled;
	string mCustomVersionName;

	public void SetLogcatReportingEnabled(bool enabled)
	{
		mLogcatReportingEnabled = enabled;
	}

	public void SetCustomVersionName(string versionName)
	{
		mCustomVersionName = versionName;
	}
}

public class CrittercismAndroid
{
	public static void Init(string appId, CrittercismConfig config)
	{
	}
}
