// Stands in for Kakao's SDK: the signed-in user, with the Facebook id the game adds.
namespace Kakao
{
	public class JsonLocalUser
	{
		public string user_id;
		public string nickname;
		public string profile_image_url;
		public string facebookid;
	}
}
