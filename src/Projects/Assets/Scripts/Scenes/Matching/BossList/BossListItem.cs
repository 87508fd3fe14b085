/*
 * Shows one boss in a selectable list. SetData stores the boss record and a click callback and
 * fills the enemy icon; for kind 1 bosses it also sets the job-kind icon and a not-playable
 * overlay. OnClick hands the item itself to the owner, which reads enemyPopVO and switches the
 * cursor through SelectedCursorActive.
 */
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {

	public class BossListItem : MonoBehaviour{
		[SerializeField] private GameObject _selectedCursorGO;
		[SerializeField] private EnemyUnitIcon _enemyUnitIcon;
		[SerializeField] private RawImage _jobKindIcon;
		[SerializeField] private GameObject _notPlayableGO;

		private Action<BossListItem> _onClick;
		private EnemyPopVO _enemyPopVO;
		private IDisposable _loadSubscription;
		public EnemyPopVO enemyPopVO{
			get{
				return _enemyPopVO;
			}
		}

		public void SetData(EnemyPopVO enemyPopVO, Action<BossListItem> onClick){
			_enemyPopVO = enemyPopVO;
			_onClick = onClick;
			if(_loadSubscription != null){
				_loadSubscription.Dispose();
				_loadSubscription = null;
			}
			_enemyUnitIcon.Initialize(enemyPopVO.enemyUnitMaster);

			// Only kind 1 records use the job-kind icon and the playable flag; other kinds hide
			// both.
			if(enemyPopVO.kind == 1) {
				_jobKindIcon.texture = GetBossKindIcon(enemyPopVO.job_kind);
				_notPlayableGO.SetActive(!enemyPopVO.playable);
			}
			else{
				_jobKindIcon.gameObject.SetActive(false);
				_notPlayableGO.SetActive(false);
			}
		}
		public void SelectedCursorActive(bool active){
			_selectedCursorGO.SetActive(active);
		}

		public void OnClick(){
			if(_onClick != null){
				_onClick(this);
			}
		}

		/// <summary>
		/// job_kind 1 to 6 picks a texture from the shared UI assets; any other value gives null.
		/// </summary>
		private Texture2D GetBossKindIcon(int kind){
			UITextureAssets assets = SceneLoader.Instance.uiAssets;
			switch(kind){
				case 1: return assets.iconSwordBoss;
				case 2: return assets.iconSpearBoss;
				case 3: return assets.iconAxeBoss;
				case 4: return assets.iconBowBoss;
				case 5: return assets.iconMagicBoss;
				case 6: return assets.iconHealBoss;
				default: return null;
			}
		}
	}
}
