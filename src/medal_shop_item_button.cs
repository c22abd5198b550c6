/*
 * One item button in the medal shop. SetProduct fills the button's labels from a JsonProductType:
 * the amount (total cash or the product name, depending on the market flag), the price string, the
 * icon, a remaining-time label for dated sales, a once-only marker and a bonus label. A dated
 * product that is not on sale is disabled. OnClick compares the player's victory-medal count with
 * the number in Label_Dollar when canBuy is set, and otherwise shows an already-obtained dialog.
 * The static helpers format dates and total the cash contained in a product.
 */
using System;
using UnityEngine;

public class medal_shop_item_button : MonoBehaviour {


    [HideInInspector]
    public _modal_medal_shop_Anchor Owner;
    public JsonProductType jpt_;
    public bool canBuy = false;

    public UICheckbox Check_Select;

    /// <summary>
    /// Set to false by SetProduct for a dated product that is not on sale, and read through isSale.
    /// </summary>
    bool enableSale = true;

    public UISprite Icon_Cash;
    public UILabel Label_Cash;
    public UILabel Label_Dollar;
    public UILocalize Local_Option;
    public UILabel Label_Bonus;
    public UILabel Label_Date;
    public UISprite Icon_Medal;
    public UISlicedSprite Image_Background;

    bool mInit = false;

    void Start() {
        Init();
    }

    /// <summary>
    /// Runs its body once, whether reached from Start or from SetProduct. SetProduct can therefore
    /// be called before Start.
    /// </summary>
    void Init() {
        if (mInit == false) {
            mInit = true;

            UIHelper.SetActive(Local_Option.gameObject, false);
            UIHelper.SetActive(Label_Bonus.gameObject, false);
            UIHelper.SetActive(Label_Date.gameObject, false);
            Icon_Cash.transform.localScale = 64 * Vector3.one;

        }
    }

    // Update is called once per frame
    void Update() {

    }

    void OnCheck(bool check) {
        if (DebugHelper.enableLog)
            Debug.Log("cash_item_button.OnCheck(" + check + ")");

    }

    void OnClick() {
        if (DebugHelper.enableLog)
            Debug.Log("cash_item_button.OnClick()");

        // When canBuy is set and the player owns a victory-medal entry, a count below the label's
        // value shows the not-enough dialog. int.Parse throws unless the label text is a plain
        // integer. Without a medal entry nothing happens.
        if ( canBuy )
        {
            JsonGameItem item;

            if ( Mode.abs_me.items.TryGetValue("victory-medal", out item) )
            {
                if ( item.count < int.Parse(Label_Dollar.text) )
                {
                    Helper.View.Modal.ShowSimpleAsk("MedalNotEnough");
                    return ;
                }
            }
        }
        else
        {
            Helper.View.Modal.ShowSimpleAsk("MedalShopItemGetAlready");
        }
    }

    void GetItem() {

    }
	public bool isSale
	{
		get {
			return this.enableSale;
		}
	}
	
	/// <summary>
	/// Reformats a date string with the localized format. If parsing fails, the input is returned
	/// unchanged.
	/// </summary>
	public static string ArrangeDate(string dateStr) {

		string ret = dateStr;
		
		try {

			var date = DateTime.Parse(dateStr);
		
			ret = date.ToString(LangConf.GetText("text_product_sales_date_fmt"));
			
		} catch (Exception ex) {
			if ( DebugHelper.enableLog )
				Debug.LogWarning(ex);
		}
		
		return ret;
	}



	public static string GetRemainDateTime(string dateStr) {
		
		string ret = dateStr;

		try {

			DateTime date = DateTime.Parse(dateStr);
			
			// One day is added, so the sale runs through the whole end day. Example: an end date
			// at midnight, checked 12 hours earlier, gives 36 hours remaining.
			date = date.AddDays(1);

			TimeSpan diffDateTime = date - DateTime.Now;
			
			float time = (float)diffDateTime.TotalSeconds;
			
			ret = Util.GetTimeString(time);

		} catch (Exception ex) {
			if ( DebugHelper.enableLog )
				Debug.LogWarning(ex);
		}
		
		return ret;
	}


