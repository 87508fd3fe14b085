using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;	
using UnityEngine.EventSystems;

using Jalriren.VO;
using Jalriren.Core;
using Jalriren.UI.Com;
using Jalriren.Battle.Unit;
																			

namespace Jalriren.Battle.UI
{

	public class TargetSelector : MonoBehaviour , IDropHandler , IBeginDragHandler , IEndDragHandler ,IPointerExitHandler
	{

		/// <summary>
		/// Source of the shared managers: targetManager for marks and current target, panelManager
		/// for action panels and casting, faceIcons for sprites.
		/// </summary>
		public BattleUIManager battleUIManager;

		/// <summary>
		/// Opened by CastAction for ALLY_ONE and DEAD_ALLY_ALL_TARGET abilities; those kinds never
		/// cast straight from a slot.
		/// </summary>
		public AdditonalSelector			additionalSelector;

		public Image frame;

		public Image			buttonMask;

		/// <summary>
		/// Show1Button uses only the center slot, Show2Buttons left and right, and Show3Buttons all
		/// three.
		/// </summary>
		public GameObject		leftGO;
    	public GameObject		centerGO;
    	public GameObject		rightGO;

		public Image		leftIcon;
		public Image		centerIcon;
		public Image		rightIcon;

    	public Image		leftHP;
    	public Image		centerHP;
    	public Image		rightHP;

    	/// <summary>
    	/// Besides showing a highlight, OnPointerUpActionButton reads whether these are active to
    	/// decide which slot the release casts on.
    	/// </summary>
    	public Image		leftSelected;
    	public Image		centerSelected;
    	public Image		rightSelected;

    	public Image		centerHPBackground;
    	/// <summary>
    	/// Visible only while an ALLY_ONE or DEAD_ALLY_ALL_TARGET list is shown.
    	/// </summary>
    	public Text			text;

    	/// <summary>
    	/// Icon for the center slot when the ability hits a whole group rather than one unit.
    	/// </summary>
    	public Sprite		arrow;

    	/// <summary>
    	/// Set by Init; Reset calls _skillInfo.Hide, so Init must run before anything that can
    	/// reach Reset.
    	/// </summary>
    	SkillInfo			_skillInfo;

    	/// <summary>
    	/// Both are set only after BattleTarget.Create succeeds; the Exit* previews and casting
    	/// read them, and Reset does not clear them.
    	/// </summary>
    	ActiveAbilityVO _vo;
    	UnitVO 			_invokeUnitVO;

    	/// <summary>
    	/// The list behind every slot; ResetTargetSelector clears the three slot targets but leaves
    	/// _battleTarget in place.
    	/// </summary>
    	BattleTarget		_battleTarget;
    	BattleTargetLow 	_leftTarget;
    	BattleTargetLow 	_centerTarget;
    	BattleTargetLow 	_rightTarget;

        /// <summary>
        /// A drop on the selector and the pointer leaving it both close it through Reset; the drag
        /// begin/end handlers do nothing.
        /// </summary>
        public void OnDrop( PointerEventData eventData )
        {
			Reset();
        }

        public void OnPointerExit( PointerEventData eventData )
        {
			Reset();
        }

        public void OnBeginDrag( PointerEventData eventData )
        {
        }

        public void OnEndDrag( PointerEventData eventData )
        {
        }

      	//==========================================
		//		Init
		//==========================================
      	public void Init( SkillInfo skillInfo )
      	{
      		// Stored before Reset because Reset hides _skillInfo; the selector starts hidden.
      		_skillInfo = skillInfo;

      		Reset();
      	}

