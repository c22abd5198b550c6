/*
 * Shows a rank-change dialog that compares the previous and new JsonRankInfo by order to pick a
 * promotion or demotion look: frame and background sprites, title and text, NPC emotion, sound and
 * a bobbing arrow. A null previous rank counts as a first promotion, with no arrow and no
 * leadership table. Init runs once to record the icon scale and arrow position; SetRank calls it
 * itself, so it may run before Start.
 */
using UnityEngine;

public class rank_change_dialog : MonoBehaviour
{
	public NPCAdjutant NPC;
	public UILabel	Label_Title;
	public UILabel	Label_Text;
	public UISprite	Sprite_Deco;
	public UISlicedSprite	Sprite_Frame;
	public UISprite	Sprite_RankIcon;
	public UILabel	Label_RankIcon;
	public UISprite	Sprite_RankArrow;
	
	public GameObject Panel_Leadership;
	public UISprite	Sprite_Leadership;
	public UILabel	Label_Leadership;
	
	Vector3 orgIconScale, orgArrowPos;
	
	bool mInit;

	void Start()
	{
		Init();
	}
	
	void Init()
	{
		if (false == mInit)
		{
			NPC.Init();
			
			orgIconScale = Sprite_RankIcon.transform.localScale;
			orgArrowPos = Sprite_RankArrow.transform.localPosition;
			
			mInit = true;
		}
	}
	
	void Update () 
	{
		NPC.Update();
	}
	
	/// <summary>
	/// Picks the NPC face from Util.IsUS applied to the given language title; SetRank uses the
	/// argument-less Util.IsUS instead.
	/// </summary>
	void UpdateNPCFace(string langTitle)
	{
		bool isUS = Util.IsUS(langTitle);
		NPC.SetFace(Mode.GetNPCType(isUS));
	}
	
	public void SetRank(JsonRankInfo prevRank, JsonRankInfo newRank)
	{
		Init();
		
		NPC.SetFace(Mode.GetNPCType(Util.IsUS()));
		
		Sprite_RankIcon.spriteName = newRank.sprite;
		Label_RankIcon.text = newRank.name;
		Util.ResizeFixedSizeSprite(Sprite_RankIcon, orgIconScale);
		
		bool bShowTable = false;
		
		bool bPromotion = prevRank == null;
		string szTitle = string.Empty;
		string szText = string.Empty;
		// When both orders are equal, neither branch runs: title and text stay empty, the arrow is
		// untouched and the leadership panel is hidden.
		if (bPromotion || newRank.order > prevRank.order)
		{
			Sprite_Frame.spriteName = "frame_win";
			Sprite_Deco.spriteName = "img_frame_congraturation_background";
			Sprite_Deco.MakePixelPerfect();
			
			szTitle = LangConf.GetText("RankChangeTitlePromotion");
			string lang = bPromotion ? "RankChangeDescFirstPromotion" : "RankChangeDescPromotion";
			szText = string.Format(LangConf.GetText(lang), newRank.name);
			
			NPC.SetEmotion(NPCAdjutant.Emotion.Happy, NPCAdjutant.InfinityEmotionTime);
			
			if (bPromotion)
			{
				UIHelper.SetActive(Sprite_RankArrow.gameObject, false);
			}
			else
			{
				ShowArrow(true);
			}

			SFXTable.Play(SFX.CONGRATULATION_1);
			
			bShowTable = !bPromotion;
		}
		else if (newRank.order < prevRank.order)
		{
			Sprite_Frame.spriteName = "frame_defeat";
			Sprite_Deco.spriteName = "img_frame_defeat_background";
			Sprite_Deco.MakePixelPerfect();
			
			szTitle = LangConf.GetText("RankChangeTitleDemotion");
			szText = LangConf.GetText("RankChangeDescDemotion");

			NPC.SetEmotion(NPCAdjutant.Emotion.Sad, NPCAdjutant.InfinityEmotionTime);

			ShowArrow(false);

			SFXTable.Play(SFX.TOO_BAD_1);

			bShowTable = true;
		}
		
		Label_Title.text = szTitle;
		Label_Text.text = szText;

		UIHelper.SetActive(Panel_Leadership, bShowTable);
		if (bShowTable && prevRank != null) {
			// For example, leadership 10 → 15 shows "+5" in yellow, 15 → 10 shows "-5" in red, and
			// no change shows "+0" in yellow.
			int diffLeader = newRank.leadership - prevRank.leadership;
			string leaderStr = (diffLeader < 0 ? string.Empty : "+") + diffLeader.ToString();
			Sprite_Leadership.spriteName = Util.GetUnitIcon();
			Label_Leadership.text = leaderStr;
			Label_Leadership.color = (diffLeader < 0) ? Util.ColorLabelRed : Util.ColorGameYellow;
		}
	}

	/// <summary>
	/// Flips the sign of the arrow's y scale, negative for up, and resets its position before
	/// starting a looping 0.8 s tween 5 units up or down, so repeated calls start from the same
	/// spot.
	/// </summary>
	void ShowArrow(bool up)
	{
		float rotY = (up) ? -1 : 1;
		float offsetY = (up) ? 5 : -5;

		Vector3 orgScale = Sprite_RankArrow.transform.localScale;
		Sprite_RankArrow.transform.localScale = new Vector3(orgScale.x, rotY * Mathf.Abs(orgScale.y), orgScale.z);

		Sprite_RankArrow.transform.localPosition = orgArrowPos;
		TweenPosition tweenPos = TweenPosition.Begin(Sprite_RankArrow.gameObject, 0.8f, orgArrowPos + new Vector3(0.0f, offsetY, 0.0f));
		tweenPos.method = UITweener.Method.EaseInOut;
		tweenPos.style = UITweener.Style.Loop;

		UIHelper.SetActive(Sprite_RankArrow.gameObject, true);
	}
	
	void OnClose()
	{
		// The check keeps a second close from destroying the object twice.
		if (gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
	
	void OnClickRank()
	{
		Helper.View.Modal.ShowRankInfoDialog();
	}
}