    public void SetProduct(JsonProductType j) {

        Init();

        jpt_ = j;

        // With this flag, the amount label shows the summed cash from GetTotalCash. Otherwise it
        // shows the product name.
        if (ContentsConfig.use_app01_market)
        {
            int totalCash = GetTotalCash(j);

            Label_Cash.text = string.Format(LangConf.GetText("text_cash_string_format"), totalCash);   // 캐시 구입수량
        }
        else
        {
            Label_Cash.text = j.name;
        }

        Label_Dollar.text = GetRealMoneyString(j);
        Icon_Cash.spriteName = j.sprite;

        bool isOnSaleDate = j.onSaleDate;

        // 이벤트 할인 설정 시간 표기
        if ((j.isDateOnly || isOnSaleDate) == true)
        {
            if ((string.IsNullOrEmpty(j.salesStartDate) == false || string.IsNullOrEmpty(j.salesEndDate) == false))
            {
                string date = string.Empty;

                date = GetRemainDateTime(j.salesEndDate);

                Label_Date.text = string.Format(LangConf.GetText("text_product_sales_limit_date"), date);
                UIHelper.SetActive(Label_Date.gameObject, true);

                if (isOnSaleDate == false)
                {
                    enableSale = false;
                    Check_Select.enabled = false;

                    UIHelper.EnableButton(gameObject, false);
                }
            }
        }

		// 같은 계정에서 한번도 충전한 적이 없는 경우에만
		bool IS_ENABLE_FIRST_CHARGE_DOUBLE = !Util.IsFirstCharged()
											&& Util_ServerValue.IsEnableConfig ("first_charge_double", false);

       // The bonus parsing below runs only when use_app01_market is false.
       bool isGermanyVersion = !ContentsConfig.use_app01_market;

        if (string.IsNullOrEmpty(j.option) == false)
        {
            //첫 구입에만 2배 수웅
            if (j.option.IndexOf("once") >= 0)
            {
                if(isSale)
                Util.AddTwinklePanel(gameObject, false, _twinkle_panel.ArrowDir.Up, false);
                Local_Option.key = "ProductOptionAccountOnce";
				Local_Option.Localize();

                UIHelper.SetActive(Local_Option.gameObject, true);
            }

            if (j.onSaleDate && isGermanyVersion)
            {
                int i = j.option.IndexOf("bonus(");

                if (i >= 0)
                {
                    // Extracts the number between "bonus(" and "%)". Example: "bonus(15%)" with
                    // totalCash 1000 gives 150. With a player force and the first-charge double
                    // active, this becomes 150 × 2 + 1000 = 1300.
                    int j2 = j.option.IndexOf("%)", i + "bonus(".Length);

                    if (j2 >= 0)
                    {
                        string valStr = j.option.Substring(i + "bonus(".Length, j2 - (i + "bonus(".Length));

                        int val = int.Parse(valStr);

                        int bonusCash = j.totalCash * val / 100;

						if ( Mode.abs_me.force != null )
						{
							if ( IS_ENABLE_FIRST_CHARGE_DOUBLE == true )
							{
								bonusCash = (bonusCash * 2) + j.totalCash;
							}
						}

                        Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), bonusCash);
                        UIHelper.SetActive(Label_Bonus.gameObject, true);
                    }
                }
            }
            else if ( Mode.abs_me.force != null )
            {
				if ( IS_ENABLE_FIRST_CHARGE_DOUBLE == true )
				{
	                int bonusCash = GetTotalCash(j);
	
	                Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), bonusCash);
	                UIHelper.SetActive(Label_Bonus.gameObject, true);
				}
			}
        }
		else if ( Mode.abs_me.force != null )
        {
			if ( IS_ENABLE_FIRST_CHARGE_DOUBLE == true )
			{
				int bonusCash = GetTotalCash(j);
				Label_Bonus.text = string.Format(LangConf.GetText("text_product_cash_sales_bonus"), bonusCash);
				UIHelper.SetActive(Label_Bonus.gameObject, true);
			}
        }


        UI.ControlCenter.FitAspectRatio(Icon_Cash);

    }

    /// <summary>
    /// Adds arg × count for each item whose meta type has the category "cash". Example: arg "100"
    /// with count 3 adds 300. Items missing from the meta table add nothing, and a parse error is
    /// logged and that item skipped.
    /// </summary>
    public static int GetTotalCash(JsonProductType j)
    {
        int totalCash = 0;

        for (int idx = 0; idx < j.items.Length; idx++)
        {
            var item = j.items[idx];

            try
            {
                JsonGameItemType jgit;

                if (Mode.meta.gameItemTypes.TryGetValue(item.id, out jgit) == true)
                {
                    if (jgit.category == "cash")
                    {
                        totalCash += int.Parse(jgit.arg) * item.count;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.ToString());
            }

        }

        return totalCash;

    }

    /// <summary>
    /// Both branches format the same price field and differ only in the localized format key.
    /// </summary>
    string GetRealMoneyString(JsonProductType j) {

        string ret;

        if (ContentsConfig.use_app01_market)
        {
            ret = string.Format(LangConf.GetText("money_format_pritadex"), j.google_play);
        }
        else
        {
            ret = string.Format(LangConf.GetText("money_format_android"), j.google_play);
        }

        return ret;
    }

}
