/*
 * Builds the aide house dialog with one category, listing the aide types of the player's
 * nationality. Each column gets a picture handler that opens the manage dialog for an owned aide
 * and a button handler that calls Select. Select either appoints an owned aide or buys one, and
 * Send allows one request at a time, showing the loading wait and refreshing every column when the
 * server reports success.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// An aide column's button: an aide the player has is appointed, another is bought.
    /// </summary>
    public class _SelectAdjutant : ClickHandler<AdjutantHandler>
    {
        public JsonAideType aideType;

        protected override IEnumerator OnClickTarget()
        {
            yield return null;
            Owner.Select(aideType);
        }
    }

    /// <summary>
    /// An aide column's picture: an aide the player has opens its manage dialog.
    /// </summary>
    public class _ManageAdjutant : ClickHandler<AdjutantHandler>
    {
        public JsonAideType aideType;

        protected override IEnumerator OnClickTarget()
        {
            yield return null;
            if (Mode.HasNPC(aideType))
            {
                Helper.View.PopupNPCManageDialog(aideType);
            }
        }
    }

    /// <summary>
    /// The aide house dialog: the aides of the player's side, to buy and to appoint.
    /// </summary>
    public class AdjutantHandler : BuildDialogHandlerBase
    {
        /// <summary>
        /// True while a request is out; Select ignores clicks until one of Send's handlers clears
        /// it.
        /// </summary>
        bool requested = false;

        public override int categoryCount
        {
            get
            {
                return 1;
            }
        }

        protected override string GetCategoryText(int _idx)
        {
            return "text_category_aide";
        }

        protected override void PrepareCategory()
        {
            startCategoryIndex = 0;
        }

        protected override IEnumerable GetProduct(int _idx)
        {
            foreach (JsonAideType jat in Mode.meta.aideTypes.Values)
            {
                if (jat.nationality == Mode.nationality)
                {
                    yield return jat;
                }
            }
        }

        protected override void AddColumn(int _idx, object _pt)
        {
            JsonAideType jat = (JsonAideType)_pt;

            _dialog_column dc = AddColumn(Owner.Products_Grid);
            NPCList.ResetNPCInfo(dc, jat, false);

            _ManageAdjutant manage = dc.Product.Button.AddComponent<_ManageAdjutant>();
            manage.aideType = jat;
            manage.SetOwner(this);

            _SelectAdjutant select = dc.Normal.Button.AddComponent<_SelectAdjutant>();
            select.aideType = jat;
            select.SetOwner(this);

            // The tag name joins the dialog's tag with the aide id, so each column can be found by
            // the aide it shows.
            ObjectTag.Tagging(dc.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, jat.id));
        }

        public void RefreshAll()
        {
            // Each column's ownerData is cast to its aide type; null columns are skipped.
            foreach (_dialog_column dc in Owner.columns_)
            {
                if (dc != null)
                {
                    NPCList.ResetNPCInfo(dc, (JsonAideType)dc.ownerData, true);
                }
            }
        }

        /// <summary>
        /// Cash is asked for first; an aide with neither price needs nothing to be bought.
        /// </summary>
        public void Select(JsonAideType jat)
        {
            if (requested)
            {
                return;
            }

            if (Mode.HasNPC(jat))
            {
                // Appointing the aide that is already current for the player's side (chosen by
                // Util.IsUS) sends nothing.
                if (Mode.GetNPCType(Util.IsUS()) != jat.id)
                {
                    Send(new SelectAide(jat.id));
                }
                return;
            }

            // A cash price wins over a coin price: with a price of 50 and 30 cash, the cash dialog
            // opens; with 80 cash, the player confirms first.
            if (jat.cash > 0)
            {
                if (Mode.abs_me.force.cash < jat.cash)
                {
                    Helper.View.PopupCashDialog();
                    return;
                }
                // Send runs only on confirmation; with no cancel handler, cancelling leaves
                // requested false and nothing is sent.
                Helper.View.Modal.ShowCashBuyAsk(jat.name, jat.cash, delegate() { Send(new BuyAide(jat.id)); }, null);
            }
            else if (Mode.abs_me.force.coin >= jat.coin)
            {
                Send(new BuyAide(jat.id));
            }
        }

        void Send(RPCRequest req)
        {
            // Set before sending, so a second click during the round trip is ignored.
            requested = true;
            Util.ShowLoadingWait(true);
            Util.RPC_Send(req, new RPCHandlers(
                delegate(object r, RPCClient client)
                {
                    requested = false;
                    Util.ShowLoadingWait(false);
                    RefreshAll();
                },
                delegate(object r, RPCClient client)
                {
                    // On error the loading wait is hidden and clicks are allowed again, but the
                    // columns are not refreshed.
                    requested = false;
                    Util.ShowLoadingWait(false);
                }));
        }
    }
}
