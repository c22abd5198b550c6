/*
 * Asks the player to confirm expanding the base camp into one area. SetArea must be called with
 * the area's cover before OK is used: it fills the texts, decides whether OK is enabled and
 * highlights the cover, which OnDisable unhighlights again. OK pays with coins when they cover the
 * price; otherwise the exchange purchase dialog covers the rest and reports a cash amount.
 * OnAnswerOK then sends an Expand request and opens every expansion the server returns, while map
 * editor mode only appends the area locally.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using UT;
using UI;

public class _MapExpandPopupAnswerOK : ClickHandler<_dialog_map_expand>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.AnswerOK();
		yield return null;
	}
}

public class _MapExpandPopupAnswerCancel : ClickHandler<_dialog_map_expand>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.AnswerCancel();
		yield return null;
	}
}

public class _dialog_map_expand : ModalPopupAsk
{
	public GameObject	okButton;
	public GameObject	cancelButton;

	public UILabel		labelComment;
	public UILabel		labelValue; // 확장에 필요한 금액.
	public UILabel		labelCount; // 건설 가능한 남은 count

	public GameObject	needMarkGold; //골드 부족 표시
	public GameObject	needMarkCount; //개수 부족 표시
	
	private MapExpandCover mec_;

	void Start()
	{
		var okBtn = okButton.AddComponent<_MapExpandPopupAnswerOK>();
		okBtn.SetOwner(this);
		
		var cancelBtn = cancelButton.AddComponent<_MapExpandPopupAnswerCancel>();
		cancelBtn.SetOwner(this);
		
		SetActive(false);
	}	
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		if(mec_ != null)
		{
			mec_.ShowSelect(false);
		}
	}

	protected override void OnUpdate() { }
	
	public void SetArea(MapExpandCover _mec)
	{
		mec_ = _mec;
		
		bool optionA = true;
		// OK needs the area to border an expansion already done.
		if(!Util.IsNeighboringMapExpanded(_mec.areaIndex))
		{
			optionA = false;
			labelComment.text = LangConf.GetText("text_expansion_basecamp_not_neighboring");
		}
		else
		{
			labelComment.text = LangConf.GetText("text_expansion_basecamp");
		}

		int cost = Util_ServerValue.GetExpansionPrice(Mode.me.force, _mec.areaIndex);
		
		bool optionB = true;
		//N> 베이스캠프 확장 갯수 제한 체크
		{
			// The level info is looked up by the force's current level; if none is found,
			// hasExpansionsLeft stays false and OK stays disabled outside map editor mode.
			int nextLevel = Mode.abs_me.force.level;
			
			bool hasExpansionsLeft = false;
			JsonLevelInfo jli;
			if(Mode.meta.levelInfo.TryGetValue(nextLevel.ToString(), out jli))
			{
				int curExpandCount = Mode.abs_me.force.expansions.GetLength(0); //현재 베이스캠프 확장 갯수.
				int maxExpandCount = jli.max_expand; //현재 레벨에서 최대 확장 가능한 베이스캠프 갯수
				// For example a maximum of 5 with 3 done leaves 2.
				int remainCount = maxExpandCount - curExpandCount;
				//N> 베이스캠프 확장 가능 횟수 남은거 추가.
				labelCount.text = string.Format(LangConf.GetText("text_map_expand_remain_count"), remainCount);
				
				// True when expansions remain; the mark shows when none are left.
				hasExpansionsLeft = remainCount > 0;
				
				UIHelper.SetActive(needMarkCount, !hasExpansionsLeft);
			}

			labelValue.text = cost.ToString();

			bool hasEnoughGold = true;
			
			UIHelper.SetActive(needMarkGold, !hasEnoughGold);

			optionB = optionA && hasEnoughGold && hasExpansionsLeft;
		}
		
		if (DebugConfig.isMapEditor)
		{
			optionB = true;
		}
		
		UIHelper.EnableButton(okButton, optionB);
		
		mec_.ShowSelect(true);
	}
	
	public void AnswerOK()
	{
		HideTooltip();
		
		int cost = Util_ServerValue.GetExpansionPrice(Mode.me.force, mec_.areaIndex);
		// The price is read again here rather than kept from SetArea.
		bool enoughCoinToPay = cost <= Mode.abs_me.force.coin;
		
		if (enoughCoinToPay)
		{
			OnAnswerOK(0);
		}
		else
		{
			//N> 캐쉬 부분으로 넘기기
			int coin = Mode.abs_me.force.coin - cost;
			// The first value is coins minus the price, negative on this path because the price is
			// larger: 300 coins against a 500 price gives -200.
			ExchangeResource required = new ExchangeResource(coin, 0, 0);
			ExchangePurchase.Show(required, new Delegate.VoidDelegate(Exchange_AnswerOK), new Delegate.VoidDelegate(OnAnswerCancel));
		}
	}

	public void Exchange_AnswerOK()
	{
		int cost = Util_ServerValue.GetExpansionPrice(Mode.me.force, mec_.areaIndex);

		int coin = Mode.abs_me.force.coin - cost;
		ExchangeResource required = new ExchangeResource(coin, 0, 0);
		// The cash amount is computed from the same difference at the moment the exchange is
		// confirmed and is sent as ex_cash.
		int capacity = ExchangePurchase.CalCash(required);

		OnAnswerOK(capacity);
	}
	
	public void AnswerCancel()
	{
		HideTooltip();
		
		OnAnswerCancel();
	}
	
	protected virtual void OnAnswerOK(int ex_cash)
	{
		if (DebugHelper.enableLog) Debug.Log("--- MapExpand OK");
		
		mec_.ShowExpandEffect();
		
		if (DebugConfig.isMapEditor)
		{
			// Map editor mode skips the server: the area is appended to a copy one element longer,
			// e.g. [1, 4] plus 7 gives [1, 4, 7], and every listed cover is opened.
			int[] oldAreas = Mode.me.force.expansions;
			int[] newAreas = new int[oldAreas.GetLength(0) + 1];
			Array.Copy(oldAreas, newAreas, oldAreas.GetLength(0));
			newAreas[newAreas.GetLength(0) - 1] = mec_.areaIndex;
			
			Mode.me.force.expansions = newAreas;
			
			foreach(int i in newAreas)
			{
				Util.OpenMapCover(i, true);
			}
			return;
		}
		
		Expand req = new Expand(mec_.areaIndex, "none", ex_cash);
		// The dialog rides on the request so the handler can reach its cover for the reward
		// display.
		req._target = this;
		
		Util.RPC_Send(req, new RPCHandlers((reqq,_)=>{
			var r = (Expand)reqq;
			var p = r._target as _dialog_map_expand;
			
			Helper.Net.update_force(r.response.force);
			Helper.Net.update_reward(r.response.reward, p.mec_.gameObject);
			
			// Opens every expansion in the returned force, not only the new one.
			foreach (int key in r.response.force.expansions)
			{
				Util.OpenMapCover(key, true);
			}
		},(reqq,_)=>{ }));
	}

	protected virtual void OnAnswerCancel()
	{
		if (DebugHelper.enableLog) Debug.Log("--- MapExpand Cancel");
	}
}
