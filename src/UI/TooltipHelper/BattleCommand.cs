using UnityEngine;

namespace UI.TooltipHelper
{
	/// <summary>
	/// The player's command in a battle turn: PrepareTurn names the unit whose turn comes, and the
	/// target the player then picks for it is attacked, or healed by a unit that heals.
	/// </summary>
	public class BattleCommand
	{
		public class Handler
		{
			internal FieldUnit owner;

			public bool IsOwner( FieldUnit _fu )
			{
				return _fu != null && owner == _fu;
			}
		}

		static Handler mHandler = new Handler();

		public static Handler GetBattleCommandHandler()
		{
			return mHandler;
		}

		public static void PrepareTurn( FieldUnit _fu )
		{
			mHandler.owner = _fu;
		}

		/// <summary>
		/// False when the target is not one the acting unit can take; an area attacker may aim at
		/// any tile of that side. The turn's unit acts once, so the command is used up here.
		/// </summary>
		public static bool SelectTarget( FieldUnit _target )
		{
			FieldUnit attacker = mHandler.owner;
			if( attacker == null || attacker.bunit == null || _target == null )
			{
				return false;
			}
			if( _target.isEmpty && !attacker.isAreaAttacker )
			{
				return false;
			}

			// Heal-category units act on their own side, the others on the enemy's, as
			// CombatViewHelper.CombatTargetSelectReady lights them.
			bool heal = "heal" == attacker.bunit.Type.jvalue_.GetBuffCategory( false );
			if( _target.isEnemy == heal )
			{
				return false;
			}

			mHandler.owner = null;
			WarcloudApp.BF.CoreScript.SetTarget( _target );
			CombatSimulator.Instance.Attack( WarcloudBattlefield.GetJsonPosition( _target ) );
			return true;
		}
	}
}
