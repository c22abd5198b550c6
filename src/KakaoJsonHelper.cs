/*
 * Parses a JSON string into a Kakao.JsonLocalUser and returns the filled instance.
 */
using UT.JSON;

public class KakaoJsonHelper
{
    public static Kakao.JsonLocalUser Load(string json)
    {
        Kakao.JsonLocalUser instance = null;
        Kakao.JSON.Loader.Parse(Parser.ParseJSON(json), out instance);
        return instance;
    }
}
