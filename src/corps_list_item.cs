/*
 * Drives one row of a force list through four visual states: filled with a force, empty, selected
 * and disabled. Each Set method switches the same group of optional panels, skipping any left
 * null, and tints bgSprite, so the last call wins. SetOrder writes a 1-based slot number into both
 * empty-state labels.
 */
using UnityEngine;
using System;

public class corps_list_item : MonoBehaviour {
	
	public UISlicedSprite bgSprite;
	
	public GameObject goldBorder;
	public UILabel forcename;
	public UILabel forcelevel;
	public GameObject corpsInfoPanel;
	
	public GameObject emptyNotSelectedPanel;
	public GameObject emptySelectedPanel;
	public GameObject disabledPanel;
	public UILabel selectedLabel;
	public UILabel notSelectedLabel;
	
	//필요 데이터
	[NonSerialized] public JsonLadderForce _force;
	/// <summary>
	/// Only SetDisabled sets this to true; SetForce and SetSelected clear it, and SetEmpty leaves
	/// it as it was.
	/// </summary>
	[NonSerialized] public bool isDisabledCell;
	/// <summary>
	/// Holds the shown force's user_id; SetEmpty resets it to empty.
	/// </summary>
	[NonSerialized] string _force_id = string.Empty;
	[NonSerialized] int myOrder;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void SetOrder(int o)
	{
		// The stored order is 0-based and the labels show o+1, so order 0 reads as 1.
		selectedLabel.text = (o+1).ToString();
		notSelectedLabel.text = (o+1).ToString();
		myOrder = o;
	}
	
	public virtual void SetForce(JsonLadderForce force)
	{
		// A null force is shown as an empty row rather than rejected.
		if(force == null)
		{
			SetEmpty();
			return;
		}
		
		isDisabledCell = false;
		
		if(corpsInfoPanel != null)
		{
			UIHelper.SetActive(corpsInfoPanel, true);
		}
		
		if(emptyNotSelectedPanel != null)
		{
			UIHelper.SetActive(emptyNotSelectedPanel, false);
		}
		
		if(emptySelectedPanel != null)
		{
			UIHelper.SetActive(emptySelectedPanel, false);
		}
		
		if(disabledPanel != null)
		{
			UIHelper.SetActive(disabledPanel, false);
		}
		
		// SetSelected and SetDisabled leave _force and _force_id in place; only SetForce and
		// SetEmpty change them.
		_force = force;
		_force_id = force.user_id;
		
		// The gold border marks only the local player's own row.
		if(UIHelper.IsMyUserID(force.user_id))
		{
			if(goldBorder != null)
			{
					UIHelper.SetActive(goldBorder, true);
			}
		}
		else
		{
			if(goldBorder != null)
			{
				UIHelper.SetActive(goldBorder, false);
			}
		}
		
		// The name and level labels and bgSprite are used without null checks, so they must be
		// assigned.
		forcename.text = force.nickname;
		forcelevel.text = force.level.ToString();
		
		bgSprite.color = new Color(1f, 1f, 1f, 1f);
		
		SetCheckBomb(false);
	}
	
	public void SetEmpty()
	{
		_force = null;
		_force_id = string.Empty;
		
		if(corpsInfoPanel != null)
		{
			UIHelper.SetActive(corpsInfoPanel, false);
		}
		
		if(emptyNotSelectedPanel != null)
		{
			UIHelper.SetActive(emptyNotSelectedPanel, true);
		}
		
		if(emptySelectedPanel != null)
		{
			UIHelper.SetActive(emptySelectedPanel, false);
		}
		
		if(disabledPanel != null)
		{
			UIHelper.SetActive(disabledPanel, false);
		}
		
		if(goldBorder != null)
		{
			UIHelper.SetActive(goldBorder, false);
		}
		
		bgSprite.color = new Color(0.7f, 0.7f, 0.7f, 1f);
		
		SetCheckBomb(false);
	}
	
	public void SetSelected()
	{
		isDisabledCell = false;
		
		if(corpsInfoPanel != null)
		{
			UIHelper.SetActive(corpsInfoPanel, false);
		}
		
		if(emptyNotSelectedPanel != null)
		{
			UIHelper.SetActive(emptyNotSelectedPanel, false);
		}
		
		if(emptySelectedPanel != null)
		{
			UIHelper.SetActive(emptySelectedPanel, true);
		}		
		
		if(goldBorder != null)
		{
			UIHelper.SetActive(goldBorder, false);
		}
		
		if(disabledPanel != null)
		{
			UIHelper.SetActive(disabledPanel, false);
		}
		
		// The blue-tinted background sets a selected empty slot apart from the plain 0.7 grey of
		// SetEmpty and the 0.5 grey of SetDisabled.
		bgSprite.color = new Color(0.7f, 0.7f, 1f, 1f);
		
		SetCheckBomb(false);
	}
	
	public void SetDisabled()
	{
		if(corpsInfoPanel != null)
		{
			UIHelper.SetActive(corpsInfoPanel, false);
		}
		
		if(emptyNotSelectedPanel != null)
		{
			UIHelper.SetActive(emptyNotSelectedPanel, false);
		}
		
		if(emptySelectedPanel != null)
		{
			UIHelper.SetActive(emptySelectedPanel, false);
		}
		
		if(goldBorder != null)
		{
			UIHelper.SetActive(goldBorder, false);
		}
		
		if(disabledPanel != null)
		{
			UIHelper.SetActive(disabledPanel, true);
		}
		
		bgSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		isDisabledCell = true;
		
		SetCheckBomb(false);
	}
	
	public void SetCheckBomb(bool check)
	{
	}
}
