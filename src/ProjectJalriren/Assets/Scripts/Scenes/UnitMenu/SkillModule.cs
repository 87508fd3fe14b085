/*
 * Fills the skill slots for a unit's active abilities and shows the selected skill's title and
 * description. Initialize disposes earlier icon loads, then writes each ability into the slot with
 * the same index: an asynchronously loaded icon, the MP and recast values, and up to three bonus
 * icons. The first skill is then selected, which moves the highlight cursor onto its icon.
 */
using System;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalriren.Core;

namespace Scenes.UnitMenu
{
	public class SkillModule : MonoBehaviour
	{
		[SerializeField] private GameObject[] _skillGOs;
		[SerializeField] private Texture _iconNone;
		[SerializeField] private Text _titleText;
		[SerializeField] private Text _descriptionText;
		[SerializeField] private ScrollRect _descriptionScroll;
		[SerializeField] private GameObject _selectedCursor;		// 現在選択されているスキルの強調表示オブジェクト
		
		private UnitVO _unitVO;
		/// <summary>
		/// Icon-load handles, kept so Dispose can release them when the module is set up again.
		/// </summary>
		private List<IDisposable> _loadSubscriptions = new List<IDisposable>();
		
		public void Initialize(UnitVO unitVO)
		{
			_unitVO = unitVO;

			Dispose ();

			// With no abilities list, the slots keep whatever they showed before.
			if (unitVO.active_abilities == null) return;
			
			int i = 0;
			// Abilities fill slots by position, so there must be no more of them than
			// _skillGOs.Length.
			foreach(var vo in unitVO.active_abilities) 
			{
					SetSkillListItem(_skillGOs[i], vo);
					i++;
			}
			if (i > 0) SetDesctiption (0);
		}

		private void SetSkillListItem(GameObject go, ActiveAbilityVO vo)
		{
			// The icon is set in the callback whenever the asset arrives; the returned handle is
			// stored for Dispose.
			var subscription = SceneLoader.Instance.LoadAssetBundleAsync(vo.icon_image_path, (asset) => {
				go.FindDeep("SkillIcon").GetComponent<RawImage>().texture = (Texture2D)asset;
			});
			_loadSubscriptions.Add(subscription);
			
			go.FindDeep("MPValue").GetComponent<Text>().text = vo.mp.ToString();
			go.FindDeep("CTValue").GetComponent<Text>().text = vo.recast_sec.ToString();
			
			SetSkillTypeIcon(go, vo);
		}
		
		private void SetSkillTypeIcon(GameObject go, ActiveAbilityVO vo)
		{
			var skillType = go.FindDeep("SkillType").gameObject;
			
			// Takes the first attribute of each of the three bonus lists in a fixed order, with 0
			// where a list is empty.
			var bonusAttrs = new List<int>();
			if (vo.bonus1_attrs.Count > 0){
				bonusAttrs.Add(vo.bonus1_attrs[0]);				// 与えボーナス
			}else{
				bonusAttrs.Add(0);			// ボーナス無しはゼロ
			}
			if (vo.bonus2_attrs.Count > 0){
				bonusAttrs.Add(vo.bonus2_attrs[0]);				// 受けボーナス
			}else{
				bonusAttrs.Add(0);			// ボーナス無しはゼロ
			}
			if (vo.bonus3_attrs.Count > 0){
				bonusAttrs.Add(vo.bonus3_attrs[0]);				// 属性ボーナス
			}else{
				bonusAttrs.Add(0);			// ボーナス無しはゼロ
			}
			
			for (int i = 0; i < 3; i ++) {
				var image = skillType.FindDeep("Image" + (i+1),true).GetComponent<RawImage>();
				// Code 0 shows the none icon; any other code activates the image and picks an icon
				// by code, and unknown codes leave its texture as it was.
				if (bonusAttrs[i] == 0){
					image.texture = _iconNone;
				}else{
					 image.gameObject.SetActive(true);
					switch (bonusAttrs[i])
					{
					case 1 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrCrash;			// 衝撃威力ボーナス
						break;
					case 2 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrCut;			// 斬撃威力ボーナス
						break;
					case 3 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrPierce;			// 貫通威力ボーナス
						break;
					case 10 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrFire;			// 火属性
						break;
					case 11 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrWater;			// 水属性
						break;
					case 12 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrWind;			// 風属性
						break;
					case 20 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrLight;			// 光属性
						break;
					case 21 :
						image.texture = SceneLoader.Instance.uiAssets.iconAttrDark;			// 闇属性
						break;
					default :
						break;
					}
				}
			}
			
		}
		
		// 解説文設定
		public void SetDesctiption(int index) 
		{
			// index must be a valid position in active_abilities; a null entry leaves the previous
			// selection on screen.
			if(_unitVO.active_abilities[index] != null) 
			{
				SetCursor (index);
				_titleText.text = _unitVO.active_abilities [index].name + " Lv." +  _unitVO.active_abilities [index].level;
				// 1 scrolls the description back to the top for the newly selected skill.
				_descriptionScroll.verticalNormalizedPosition = 1f;
				_descriptionText.GetRectTransform().sizeDelta = new Vector2(_descriptionText.GetRectTransform().sizeDelta.x, _descriptionText.flexibleHeight);
				_descriptionText.text = _unitVO.active_abilities [index].description;
			}
		}

		// 選択中のスキルの強調表示を現在の選択位置に設定
		private void SetCursor(int index)
		{
			// Reparents the cursor under the skill's icon and zeroes its anchored position so it
			// sits on that icon.
			_selectedCursor.transform.SetParent(_skillGOs[index].FindDeep ("SkillIcon").transform, false);
			_selectedCursor.GetRectTransform ().anchoredPosition = Vector3.zero;
		}

		// 資源開放などの処理
		public void Dispose()
		{
			foreach (var subscription in _loadSubscriptions)
			{
				if (subscription != null) subscription.Dispose();
			}
		}
	}
}
