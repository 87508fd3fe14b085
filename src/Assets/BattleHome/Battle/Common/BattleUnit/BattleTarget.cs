/*
 * Builds the list of BattleTargetLow entries an active ability can hit, using the current battle's
 * enemy and party units. IsEnable only checks whether the ability could be used, while Create
 * clears and rebuilds the list for the ability's target kind. Single-target kinds get one entry
 * per candidate unit. Group kinds get one entry without a unit, except the self kind, which
 * carries the caster. GetTargetList returns the live list itself, so it changes at the next
 * Create.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;


namespace Jalriren.Battle.Unit
{
	//=========================================================
	public class BattleTarget
	{
		private Battle.UI.BattleUIManager	uiManager;

		/// <summary>
		/// Cleared at the start of each Create; callers index into it, so its order matters.
		/// </summary>
		private List<BattleTargetLow> _targetLowList = new List<BattleTargetLow>();

		public ActiveAbilityVO activeAbilityVO { get; private set; }
		public UnitVO startUnitVO { get; private set; }

		//=========================================================
		/// <summary>
		///		初期化
		/// </summary>
		public BattleTarget( Battle.UI.BattleUIManager a_battleUIManager ,
							ActiveAbilityVO a_abilityVO , UnitVO a_startUnitVO )
		{
			uiManager = a_battleUIManager;

			activeAbilityVO = a_abilityVO;

			startUnitVO = a_startUnitVO;
		}

		public List<BattleTargetLow> GetTargetList()
		{
			return _targetLowList;
		}

		public int GetTargetKind()
		{
			if( activeAbilityVO == null )
			{
				// 0 when there is no ability.
				return 0;
			}

			return activeAbilityVO.target_kind;
		}

		/// <summary>
		/// The same four guards as Create, but nothing is built: a dead caster (real_hp == 0) or
		/// not being in battle gives false before the target kind is checked.
		/// </summary>
		public bool IsEnable()
		{
			if( startUnitVO == null )
			{
				return false;
			}

			if( activeAbilityVO == null )
			{
				return false;
			}

			if( startUnitVO.real_hp == 0 )
			{
				return false;
			}

			if( BattlePartyVO.BattleIn() == false )
			{
				return false;
			}

			bool flag = false;
			
			switch ( activeAbilityVO.target_kind )
            {
            	case (int)AbilityTargetType.ENEMY_ONE:
            	case (int)AbilityTargetType.ENEMY_ALL_TARGET:
            		//敵引数タイプの場合、敵が一人いれば使用可能
            		if( Core.App.core.currentBattleVO.enemy_unitVOs.Count > 0 )
            		{
            			flag = true;
            		}
					break;
				// The dead-ally kinds need at least one active party unit with real_hp <= 0.
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET:
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE:
					//死んでいる味方が居る場合は使用可能とする

					if( IsDeadAllyAnyone( Core.App.core.currentBattleVO.p_active_unitVOs ) )
					{
						flag = true;
					}

					break;
            	case (int)AbilityTargetType.ALLY_ONE:
            	case (int)AbilityTargetType.ALLY_ALL_TARGET:
            	case (int)AbilityTargetType.ALLY_MY_PARTY_TARGET:
            	case (int)AbilityTargetType.ALLY_SELF_TARGET:
					//生きている味方の場合は使用できる

					if( Core.App.core.currentBattleVO.p_active_unitVOs.Count > 0 )
					{
						flag = true;
					}

					break;
            	// Unknown target kinds are never usable.
            	default:
					flag = false;
					break;
			}

			return flag;
		}

		//=========================================================
		//		Create
		//=========================================================
		public bool Create()
		{
			if( startUnitVO == null )
			{
				return false;
			}

			if( activeAbilityVO == null )
			{
				return false;
			}

			if( startUnitVO.real_hp == 0 )
			{
				return false; 
			}

			if( BattlePartyVO.BattleIn() == false )
			{
				return false;
			}

			// Cleared only after every guard has passed. A failed guard leaves the previous list
			// in place, while an unknown kind returns false with the list empty.
			_targetLowList.Clear();

			if( activeAbilityVO != null )
			{
				switch ( activeAbilityVO.target_kind )
	            {
	            	case (int)AbilityTargetType.ENEMY_ONE:
			    		// Single-enemy and single-ally kinds are built from reordered unit lists
			    		// so the slots follow display position.
			    		SkillEnemyOne( ReAddEnemyUnits() );
			    		break;
	            	case (int)AbilityTargetType.ENEMY_ALL_TARGET:
			    		SkillEnemyAll();
			    		break;
			    	case (int)AbilityTargetType.ALLY_ONE:
			    		SkillAllyOne( ReAddPartyUnits() );
			    		break;
	            	case (int)AbilityTargetType.ALLY_MY_PARTY_TARGET:
			    		SkillAllyParty();
			    		break;
			    	case (int)AbilityTargetType.ALLY_ALL_TARGET:
			    	case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE:
			    		SkillAllyAll();
			    		break;
	            	case (int)AbilityTargetType.ALLY_SELF_TARGET:
			    		SkillAllySelf();
			    		break;
			    	case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET:
			    		SkillAllyDead( ReAddPartyUnits() );
			    		break;
	            	default:
						return false;
	            }
	        }
	        else
	        {
    			SkillEnemyOne( ReAddEnemyUnits() );
	        }

			return true;
		}

		/// <summary>
		/// Keeps one enemy for each pos value 1, 2 and 3, in the order 1, 3, 2. If two enemies
		/// share a pos, the later one wins, and enemies with any other pos are left out. Example:
		/// units with pos 2, 1, 3 come out as pos 1, pos 3, pos 2.
		/// </summary>
		private List<EnemyUnitVO> ReAddEnemyUnits()
		{
			//表示位置順に並び替える作業

			//前衛、後衛、中衛の順に並び替える

			int frontIndex = -1;
			int middleIndex = -1;
			int lastIndex = -1;

			List<EnemyUnitVO> enemyUnitVOList = new List<EnemyUnitVO>();

			int index = 0;

			foreach( EnemyUnitVO enemyUnitvo in Core.App.core.currentBattleVO.enemy_unitVOs )
			{
				if( enemyUnitvo.pos == 1 )
				{
					frontIndex = index;
				}
				else if( enemyUnitvo.pos == 2 )
				{
					middleIndex = index;
				}
				else if( enemyUnitvo.pos == 3 )
				{
					lastIndex = index;
				}

				index++;
			}

			if( frontIndex >= 0 )
			{
				enemyUnitVOList.Add( Core.App.core.currentBattleVO.enemy_unitVOs[frontIndex] );
			}

			if( lastIndex >= 0 )
			{
				enemyUnitVOList.Add( Core.App.core.currentBattleVO.enemy_unitVOs[lastIndex] );
			}

			if( middleIndex >= 0 )
			{
				enemyUnitVOList.Add( Core.App.core.currentBattleVO.enemy_unitVOs[middleIndex] );
			}

			return enemyUnitVOList;
		}

		/// <summary>
		/// Puts this player's units first and everyone else's after, each group keeping its order
		/// in p_active_unitVOs.
		/// </summary>
		private List<UnitVO> ReAddPartyUnits()
		{
			List<UnitVO> allyParty = new List<UnitVO>();
			List<UnitVO> otherParty = new List<UnitVO>();

			//元の順番はプレイヤーが自由に変更可能。

			foreach( UnitVO unitvo in Core.App.core.currentBattleVO.p_active_unitVOs )
			{
				if( unitvo.player_id == Core.App.core.playerVO.id )
				{
					allyParty.Add( unitvo );
				}
				else
				{
					otherParty.Add( unitvo );
				}
			}

			allyParty.AddRange( otherParty );

			return allyParty;
		}

		private void SkillEnemyOne( List<EnemyUnitVO> enemyUnitVOs )
		{
			//敵１体を選択

			//targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			foreach( EnemyUnitVO unitvo in enemyUnitVOs )
			{
				// Dead enemies are skipped, so a list can come out empty even when enemies exist.
				if( unitvo.real_hp <= 0 )
				{
					continue;
				}

				BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , unitvo , null );

				_targetLowList.Add( targetLow );
			}
		}

		private void SkillEnemyAll()
		{
		    //敵全体を選択
			//「全体系」の場合は、指定する対象が変わらない

		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , null );

			_targetLowList.Add( targetLow );
		}

		private void SkillAllyOne( List<UnitVO> unitVOs )
		{
		    //味方の１人をターゲット

		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			foreach( UnitVO unitvo in unitVOs )
			{
				// Only living allies are candidates; SkillAllyDead keeps the opposite set.
				if( unitvo.real_hp <= 0 )
				{
					continue;
				}

				BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , unitvo );

				_targetLowList.Add( targetLow );
			}
		}

		private void SkillAllyParty()
		{
		    //自分を含むパーティ

		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , null );

			_targetLowList.Add( targetLow );
		}

		private void SkillAllyAll()
		{
		    //味方全体

		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , null );

			_targetLowList.Add( targetLow );
		}

		private void SkillAllySelf()
		{
		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , startUnitVO );

			_targetLowList.Add( targetLow );
		}

		/// <summary>
		/// true as soon as any unit has real_hp &lt;= 0; an empty list gives false.
		/// </summary>
		private bool IsDeadAllyAnyone( List<UnitVO> unitVOs )
		{
			foreach( UnitVO unitvo in unitVOs )
			{
				if( unitvo.real_hp <= 0 )
				{
					return true;
				}
			}

			return false;
		}

		private void SkillAllyDead( List<UnitVO> unitVOs )
		{
		    //targetLowは「自動」と「手動」で同じものが使えて、「データ更新」があるタイミングで呼ぶ。

			foreach( UnitVO unitvo in unitVOs )
			{
				// Keeps only allies with real_hp <= 0, in ReAddPartyUnits order.
				if( unitvo.real_hp > 0 )
				{
					continue;
				}

				BattleTargetLow targetLow = new BattleTargetLow( uiManager , activeAbilityVO , null , unitvo );

				_targetLowList.Add( targetLow );
			}
		}


	}
}
