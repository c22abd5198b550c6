// Stands in for Facebook's SDK: FBResult, the answer that a Facebook call hands to its callback.
public class FBResult
{
	string mText;
	string mError;

	public FBResult(string text, string error)
	{
		mText = text;
		mError = error;
	}

	public string Text
	{
		get { return mText; }
	}

	// Null or empty when the call worked.
	public string Error
	{
		get { return mError; }
	}
}
