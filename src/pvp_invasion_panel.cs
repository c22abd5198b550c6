/*
 * Shows an opponent's name, level and resources before an attack and starts the invasion.
 * SetEnemyInfo fills the labels, restores the resource icons to the scales Init captured, and sets
 * up both NPC portraits. OnStartInvasion checks the visiting and same-nationality rules, then asks
 * through CheckGoOperation before handing the stored enemy to PVPHelper.StartInvasion. The attack
 * button is hidden when the player is visiting a basecamp and PvP on visits is disabled; this is
 * checked on enable, in SetEnemyInfo and on click.
 */
using UnityEngine;
using Facebook;
using static Helper.View;

/**
 * 攻撃用戦闘開始UI（相手の情報を含む） **/
public class pvp_invasion_panel : UI.ScriptBase 
{
	public WWWTexture FaceTexture;
	public UILabel Label_Name;
	public UILabel Label_Level;
	public GameObject Button_Action;
	public UILabel Label_Supply;
	public UILabel Label_Fuel;
	public UILabel Label_Coin;
    public UISprite Icon_Supply;
    public UISprite Icon_Fuel;
    public UISprite Icon_Coin;
	
	public NPCAdjutant MyNPC;
	public NPCAdjutant EnemyNPC;

    /// <summary>
    /// Icon scales captured once in Init and reapplied after the resource labels change.
    /// </summary>
    private Vector3 orgIconSupply;
    private Vector3 orgIconFuel;
    private Vector3 orgIconCoin;
    
	/// <summary>
	/// Set by SetEnemyInfo; while it is null, OnStartInvasion does nothing after its checks.
	/// </summary>
	private JsonForce mEnemy;
	
    public GameObject Panel_Attack;
    
    private bool mInit = false;

	void Start () 
	{
        // The panel starts hidden; ShowDialog and HideDialog toggle it by layer.
        UIHelper.HideFromStart(gameObject);
        
		Init();
	}
    
    void Init()
    {
        if (!mInit)
        {
            mInit = true;
            
            MyNPC.Init();
            EnemyNPC.Init();

            // Captured before any label is set, so these are the prefab's own scales.
            orgIconSupply = Icon_Supply.transform.localScale;
            orgIconFuel = Icon_Fuel.transform.localScale;
            orgIconCoin = Icon_Coin.transform.localScale;
        }
	}

	void Update()
	{
		MyNPC.Update();
		EnemyNPC.Update();
	}
	
    private void HideDialog()
	{
        UIHelper.ShowByLayer(gameObject, false);
    }
    
	private void ShowDialog()
	{
        UIHelper.ShowByLayer(gameObject, true);
	}
    
    private void HideAttackButton()
    {
        if (Panel_Attack != null) {
            UIHelper.SetActive(Panel_Attack, false);
        }
    }
    
    private void OnEnable()
    {
        if (Mode.IsVisitingBasecamp() && !ContentsConfig.enable_pvp_on_visit) {
            HideAttackButton();
        }
        
        MyNPC.Refresh();
        EnemyNPC.Refresh();
    }
    
	public void SetEnemyInfo( JsonForce enemy)
	{
		Init();

		mEnemy = enemy;
		Label_Name.text = enemy.nickname;
        Label_Level.text = enemy.level.ToString();
		Label_Supply.text = enemy.supply.ToString();
		Label_Fuel.text = enemy.fuel.ToString();
		Label_Coin.text = enemy.coin.ToString();
        
        // リサイズおかしくなってしまうのを修正！
        Util.ResizeFixedSizeSprite(Icon_Supply, orgIconSupply);
        Util.ResizeFixedSizeSprite(Icon_Fuel, orgIconFuel);
        Util.ResizeFixedSizeSprite(Icon_Coin, orgIconCoin);

        if (Mode.IsVisitingBasecamp() && !ContentsConfig.enable_pvp_on_visit) {
            HideAttackButton();
        }
    
        UIHelper.SetMyNPC(MyNPC);
        UIHelper.SetEnemyNPC(EnemyNPC, enemy);
    }
	
	private void OnStartInvasion()
	{
        if (DebugHelper.enableLog)
        {
            Debug.Log("OnStartInvasion");
        }
        
        if (Mode.IsVisitingBasecamp() && !ContentsConfig.enable_pvp_on_visit) {
            HideAttackButton();
            return;
        }
        
        // Compares the nationality of Mode.me's force with Mode.abs_me's force and refuses the
        // attack when they match, unless same-nationality PvP is enabled.
        if (!ContentsConfig.enable_same_nationality_pvp && Mode.me.force.nationality == Mode.abs_me.force.nationality)
        {
            Modal.ShowSimpleConfirm("CannotPVPSameNationality",null);
            return;
        }
        
        if (mEnemy != null) {
          UT.CombatViewHelper.CheckGoOperation(new Helper.View.SimpleAskDialog.Delegate(this.StartInvasion));
        }
	}
    
    private void StartInvasion()
    {
        PVPHelper.StartInvasion(mEnemy);
    }
}
