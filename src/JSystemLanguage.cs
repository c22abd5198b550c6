/// <summary>
/// A language table: its version and one item per text.
/// </summary>
public class JSystemLanguage
{
	public string version;
	public JLanguageItem[] data;
}
