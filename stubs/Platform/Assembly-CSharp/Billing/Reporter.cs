// Stands in for the billing library's payment report to Kakao: accepted and sent nowhere.
// Built into Assembly-CSharp because it takes the game's JsonProductType.
namespace Billing
{
	public class Reporter
	{
		public static void SendPaymentInfoToKakao(JsonProductType productType, int amount)
		{
		}
	}
}
