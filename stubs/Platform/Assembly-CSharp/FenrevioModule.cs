// Stands in for the publisher's purchase tracking: its checks are accepted and record nothing.
// Built into Assembly-CSharp because CheckPayment takes the game's JsonProductType.
public class FenrevioModule
{
	public static void CheckBuyProduct(string productID)
	{
	}

	public static void CheckPayment(JsonProductType product)
	{
	}
}
