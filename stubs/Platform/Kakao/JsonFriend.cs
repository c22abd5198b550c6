// Stands in for Kakao's SDK: one friend of the signed-in Kakao user, with the Facebook fields the game adds.
namespace Kakao
{
	public class JsonFriend
	{
		public string facebook_id;
		public string nickname;
		public string friend_nickname;
		public string profile_image_url;
		public bool message_blocked;
		public bool app_installed;
	}
}
