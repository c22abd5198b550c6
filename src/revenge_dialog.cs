/*
 * Builds a fixed list of ten revenge columns in a grid, then stretches the scroll view around the
 * grid one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UI;



public class revenge_dialog : ScriptBase
{
	public UIGrid		Grid;
	public GameObject	dragPanelObject;
	public GameObject	pivotLeftTop;
	public GameObject	pivotRightBottom;
	public GameObject	stretchedView;
	public GameObject	Prefab_Column;

	private bool						applyStretch		= true;

	// Use this for initialization
	void Start ()
	{
		// Columns 0 to 3 get a name, 4 and 5 are empty, and 6 to 9 are locked at a coin price of
		// i*100, so Column_07 costs 700.
		for (int i = 0; i < 10; ++i)
		{
			string			col		= string.Format("Column_{0:d2}", i);
			GameObject		go		= AddPrefab(Grid.gameObject, Prefab_Column, col);
			revenge_column	comp	= go.GetComponent<revenge_column>();
			if (comp != null)
			{
				if (i < 4)
				{
					comp.SetColumn(col);
				}
				else if (i < 6)
				{
					comp.SetColumnEmpty();
				}
				else
				{
					comp.SetColumnLocked(CostValue.Coin, i * 100);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Runs once, because the flag is cleared right after the coroutine starts.
	/// </summary>
	void LateUpdate()
	{
		if(applyStretch == true)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	void	OnClose()
	{
		if (gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	IEnumerator ApplyStretch()
	{
		// Waits one frame before stretching the grid.
		yield return null;
		
		UIHelper.StretchGrid(dragPanelObject  , Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}
}
