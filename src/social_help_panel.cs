using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Panel shown while visiting a friendly neighbor's base: who it is and how many helps are left,
/// one slot per help. Helps are given by touching the neighbor's buildings and units.
/// </summary>
public class social_help_panel : UI.ScriptBase
{
    /// <summary>
    /// The targets of a bulk support, item by item: a category and the target it applies to.
    /// </summary>
    public class BulkSupportInfo
    {
        public List<string> categoryList = new List<string>();
        public List<string> targetsList = new List<string>();

        public void Clear()
        {
            categoryList.Clear();
            targetsList.Clear();
        }
    }

    public WWWTexture FaceTexture;
    public UILabel Label_Name;
    public UILabel Label_Level;
    public UILabel Label_FameLevel;
    public UISprite Sprite_ProfileBG;
    public NPCAdjutant NPC;

    public social_help_button[] Item_Icons;
    private bool[] mAvailable;

    bool mInit = false;

    private void Start()
    {
        UIHelper.HideFromStart(this.gameObject);
        Init();
    }

    void Init()
    {
        if ( mInit == false )
        {
            mInit = true;
            this.NPC.Init();

            mAvailable = new bool[Item_Icons.Length];
            for ( int i = 0; i < Item_Icons.Length; i++ )
            {
                mAvailable[ i ] = false;
                UIHelper.SetActive(Item_Icons[i].gameObject, false);
            }
        }
    }

    void OnDisable()
    {
        UI.TooltipHelper.BCCenterHelp.Hide();
    }

    void Update()
    {
        this.NPC.Update();
    }

    void HideDialog()
    {
        UIHelper.ShowByLayer( this.gameObject, false );
    }

    void ShowDialog()
    {
        UIHelper.ShowByLayer( this.gameObject, true );
    }

    public void SetFriendInfo( JsonNeighbor jn )
    {
        Label_Name.text = UIHelper.GetNeighborName(jn.id);
        Label_Level.text = jn.level.ToString();
        Label_FameLevel.text = jn.fame_level.ToString();

        UIHelper.SetFace(jn, FaceTexture);

        Sprite_ProfileBG.color = Util.GetNationalityColor( jn.nationality );

        UIHelper.SetNeighborNPC(NPC, jn);
    }

    public void SetHelpCount( int count )
    {
        Init();

        // Slots below count are available: with 6 slots and count 3, slots 0 to 2 show.
        for ( int i = 0; i < Item_Icons.Length; i++ )
        {
            mAvailable[ i ] = i < count;
            UIHelper.SetActive( Item_Icons[i].gameObject, mAvailable[ i ] );
        }
    }

    public int availableCount
    {
        get
        {
            int count = 0;
            for ( int i = 0; i < mAvailable.Length; i++ )
            {
                if ( mAvailable[ i ] ) count++;
            }
            return count;
        }
    }

    /// <summary>
    /// A lower count takes slots away from the last one down; a higher count sets them again.
    /// </summary>
    public void ChangeHelpCount( int count )
    {
        Init();

        if ( count > availableCount )
        {
            SetHelpCount( count );
            return;
        }

        for ( int i = Item_Icons.Length - 1; i >= 0 && availableCount > count; i-- )
        {
            if ( mAvailable[ i ] )
            {
                mAvailable[ i ] = false;
                UIHelper.SetActive( Item_Icons[i].gameObject, false );
            }
        }
    }

    /// <summary>
    /// A touched slot shows how helps are given, or that none are left.
    /// </summary>
    public void ThrowItem( int index )
    {
        Init();

        if ( index >= 0 && index < mAvailable.Length && mAvailable[ index ] )
        {
            UI.TooltipHelper.BCCenterHelp.Show("SocialHelpStartHelp");
        }
        else
        {
            UI.TooltipHelper.BCCenterHelp.Show("SocialHelpNoItem");
        }
        SFXTable.Play( SFX.CLICK_1 );
    }
}
