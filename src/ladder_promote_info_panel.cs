/*
 * Shows progress in a promotion or demotion series from a rating. A null rating or an empty status
 * hides the panel; status "up" selects the promotion texts and any other status the demotion
 * texts, and each icon shows a win, a loss or an unplayed match.
 */
using UnityEngine;

public class ladder_promote_info_panel : MonoBehaviour {
	public GameObject Panel;
	public UISprite[] Sprite_Icons;
	private Vector3[] Scale_Icons;
	public UILocalize Local_Title;
	public WCPopupHelp Help_Promote;

	// Use this for initialization
	void Start ()
	{
		ShowPanel(false);
	}

	/// <summary>
	/// Icon scales are cached at load, so every resize in Refresh starts from the icon's scale at
	/// that moment and not from an already resized one.
	/// </summary>
	void Awake()
	{
		Scale_Icons = new Vector3[Sprite_Icons.Length];
		for(var i = 0; i < Sprite_Icons.Length; ++i)
		{
			Scale_Icons[i] = Sprite_Icons[i].transform.localScale;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Refresh(JsonRating rating)
	{
		if(rating == null || string.IsNullOrEmpty(rating.status))
		{
			ShowPanel(false);
		}
		else
		{
			ShowPanel(true);
			
			bool bPromote = rating.status == "up";

			if(Help_Promote != null)
			{
				Help_Promote.langHelpPrefix = bPromote ? "ladder_promote" : "ladder_demote";
			}
			
			Local_Title.key = bPromote ? "ladder_promote_combat_title" : "ladder_demote_combat_title";
			Local_Title.Localize();

			for(var i = 0; i < Sprite_Icons.Length; ++i)
			{
				// Icon i counts as played only if promote_result has an entry at i: with [true,
				// false] and three icons, they show win, lose and unknown.
				bool played = (rating.promote_result != null &&
						i < rating.promote_result.Length);
				bool bIsWin = played && rating.promote_result[i];
				Sprite_Icons[i].spriteName = GetSprite(played, bIsWin);
				
				Util.ResizeFixedSizeSprite(Sprite_Icons[i], Scale_Icons[i]);
			}
		}
	}
	
	private void ShowPanel(bool show)
	{
		UIHelper.SetActive(Panel, show);
	}
	
	private string GetSprite(bool played, bool isWin)
	{
		if(played)
		{
			return isWin ? "ladder_attack_win" : "ladder_attack_lose";
		}
		else
		{
			return "ladder_attack_unknown";
		}
	}
}
