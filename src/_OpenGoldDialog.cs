/*
 * On click, picks the first product in the "money" category that has a known product type and
 * sends a request to buy one unit of it. On success, the response's force value is pushed into the
 * network helper, and the bought product id is passed on for a follow-up check. The error handler
 * does nothing.
 */
using UnityEngine;
using System.Collections;

public class _OpenGoldDialog : UI.ClickHandler
{
    protected override IEnumerator TurnOnTarget()
    {
        yield return null;

        if (DebugHelper.enableLog)
        {
            Debug.Log("NOT COMPLETED");
        }

        JsonProductType product = null;
        int btnidx = 0;
        if (Mode.meta.productCategories.ContainsKey("money"))
        {
            JsonProductCategory temp = Mode.meta.productCategories["money"];
            if(temp.products != null && temp.products.Count > 0)
            {
                // The first id found in productTypes is taken at index 0 and the loop stops there.
                foreach (var varP in temp.products)
                {
                    if (Mode.meta.productTypes.ContainsKey(varP))
                    {
                        if (btnidx == 0)
                        {
                            product = Mode.meta.productTypes[varP];
                            break;
                        } else if (btnidx == 1)
                        {

                        }
                        ++btnidx;
                    }
                }
            }
        }
        
        buyProduct(product, 1);
    }

	public void buyProduct(JsonProductType product, int quantity)
	{
		string pid = product.id;
		BuyProduct req = new BuyProduct(pid, quantity, 0);

		// The success delegate casts its argument back to BuyProduct to read the response and
		// product id.
		Util.RPC_Send(req, new RPCHandlers(new Delegate.MyOKHandler(delegate(object req0, RPCClient client)
		{
			BuyProduct req2 = req0 as BuyProduct;

			Helper.Net.update_force(req2.response.force);
			
            FenrevioModule.CheckBuyProduct(req2.productID);
		})
		, new Delegate.MyErrorHandler(delegate(object req1, RPCClient client)
		{
  		})
		));

	}

}
