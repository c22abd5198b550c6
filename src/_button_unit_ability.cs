/*
 * Ability slot button that starts locked, can show an unlock cost item, and switches to opened
 * once, optionally playing an award effect. The cost item ID, count and localized name are stored
 * and exposed through read-only properties after ShowCost.
 */
using UnityEngine;

public class _button_unit_ability : MonoBehaviour
{
    private enum State : int
    {
        /// <summary>
        /// Lock is 0, so mState begins locked as the field's default value.
        /// </summary>
        Lock = 0,
        Opened,
    }

    public UISprite Sprite_BG;
    public UISprite Sprite_Icon;
    public UILabel Label_Name;
    public GameObject Panel_Lock;
    public GameObject Panel_Cost;
    public UILabel Label_Cost;

    private State mState;
    private Vector3 orgScale;
    private string mItemID = string.Empty;
    private int mItemCount = 0;
    private string mItemName = string.Empty;

    public string openItemID { get { return mItemID; } }
    public int openItemCount { get { return mItemCount; } }
    public string openItemName { get { return mItemName; } }

    public string ability;

    public bool isOpened { get { return mState == State.Opened; } }

    void Awake()
    {
        // Read in Awake so the scale is known before any SetIcon call made from another object's
        // Start.
        orgScale = Sprite_Icon.transform.localScale;
        UIHelper.SetActive(Label_Name.gameObject, false);
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetOpen(bool newOpen)
    {
        // Only the first transition does anything; repeated calls leave the state, effect and cost
        // untouched. The item count is zeroed, but the ID and name keep their last values.
        if (mState != State.Opened)
        {
            mState = State.Opened;
            UIHelper.SetActive(Panel_Lock, false);
            if (newOpen)
            {
                Util.AddFX(gameObject, WarcloudApp.BC.FX.AwardUnitBonusPrefab, Vector3.zero);
            }
            HideCost();
            mItemCount = 0;
        }
    }

    public void HideCost()
    {
        UIHelper.SetActive(Panel_Cost, false);
    }

    public void ShowCost(string itemID, int itemCount)
    {
        UIHelper.SetActive(Panel_Cost, true);

        JsonGameItemType git;
        // An unknown item ID leaves the label and openItemName as they were, while the ID and
        // count are still stored.
        if (Mode.meta.gameItemTypes.TryGetValue(itemID, out git))
        {
            mItemName = UI.TooltipUtil.GetGenericItemName(git.name, itemCount, true);
            Label_Cost.text = mItemName;
        }

        mItemID = itemID;
        mItemCount = itemCount;
    }

    public void SetIcon(string abilityID, string spriteName, string abilityName)
    {
        ability = abilityID;
        Sprite_Icon.spriteName = spriteName;
        Util.ResizeFixedSizeSprite(Sprite_Icon, orgScale);

        UIHelper.SetActive(Label_Name.gameObject, true);
        Label_Name.text = abilityName;
    }
}
