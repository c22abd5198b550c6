// Stands in for Kakao's SDK: the friends list, friends who play the game and friends who don't.
namespace Kakao
{
	public class JsonFriends
	{
		public JsonFriend[] app_friends_info;
		public JsonFriend[] friends_info;
	}
}
