/*
 * Plain holder of public GameObject references, with no loading or caching logic; the fields stay
 * null until other code assigns them. The class is not marked [Serializable], so Unity will not
 * serialize it as a nested field.
 */
using UnityEngine;

public class _BasecampSharedObjects
{
    public GameObject BuildCommand;

    public GameObject BuildLocation;

    public GameObject BuildSell;

    public GameObject BuildSellUnit;

    public GameObject BuildUpgrade;

    public GameObject ProductCancel;

    public GameObject ConstructCancel;

    public GameObject BuildInstant;

    public GameObject Arsenal;

    public GameObject UnitCount;

    public GameObject CommonTooltip;

    public GameObject UnitInfoDialog;

    public GameObject CenterHelp;

    public GameObject UnitCommand;

    public GameObject MapExpand;

    public GameObject ExchangePurchase;
}
