// Stands in for Facebook's SDK: the callback types and the HTTP method of the Facebook namespace.
namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET,
		POST
	}
}
