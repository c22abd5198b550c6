/*
 * Shows one purchasable cash product as a selectable row in the cash-charge dialog. SetProduct
 * fills in the name or cash amount, price, icon, a sales-period countdown and optional badges for
 * once-per-account products and bonus cash, and it can mark the product as not on sale. The static
 * helpers format sale dates, compute the time left until the end of a sale's last day, and total
 * the cash a product grants. Init runs from both Start and SetProduct, and mInit makes its reset
 * of the checkbox and badges happen at most once. Checking the row writes a description into the
 * parent dialog's comment label.
 */
using UnityEngine;
using System;

public class cash_item_button : MonoBehaviour
{
    [HideInInspector]
    public _modal_cash_charge_Anchor Owner;
    public UICheckbox Check_Select;
    public UISprite Icon_Cash;
    public UILabel Label_Cash;
    public UILabel Label_Dollar;
    public UILocalize Local_Option;
    public UILabel Label_Bonus;
    public UILabel Label_Date;
    
    public JsonProductType jpt_;

    bool mInit = false;
    /// <summary>
    /// Starts true and is cleared by SetProduct for a date-limited product that is not on sale;
    /// read through isSale.
    /// </summary>
    bool enableSale = true;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (!mInit)
        {
            mInit = true;
            Check_Select.isChecked = false;
            UIHelper.SetActive(Local_Option.gameObject, false);
            UIHelper.SetActive(Label_Bonus.gameObject, false);
            UIHelper.SetActive(Label_Date.gameObject, false);
        }
    }

    void Update()
    {
    }
    
    public bool isSale
    {
        get
        {
            return enableSale;
        }
    }

    /// <summary>
    /// Formats a parseable date with the localized format string; if parsing fails the input is
    /// returned unchanged, and the exception is logged only when debug logging is on.
    /// </summary>
    public static string ArrangeDate(string dateStr)
    {
        string ret = dateStr;
        try
        {
            DateTime dt = DateTime.Parse(dateStr);
            ret = dt.ToString(LangConf.GetText("text_product_sales_date_fmt"));
        }
        catch (Exception e)
        {
            if (DebugHelper.enableLog)
                Debug.LogWarning(e);
        }
        return ret;
    }

    public static string GetRemainDateTime(string dateStr)
    {
        string ret = dateStr;
        try
        {
            // Parsing goes through DateTime.Parse with the current culture, and the result is
            // compared against local DateTime.Now.
            DateTime dt = DateTime.Parse(dateStr);
            dt = dt.AddDays(1);  // 종료일 24시까지
            TimeSpan diff = dt - DateTime.Now;
            float remainSecond = (float)diff.TotalSeconds;
            ret = Util.GetTimeString(remainSecond);
        }
        catch (Exception e)
        {
            if (DebugHelper.enableLog)
                Debug.LogWarning(e);
        }
        return ret;
    }

    public void SetProduct(JsonProductType j)
    {
        Init();
        jpt_ = j;

        // With the app01 market flag the row shows the summed cash; otherwise it shows the
        // localized name, falling back to j.name when the lookup returns the id itself.
        if (ContentsConfig.use_app01_market)
        {
            int totalCash = GetTotalCash(j);            
            Label_Cash.text = string.Format(LangConf.GetText("text_cash_string_format"), totalCash);
        }
        else
        {
            string nameText = LangConf.GetText(j.id);
            if (nameText == j.id)
                nameText = j.name;

            Label_Cash.text = nameText;
        }

        Label_Dollar.text = GetRealMoneyString(j);
        // Icon
        Icon_Cash.spriteName = j.sprite;
        
        // sales date setting
        bool isSaleItem = j.onSaleDate;
        // A countdown appears for date-limited or on-sale products that have either date set; a
        // date-limited product that is not on sale also gets its checkbox and button disabled.
        if(j.isDateOnly || isSaleItem)
        {
            if (!string.IsNullOrEmpty(j.salesStartDate) || !string.IsNullOrEmpty(j.salesEndDate))
            {
                string periodText = string.Empty;
                periodText = GetRemainDateTime(j.salesEndDate);
                Label_Date.text = string.Format(LangConf.GetText("text_product_sales_limit_date"), periodText);
                UIHelper.SetActive(Label_Date.gameObject, true);

                if (!isSaleItem)
                {
                    enableSale = false;
                    Check_Select.enabled = false;
                    UIHelper.EnableButton(gameObject, false);
                }
            }
        }

        bool available_pritadex = !ContentsConfig.use_app01_market;
        // The first-charge bonus applies only when the player has not charged before and the
        // server config first_charge_double is on, which defaults to off.
        bool isFirstCharge = !Util.IsFirstCharged() && Util_ServerValue.IsEnableConfig("first_charge_double", false);

        // Sale-Option
        if (!string.IsNullOrEmpty(j.option))
        {
            // This is a substring match, so any option containing once gets the once-per-account
            // badge; the twinkle effect is added only while the product is on sale.
            if (j.option.IndexOf("once") >= 0)
            {
                if (isSale)
                {
                    Util.AddTwinklePanel(gameObject);
                }
                Local_Option.key = "ProductOptionAccountOnce";
                Local_Option.Localize();
                UIHelper.SetActive(Local_Option.gameObject, true);
            }
            if (j.onSaleDate && available_pritadex)
            {
                // Reads N from text of the form bonus(N%); e.g. bonus(20%) with totalCash 500
                // gives 100, and with the first-charge bonus 100 * 2 + 500 = 700.
                int bonusPos = j.option.IndexOf("bonus(");
                if (bonusPos >= 0)
                {
                    int closePos = j.option.IndexOf("%)", bonusPos + 6);
                    if (closePos >= 0)
                    {
                        string bonusParam = j.option.Substring(bonusPos + 6, closePos - (bonusPos + 6));
                        int bonusVal = int.Parse(bonusParam);
                        int bonusCash = j.totalCash * bonusVal / 100;
                        if (Mode.abs_me.force != null)
                        {
                            if (isFirstCharge)
                                bonusCash = bonusCash * 2 + j.totalCash;
                        }

                        Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), bonusCash);
                        UIHelper.SetActive(Label_Bonus.gameObject, true);
                    }
                }
            }
            else if (Mode.abs_me.force != null)
            {
                // Without a sale bonus, a first-charge player sees the product's cash total as the
                // bonus amount.
                if (isFirstCharge)
                {
                    int totalCash = GetTotalCash(j);
                    Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), totalCash);
                    UIHelper.SetActive(Label_Bonus.gameObject, true);
                }
            }
        }
        else if (Mode.abs_me.force != null)
        {
            if (isFirstCharge)
            {
                int totalCash = GetTotalCash(j);
                Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), totalCash);
                UIHelper.SetActive(Label_Bonus.gameObject, true);
            }
        }
    }

    /// <summary>
    /// For each item whose game item type has category cash, adds arg parsed as an integer times
    /// the item count; e.g. args of 100 with counts 3 and 1 give 400. An item with no type or a
    /// non-cash category adds nothing, and a parse error is logged and that item skipped.
    /// </summary>
    public static int GetTotalCash(JsonProductType j)
    {
        int cashMoney = 0;
        for (int i = 0; i < j.items.Length; ++i)
        {       
            var options = j.items[i];
            try
            {
                JsonGameItemType gv;
                if (Mode.meta.gameItemTypes.TryGetValue(options.id, out gv))
                {
                    if (gv.category == "cash")
                        cashMoney += int.Parse(gv.arg) * options.count;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        
        return cashMoney;
    }

    string GetRealMoneyString(JsonProductType j)
    {
        string ret = string.Empty;
        if (ContentsConfig.use_app01_market)
        {
            ret = string.Format(LangConf.GetText("money_format_pritadex"), j.google_play);
        }
        else
        {
            string currency_code = string.Empty;
            if (AndroidManager.Instance._skuInfo != null)
            {
                // When the store's SKU list has this product id, its price string is written into
                // j.google_play, so the product object keeps the store price after this call.
                foreach (GoogleSkuInfo sku in AndroidManager.Instance._skuInfo)
                {
                    if (sku.productId == j.id)
                    {
                        currency_code = sku.price_currency_code;
                        j.google_play = sku.price;
                    }
                }
            }
            ret = string.Format(LangConf.GetText("money_format_android"), j.google_play);
            
            Debug.Log("countryCode---------------------" + Version.getCountryCode());
        }
        return ret;
    }

    void OnCheck(bool check)
    {
        
        // The checkbox state decides, not the check argument: the cash-ticket icon gets the period
        // description and every other product the general cash description.
        if (Check_Select.isChecked)
        {
            {
                if (Icon_Cash.spriteName == "cash-ticket")
                {

                    string msg = LangConf.GetText("period1_description");

                    _modal_cash_charge_Anchor modalCashDlg = gameObject.GetComponentInParent<_modal_cash_charge_Anchor>();
                    if (null != modalCashDlg)
                    {
                        modalCashDlg.mCommentLabel.text = msg;
                    }
                }
                else
                {
                    string msg = LangConf.GetText("WarstoryCashDesc");

                    _modal_cash_charge_Anchor modalCashDlg = gameObject.GetComponentInParent<_modal_cash_charge_Anchor>();
                    if (null != modalCashDlg)
                    {
                        modalCashDlg.mCommentLabel.text = msg;
                    }
                }
            }
           
        }

        if (DebugHelper.enableLog)
            Debug.Log("cash_item_button.OnCheck(" + check + ")");
    }
}
