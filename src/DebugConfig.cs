/// <summary>
/// Switches for the developer's tools; all are off in a normal game.
/// </summary>
public class DebugConfig
{
	public static bool enableDebug = false;
	public static bool isBattleEditor = false;
	public static bool isMapEditor = false;

	/// <summary>
	/// Makes the next combat completion fail, to try the error dialog.
	/// </summary>
	public static bool forceCombatCompleteError = false;

	/// <summary>
	/// Every operation map counts as open only in a debug game.
	/// </summary>
	public static bool IsOpenAllOperation()
	{
		return enableDebug;
	}

	public static void SetMapEditor(bool enable)
	{
		isMapEditor = enable;
	}
}
