/*
 * A serializable pair of labels for one score column's title and value.
 */
using System;
using UnityEngine;

namespace UI
{
	[Serializable]
	public class CombatScoreColumn
	{
		public UILabel	title;
		public UILabel	score;
	}
}