      	//==========================================
		//		CastActionToAutoTarget
		//==========================================
      	public void CastActionToAutoTarget( BattleTarget a_battleTarget, UnitVO a_unitVO )
      	{
      		// Casts with no slot chosen. A null target or ability returns without touching any
      		// state.
      		if( a_battleTarget == null )
      		{
      			return;
      		}

      		if( a_battleTarget.activeAbilityVO == null )
      		{
      			return;
      		}

      		_battleTarget = a_battleTarget;

      		// Create rebuilds the candidate list from the current battle data; if it fails, Reset
      		// hides the selector and restores the other UI.
      		if( a_battleTarget.Create() )
      		{
      			_vo = a_battleTarget.activeAbilityVO;

      			_invokeUnitVO = a_unitVO;

				// For this kind the list comes from SkillAllyDead, so every entry is an ally with
				// real_hp <= 0. The cast goes to the current target if it matches an entry, else
				// to the first entry. An empty list only resets.
				if( _vo.target_kind == (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET )
				{
					List<BattleTargetLow> list = _battleTarget.GetTargetList();

				    if (list.Count == 0)
				    {
				        Reset();
				        return;
				    }

					// FindTargetLow returns null when the current target is on the wrong side for
					// the ability or is not in the list, and the fallback below covers that case.
					BattleTargetLow targetLow = FindTargetLow( battleUIManager.targetManager.currentTarget );

					if( targetLow == null )
					{
						targetLow = _battleTarget.GetTargetList()[0];
					}
					targetLow.SendSkillCommand( _invokeUnitVO );

					battleUIManager.panelManager.CastAction( targetLow , a_unitVO );

					Reset();

					return;
				}
				else
				{
					// Every other kind picks its target through GetCurrentAutoTarget, or takes the
					// single group entry.
					SelectAutoTarget( a_unitVO );
				}
				
      		}
      		else
      		{
      			Reset();
      		}
      	}
      	

		//==========================================
		//		Show
		//==========================================
		public void Show( BattleTarget a_battleTarget, ActionButton a_actionButton , Vector3 pos , UnitVO a_unitVO , bool invokeEnable )
		{
			if( a_battleTarget == null )
			{
				return;
			}

			if( a_battleTarget.activeAbilityVO == null )
			{
				return;
			}

			// Tab menus are hidden even when invokeEnable is false. In that case the selector is
			// shown with its frame off and returns early, and nothing is restored until a later
			// Reset.
			battleUIManager.HideTabMenus();

			gameObject.SetActive(true);

			if( invokeEnable == true )
			{
				frame.gameObject.SetActive(true);
			}
			else
			{
				frame.gameObject.SetActive(false);
				return;
			}

			_battleTarget = a_battleTarget;

			if( a_battleTarget.Create() )
			{
				// Translate moves the selector by pos from where it stands. ResetTargetSelector
				// puts it back at the origin, so after a reset pos works as an offset from zero.
				transform.Translate(pos);

				_vo = a_battleTarget.activeAbilityVO;

				_invokeUnitVO = a_unitVO;

				// The target mask and the action panel icon masks set here are undone in
				// ResetOtherObjects.
				battleUIManager.ShowTargetMask( a_battleTarget );

				battleUIManager.panelManager.currentActionPanel.MaskIcons( a_actionButton );

				ShowButtons( a_battleTarget.GetTargetList() );
			}
			else
			{
				// Reset runs before the throw so the hidden tab menus and masks are restored.
				Reset();
				throw new Exception("[TargetSelector.Show] BattleTarget.Create() == false");
			}
		}

		private void ShowButtons( List<BattleTargetLow> list )
		{
			// One-ally kinds always get a single center slot, however many candidates there are.
			// Show1Button leaves _centerTarget null when the list has more than one entry, so the
			// actual pick happens later in the additional selector.
			if( _vo.target_kind == (int)AbilityTargetType.ALLY_ONE || _vo.target_kind == (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET )
			{

				Debug.logger.LogWarning("Warning" , "TargetLow.Count:" + list.Count);

		        if (list.Count == 0)
		        {
					text.gameObject.SetActive(false);

					Reset();

		            return;
		        }


				Show1Button( list );

				text.gameObject.SetActive(true);
			}
			else
			{
				text.gameObject.SetActive(false);

		        if (list.Count == 0)
		        {
		        	Reset();
		            return;
		        }

		        // With more than three candidates only an error is logged and no slot is laid out,
		        // while the selector stays active.
		        if (list.Count > 3)
		        {
		            Debug.logger.LogError("Error" ,
		                    "target_kind:" + _vo.ability_target_label() + " list.Count:" + list.Count);
		        }
		        else if (list.Count == 1)
		        {
		            Show1Button( list );
		        }
		        else if (list.Count == 2)
		        {
		            Show2Buttons( list );
		        }
		        else if (list.Count == 3)
		        {
		            Show3Buttons( list );
		        }
			}
		}

		//--------------------------------------------------
		private void Show1Button( List<BattleTargetLow> list )
		{
			leftGO.SetActive(false);
			centerGO.SetActive(true);
			rightGO.SetActive(false);

			// With several candidates the center slot stands for the whole group, so no single
			// target is stored.
			if( list.Count > 1 )
			{
				_centerTarget = null;
			}
			else
			{
				_centerTarget = list[0];
			}

			// For example, one living enemy under ENEMY_ONE shows that enemy's face and HP.
			// ALLY_SELF_TARGET shows the caster, because SkillAllySelf built the entry from
			// startUnitVO. Group kinds show the arrow with HP hidden.
			switch (_vo.target_kind)
            {
            	case (int)AbilityTargetType.ENEMY_ALL_TARGET:
            	case (int)AbilityTargetType.ALLY_ALL_TARGET:
            	case (int)AbilityTargetType.ALLY_MY_PARTY_TARGET:
            	case (int)AbilityTargetType.ALLY_ONE:
            	case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET:
            	case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE:
	                TargetAll( centerGO , centerIcon , centerHP );
					break;
				case (int)AbilityTargetType.ENEMY_ONE:
            		TargetEnemyOne( centerGO , centerIcon , centerHP , _centerTarget );
            		break;
            	case (int)AbilityTargetType.ALLY_SELF_TARGET:
					TargetAllySelf( centerGO , centerIcon , centerHP , _centerTarget );
					break;
				default:
					Debug.logger.LogError("Error",
					        "target_kind out of range:" + _vo.ability_target_label() + " list.Count:" + list.Count);
					break;
            }

		}

		/// <summary>
		/// Only ENEMY_ONE can reach here: one-ally kinds go to Show1Button, and group kinds build a
		/// single entry.
		/// </summary>
		private void Show2Buttons( List<BattleTargetLow> list )
		{
			leftGO.SetActive(true);
			centerGO.SetActive(false);
			rightGO.SetActive(true);

			_leftTarget = list[0];
			_rightTarget = list[1];


			switch (_vo.target_kind)
            {
            	case (int)AbilityTargetType.ENEMY_ONE:
            		TargetEnemyOne( leftGO , leftIcon , leftHP , _leftTarget );
            		TargetEnemyOne( rightGO , rightIcon , rightHP , _rightTarget );
					break;
				default:
					Debug.logger.LogError("Error",
					        "target_kind out of range:" + _vo.ability_target_label() + " list.Count:" + list.Count);
					break;
            }
		}

		/// <summary>
		/// This method does not toggle the slot roots itself; each TargetEnemyOne call turns its
		/// own slot on.
		/// </summary>
		private void Show3Buttons( List<BattleTargetLow> list )
		{
			_leftTarget = list[0];
			_centerTarget = list[1];
			_rightTarget = list[2];


			switch (_vo.target_kind)
            {
            	case (int)AbilityTargetType.ENEMY_ONE:
            		TargetEnemyOne( leftGO , leftIcon , leftHP , _leftTarget );
            		TargetEnemyOne( centerGO , centerIcon , centerHP , _centerTarget );
            		TargetEnemyOne( rightGO , rightIcon , rightHP , _rightTarget );
					break;
				default:
					Debug.logger.LogError("Error",
					        "target_kind out of range:" + _vo.ability_target_label() + " list.Count:" + list.Count);
					break;
            }
		}






		//------------------------------------------
		//		ターゲット系
		//------------------------------------------
		private void TargetAll( GameObject go , Image iconImg , Image hpImg )
		{
			go.SetActive(true);

			// Passing null hides the HP bar, because a group target has no single unit to measure.
			SetShikihimeHP( hpImg , null );

			SetArrowTex( iconImg );
		}

		//--------------------------------------------------
		private void TargetEnemyOne( GameObject go , Image iconImg , Image hpImg , BattleTargetLow targetLow )
		{
			go.SetActive(true);

			SetEnemyTex( iconImg , targetLow );

			SetEnemyHP( hpImg , targetLow );
		}

		//--------------------------------------------------
		private void TargetAllySelf( GameObject go , Image iconImg , Image hpImg , BattleTargetLow targetLow )
		{
			go.SetActive(true);

			SetShikihimeTex( iconImg , targetLow );

			SetShikihimeHP( hpImg , targetLow );
		}




		/// <summary>
		/// Expects an entry built by SkillEnemyOne, which always carries enemyUnitVO.
		/// </summary>
		private void SetEnemyTex( Image iconImg , BattleTargetLow target )
		{
			iconImg.sprite = battleUIManager.faceIcons.GetEnemySprite( target.enemyUnitVO.chip_path );
		}

		private void SetEnemyHP( Image hpImage , BattleTargetLow target )
		{
			if( target == null || target.enemyUnitVO == null )
			{
				hpImage.gameObject.SetActive(false);

				return;
			}

			EnemyUnitVO unit = target.enemyUnitVO;

			// The float casts keep the fraction: real_hp 300 of max_hp 1200 fills 0.25 of the bar
			// instead of the 0 that integer division would give.
			hpImage.fillAmount = (float) unit.real_hp / (float) unit.max_hp;

			hpImage.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		private void SetShikihimeHP( Image hpImage , BattleTargetLow target )
		{
			if( target == null || target.allyUnitVO == null )
			{
				hpImage.gameObject.SetActive(false);

				return;
			}

			UnitVO unit = target.allyUnitVO;

			hpImage.fillAmount = (float) unit.real_hp / (float) unit.max_hp;

			hpImage.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		private void SetShikihimeTex( Image iconImg , BattleTargetLow target )
		{
			// Without an ally unit the icon itself is hidden, not only the HP bar.
			if( target == null || target.allyUnitVO == null )
			{
				iconImg.gameObject.SetActive(false);

				return;
			}

			UnitVO unit = target.allyUnitVO;

			iconImg.sprite = battleUIManager.faceIcons.GetShikihimeSprite( unit.face_scene_image_path );

			iconImg.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		private void SetArrowTex( Image iconImg )
		{
			iconImg.sprite = arrow;
		}







		//==========================================
		//		中央
		//==========================================
		public void EnterCenter()
		{
            // A hover preview that also moves targetManager's target. The highlight turned on here
            // is what a later pointer-up reads to cast on the center slot.
            _skillInfo.ShowSkillAndTargetInfo( _vo , _centerTarget );

            battleUIManager.targetManager.SetTarget( _centerTarget );

            centerSelected.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		public void ExitCenter()
		{
			// Restores the plain skill info for the caster and drops the highlight; the target set
			// in targetManager stays.
			_skillInfo.Show( _invokeUnitVO , _vo );

            centerSelected.gameObject.SetActive(false);
		}

		//--------------------------------------------------
		public void SelectCenter( UnitVO a_unitVO )
		{
            // Reset runs only when CastAction returns true. On the one-ally path CastAction has
            // already opened the additional selector and hidden this one. On the recast path it
            // resets by itself.
            if( CastAction( _centerTarget , a_unitVO ) )
            {
				Reset();
            }
		}













		//==========================================
		//		右
		//==========================================
		public void EnterRight()
		{
            // Same preview as the center slot, for the right-hand candidate (list[1] with two
            // entries, list[2] with three).
            _skillInfo.ShowSkillAndTargetInfo( _vo , _rightTarget );

            battleUIManager.targetManager.SetTarget( _rightTarget );

            rightSelected.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		public void ExitRight()
		{
			_skillInfo.Show( _invokeUnitVO , _vo );

            rightSelected.gameObject.SetActive(false);
		}

		//--------------------------------------------------
		public void SelectRight( UnitVO a_unitVO )
		{
            // Same rules as SelectCenter, applied to the right slot's target.
            if( CastAction( _rightTarget , a_unitVO ) )
            {
				Reset();
            }
		}







		//==========================================
		//		左
		//==========================================
		public void EnterLeft()
		{
            // Previews the left-hand candidate, always list[0] when two or three slots are shown.
            _skillInfo.ShowSkillAndTargetInfo( _vo , _leftTarget );

            battleUIManager.targetManager.SetTarget( _leftTarget );

            leftSelected.gameObject.SetActive(true);
		}

		//--------------------------------------------------
		public void ExitLeft()
		{
			_skillInfo.Show( _invokeUnitVO , _vo );

            leftSelected.gameObject.SetActive(false);
		}

		//--------------------------------------------------
		public void SelectLeft( UnitVO a_unitVO )
		{
            // Same rules as SelectCenter, applied to the left slot's target.
            if( CastAction( _leftTarget , a_unitVO ) )
            {
				Reset();
            }
		}






		//==========================================
		//		キャンセル
		//==========================================
		public void Cancel()
		{
			// Closes with no cast and restores the other UI.
			Reset();
		}


		//==========================================
		//		自動選択系
		//==========================================
		public void EnterAutoTarget()
		{
            // The hover preview for the auto-target choice: it sets the target marks for the
            // ability kind and shows info for the unit that SelectAutoTarget would use.
            TargetManager targetMngr = battleUIManager.targetManager;

            switch ( _vo.target_kind )
            {
				case (int)AbilityTargetType.ALLY_ALL_TARGET:
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE:
					//全体

					targetMngr.SetTargetMarkOfAllAlly( true );
					targetMngr.SetTargetMarkOfAllEnemy( false );

					_skillInfo.ShowSkillAndTargetInfo( _vo , _centerTarget );

					break;

				// If the current target is a living unit, or no player unit is targeted,
				// targetManager picks a player unit automatically. Otherwise the current
				// player-side target is kept. FindTargetLow gives null when that unit is not in
				// the dead-ally list.
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET:
					//戦闘不能者

					if( targetMngr.currentTarget != null && targetMngr.currentTarget.unitVOBase.alive == true )
					{
						_skillInfo.ShowSkillAndTargetInfo( _vo , FindTargetLow( targetMngr.TargetPlayerUnitAutomatically() ) );
					}
					else if( targetMngr.state == TargetManager.State.TargetedPlayerUnit )
					{
						_skillInfo.ShowSkillAndTargetInfo( _vo , FindTargetLow( GetCurrentAutoTarget() ) );
					}
					else
					{
						_skillInfo.ShowSkillAndTargetInfo( _vo , FindTargetLow( targetMngr.TargetPlayerUnitAutomatically() ) );
					}

					break;

				case (int)AbilityTargetType.ALLY_ONE:
					//単体

					_skillInfo.ShowSkillAndTargetInfo( _vo , FindTargetLow( GetCurrentAutoTarget() ) );

					break;

				// Unlike ALLY_ONE, this case also moves targetManager's target to the chosen
				// enemy.
				case (int)AbilityTargetType.ENEMY_ONE:
					{
						BattleUnitBase unitError = GetCurrentAutoTarget();

						_skillInfo.ShowSkillAndTargetInfo( _vo , FindTargetLow( unitError ) );

						battleUIManager.targetManager.SetTarget( unitError );
					}
					break;

				case (int)AbilityTargetType.ALLY_MY_PARTY_TARGET:
					//アリーミー
					targetMngr.SetTargetMarkOfAllAlly( false );
					targetMngr.SetTargetMarkOfAllEnemy( false );
					targetMngr.SetTargetMarkOfMyParty( true );

					// _centerTarget here is the single group entry that Show1Button stored, and it
					// has no unit.
					_skillInfo.ShowSkillAndTargetInfo( _vo , _centerTarget );

					break;

				case (int)AbilityTargetType.ALLY_SELF_TARGET:
					//式姫本人

					targetMngr.SetTargetMarkOfAllAlly( false );
					targetMngr.SetTargetMarkOfAllEnemy( false );

					// Relies on Show1Button having stored the one entry from SkillAllySelf, which
					// carries the caster.
					_centerTarget.unitVOBase.targeted = true;

					_skillInfo.ShowSkillAndTargetInfo( _vo , _centerTarget );

					break;

				case (int)AbilityTargetType.ENEMY_ALL_TARGET:
					//敵全体

					targetMngr.SetTargetMarkOfAllAlly( false );
					targetMngr.SetTargetMarkOfAllEnemy( true );

					_skillInfo.ShowSkillAndTargetInfo( _vo , _centerTarget );

					break;

            }
		}

		//--------------------------------------------------
		public void ExitAutoTarget()
		{
			// Goes back to the plain skill info; marks set by EnterAutoTarget are not cleared
			// here.
			_skillInfo.Show( _invokeUnitVO ,_vo );
		}

		//--------------------------------------------------
		public void SelectAutoTarget( UnitVO a_unitVO )
		{
			// Single-target kinds cast straight through panelManager, skipping CastAction's
			// additional-selector and recast checks. Group kinds go through CastAction with the
			// only entry. Kinds not listed do nothing, and the selector stays open.
			switch ( _vo.target_kind )
            {
				case (int)AbilityTargetType.ALLY_ONE:
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET:
				case (int)AbilityTargetType.ENEMY_ONE:
					BattleTargetLow targetLow = FindTargetLow( GetCurrentAutoTarget() );

					if( targetLow == null )
					{
						Debug.logger.LogWarning("Warning" , "[TargetSelector.SelectAutoTarget] targetLow == null" );

						Reset();
					}
					else
					{
						targetLow.SendSkillCommand( _invokeUnitVO );

						battleUIManager.panelManager.CastAction( targetLow , a_unitVO );

						Reset();
					}

					break;

				case (int)AbilityTargetType.ALLY_MY_PARTY_TARGET:
				case (int)AbilityTargetType.ALLY_ALL_TARGET:
				case (int)AbilityTargetType.ALLY_SELF_TARGET:
				case (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE:
				case (int)AbilityTargetType.ENEMY_ALL_TARGET:
					// Create builds exactly one entry for each of these kinds, so index 0 is it.
					if( CastAction( _battleTarget.GetTargetList()[0] , a_unitVO ) )
		            {
						Reset();
		            }
					break;
            }
		}

		/// <summary>
		/// Maps a battle unit to its list entry by battle_index. It returns null for a null unit or
		/// unitVOBase, or when _vo.IsAllyTargetKind() differs from whether the unit is a
		/// PlayerBattleUnit. For example, an ENEMY_ONE ability with a PlayerBattleUnit gives true
		/// != false and so null.
		/// </summary>
		private BattleTargetLow FindTargetLow( BattleUnitBase curTarget )
		{
			if( curTarget == null )
			{
				return null;
			}
			if( curTarget.unitVOBase == null )
			{
				return null;
			}

			bool enemyFlag = false;

			if( curTarget is PlayerBattleUnit )
			{
				enemyFlag = true;
			}

			if( _vo.IsAllyTargetKind() != enemyFlag )
			{
				return null;
			}

			List<BattleTargetLow> targetLowList = _battleTarget.GetTargetList();

			// Entries without a unit, such as group entries, are skipped; the first entry with the
			// same battle_index wins.
			foreach( BattleTargetLow temp in targetLowList )
			{

				if( temp.unitVOBase == null )
				{
					continue;
				}

				if( temp.unitVOBase.battle_index == curTarget.unitVOBase.battle_index )
				{
					return temp;
				}
			}

			return null;
		}

		private BattleUnitBase GetCurrentAutoTarget()
		{
			//リストが０でないかを確認する。
			if( _battleTarget.GetTargetList().Count == 0 )
			{
				return null;
			}

			// Keeps targetManager's current target when its state is on the ability's side.
			// Otherwise it asks targetManager to pick a unit on that side automatically.
			TargetManager targetMngr = battleUIManager.targetManager;

			if( _vo.IsAllyTargetKind() )
			{
				if( targetMngr.state == TargetManager.State.TargetedPlayerUnit )
				{
					return targetMngr.currentTarget;
				}
				else
				{
					return targetMngr.TargetPlayerUnitAutomatically();
				}

			}
			else
			{
				if( targetMngr.state == TargetManager.State.TargetedEnemyUnit )
				{
					return targetMngr.currentTarget;
				}
				else
				{
					return targetMngr.TargetEnemyUnitAutomatically();
				}
			}

		}



		//==========================================
		//		追加選択
		//==========================================
		private void ShowAdditionalSelector( BattleTarget a_battleTarget )
		{
			// The additional selector gets the whole candidate list and the caster.
			additionalSelector.Show( a_battleTarget , _invokeUnitVO );
		}

		private bool CastAction( BattleTargetLow a_targetLow , UnitVO a_unitVO )
		{
			// One-ally kinds open the additional selector and hide only this selector through
			// ResetTargetSelector. Tab menus, the target mask and icon masks stay as they are. It
			// returns false so the caller does not run a full Reset.
			if( _vo.target_kind == (int)AbilityTargetType.ALLY_ONE || _vo.target_kind == (int)AbilityTargetType.DEAD_ALLY_ALL_TARGET )
			{
				ShowAdditionalSelector( _battleTarget );

				ResetTargetSelector();

				//式姫選択へ
				return false;
			}
			else
			{
				// A recast time still left on the entry's ability shows an alert, if
				// BattleUIManager carries a SmokeText, and then closes with no cast.
				if( a_targetLow.activeAbilityVO.left_msec > 0 )
				{
					SmokeText alert = battleUIManager.GetComponent<SmokeText>();

					if( alert != null )
					{
						alert.Show( "リキャスト中のため使用できません。" , null , true );
					}

					Reset();
					return false;
				}
			}

			if( a_targetLow == null )
			{
				throw new Exception("[TargetSelector.CastAction] a_targetLow == null");
			}

			// The command goes to the target entry first, then panelManager is told of the cast;
			// the true return makes the caller Reset.
			a_targetLow.SendSkillCommand( _invokeUnitVO );

			battleUIManager.panelManager.CastAction( a_targetLow , a_unitVO );

			return true;
		}

		//--------------------------------------------------
		private void Reset()
		{
			// The selector is hidden and cleared first, then the UI it changed is restored.
			ResetTargetSelector();

			ResetOtherObjects();
		}

		private void ResetTargetSelector()
		{
    		gameObject.SetActive(false);

    		text.gameObject.SetActive(false);

			leftSelected.gameObject.SetActive(false);

        	centerSelected.gameObject.SetActive(false);

        	rightSelected.gameObject.SetActive(false);

        	// Zeroing the position lets the next Show's Translate start from the origin.
        	transform.position = new Vector3(0.0f,0.0f,0.0f);

			// Only the slot targets are cleared; _vo, _battleTarget and _invokeUnitVO keep their
			// last values.
			_rightTarget = null;
			_centerTarget = null;
			_leftTarget = null;

		}

		private void ResetOtherObjects()
		{

			// Removes the icon masks from every action panel, not just the one masked in Show.
			battleUIManager.panelManager.actionPanelList.ForEach(
                                panel => panel.RemoveMaskIcons() );

			battleUIManager.ShowTabMenus();

			battleUIManager.HideTargetMask();

			_skillInfo.Hide();
		}

		public void OnPointerUpActionButton( ActionButton.TapState _state , UnitVO a_unitVO )
		{
			// A slot counts as chosen while its highlight is on, which is set by Enter* and
			// cleared by Exit*.
			bool left = leftSelected.gameObject.activeSelf;
			bool center = centerSelected.gameObject.activeSelf;
			bool right = rightSelected.gameObject.activeSelf;

			Debug.logger.LogWarning("Warning" , "left:" + left+" center:" + center+" right:" + right );

			// Priority is center, then left, then right. Releasing with no slot highlighted
			// cancels through Reset.
			if( center )
			{
				SelectCenter( a_unitVO );
			}
			else if( left )
			{
				SelectLeft( a_unitVO );
			}
			else if( right )
			{
				SelectRight( a_unitVO );
			}
			else
			{
				Reset();
			}
		}

	}


	
}
