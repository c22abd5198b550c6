/*
 * Loading panel built on the fading title panel that shows a random game tip, unless a tip was set
 * before Start.
 */
using System;
using UI;
using UnityEngine;

public class fade_loading_panel : fade_title_panel
{
	public UILabel Label_GameTip;
	public MixedSprite Sprite_GameTip;

	private bool mSetTip;

	protected override void Start()
	{
		base.Start();
		if(!mSetTip)
		{
			UIHelper.SetActive(Label_GameTip.gameObject, false);
			Sprite_GameTip.SetActive(false);
			SetRandomGameTip();
		}
	}

	public void SetRandomGameTip()
	{
		// Without an RPC client or tip metadata, nothing is shown and mSetTip stays false.
		if(Util.RPC == null
			|| Mode.meta == null
			|| Mode.meta.gameTips == null)
		{
			return;
		}

		int tip_count = Mode.meta.gameTips.Count;
		int try_count = 30;
		bool isOk = false;

		// Each of up to 30 tries walks the tip values to a random index. A disabled tip is
		// rejected while tries remain, but the last try accepts it, so the "1" fallback is used
		// only when there are no tips.
		while(try_count > 0)
		{
			--try_count;
			int rand = UnityEngine.Random.Range(0, tip_count);
			int i = 0;
			foreach(JsonGameTip jgt in Mode.meta.gameTips.Values)
			{
				if(i++ == rand)
				{
					if(jgt.disabled > 0 && try_count > 0)
					{
						break;
					}
					SetGameTip(jgt);
					try_count = -1;
					isOk = true;
					break;
				}
			}
		}

		if(!isOk)
		{
			SetGameTip(Mode.meta.gameTips["1"]);
		}

		mSetTip = true;
	}
	
	public void SetGameTip(JsonGameTip gt)
	{
		UIHelper.SetActive(Label_GameTip.gameObject, true);
		Label_GameTip.text = gt.text;
		if(!string.IsNullOrEmpty(gt.sprite))
		{
			Sprite_GameTip.SetBuildingSprite(gt.sprite);
		}

		mSetTip = true;
	}
}
