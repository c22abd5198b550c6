/*
 * Holds the label slots of a weapon tooltip and the expand panel for its extra columns. The labels
 * are synced lazily once, on Start.
 */
using System;
using UI;
using UnityEngine;

[System.Serializable]
public class _WeaponBasicInfoObjects
{
		// 各セルに入る情報
		// 能力
		public LabelObject Name;
		public LabelObject Attack;
		public LabelObject Accuracy;
		public LabelObject Resight;
		public LabelObject Comment;

		public void Sync()
		{
				Name.Sync();
				Attack.Sync();
				Accuracy.Sync();
				Resight.Sync();
				Comment.Sync();
		}

	public void SetActive( bool state )
	{
			Name.SetActive(state);
			Attack.SetActive(state);
			Accuracy.SetActive(state);
			Resight.SetActive(state);
			Comment.SetActive(state);
	}
}


public class _tooltip_weapon_info : UI.TooltipBase
{
		public _WeaponBasicInfoObjects WeaponBasicInfo;
		public UIExpandPanel expandPanel;

		#region MonoBehaviour
		bool mSync;


		void Start ()
		{
				Sync();
		}

		/// <summary>
		/// Guarded by mSync, so it syncs the label slots only once however often it is called.
		/// </summary>
		void Sync ()
		{
				if (!mSync) {
						WeaponBasicInfo.Sync ();

						mSync = true;
				}
		}

		void Update ()
		{

		}
		#endregion


		#region sub logic
		/// <summary>
		/// Appends a cost heading and then the build cost. It does not clear existing columns.
		/// </summary>
		void UpdateCost (JsonBuildCost _cost)
		{
				UI.TooltipUtil.AddColumn_Label (expandPanel, LangConf.GetText ("text_tooltip_column_cost"));
				UI.TooltipUtil.AddColumn_BuildCost (expandPanel, _cost);
		}
		#endregion
}
