/*
 * Shows a list of active skills. Each ability fills one preset slot with an icon loaded
 * asynchronously from an asset bundle, its MP and recast values, and three attribute icons. The
 * selected slot's name, level and description go in a shared text area, with a cursor placed on
 * its icon. Load subscriptions are kept so that Dispose can cancel them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.Gacha
{
	public class SkillMasterModule : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] _skillGOs;
		[SerializeField]
		private Texture _iconNone;

		// 説明文
		[SerializeField]
		private Text _titleText;
		[SerializeField]
		private Text _descriptionText;
		[SerializeField]
		private ScrollRect _descriptionScroll;

		// カーソル
		[SerializeField]
		private GameObject _selectedCursor;

		private List<ActiveAbilityMasterVO> _abilityList = new List<ActiveAbilityMasterVO>();
		private List<IDisposable> _loadSubscriptions = new List<IDisposable>();


		public void Initialize(List<ActiveAbilityMasterVO> abilityList)
		{
			_abilityList = abilityList;
			// Cancels the icon loads started by an earlier Initialize before new ones begin.
			Dispose();

			if (_abilityList == null)
			{
				return;
			}

			int cnt = 0;
			// Slot i gets ability i, so there must be at least as many slot objects as abilities.
			foreach (ActiveAbilityMasterVO vo in _abilityList)
			{
				SetSkillListItem(_skillGOs[cnt], vo);
				cnt++;
			}

			// The first ability is selected by default, so this expects a non-empty list.
			SetDesctiption(0);
		}

		// 所持スキルのスキルアイコンをセットする
		private void SetSkillListItem(GameObject go, ActiveAbilityMasterVO vo)
		{
			var image = go.FindDeep("SkillIcon").GetComponent<RawImage>();
			// The icon stays hidden until its texture arrives, so nothing is shown while it loads.
			image.enabled = false;
			IDisposable subscription =
			    SceneLoader.Instance.LoadAssetBundleAsync(vo.icon_image_path, asset =>
			    {
				image.enabled = true;
				image.texture = (Texture2D)asset;
			});

			_loadSubscriptions.Add(subscription);
			go.FindDeep("MPValue").GetComponent<Text>().text = vo.mp.ToString();
			go.FindDeep("CTValue").GetComponent<Text>().text = vo.recast_sec.ToString();

			SetSkillTypeIcon(go, vo);
		}

		// スキルタイプアイコンをセットする
		private void SetSkillTypeIcon(GameObject go, ActiveAbilityMasterVO vo)
		{
			GameObject skillIconGO = go.FindDeep("SkillType").gameObject;
			// Takes the first attribute of each of the three bonus lists, using 0 for an empty
			// list. For example, bonus lists [2], [] and [10, 11] give [2, 0, 10], shown as cut,
			// none and fire.
			List<int> attrList = new List<int>();
			if (vo.bonus1_attrs.Count > 0) {
				attrList.Add(vo.bonus1_attrs[0]);
			}
			else {
				attrList.Add(0);
			}

			if (vo.bonus2_attrs.Count > 0) {
				attrList.Add(vo.bonus2_attrs[0]);
			}
			else {
				attrList.Add(0);
			}

			if (vo.bonus3_attrs.Count > 0) {
				attrList.Add(vo.bonus3_attrs[0]);
			}
			else {
				attrList.Add(0);
			}

			for (int i = 0; i < 3; i++) {
				var image = skillIconGO.FindDeep("Image" + (i + 1), true).GetComponent<RawImage>();
				// A value of 0 shows the none icon; a code with no case below keeps whatever
				// texture the image already had.
				if (attrList[i] == 0)
				{
					image.texture = _iconNone;
				}
				else
				{
					image.gameObject.SetActive(true);

					switch (attrList[i])
					{
					case 1: image.texture = SceneLoader.Instance.uiAssets.iconAttrCrash; break;
					case 2: image.texture = SceneLoader.Instance.uiAssets.iconAttrCut; break;
					case 3: image.texture = SceneLoader.Instance.uiAssets.iconAttrPierce; break;
					case 10: image.texture = SceneLoader.Instance.uiAssets.iconAttrFire; break;
					case 11: image.texture = SceneLoader.Instance.uiAssets.iconAttrWater; break;
					case 12: image.texture = SceneLoader.Instance.uiAssets.iconAttrWind; break;
					case 20: image.texture = SceneLoader.Instance.uiAssets.iconAttrLight; break;
					case 21: image.texture = SceneLoader.Instance.uiAssets.iconAttrDark; break;
					}
				}
			}
		}

		public void SetDesctiption(int index)
		{
			if (_abilityList[index] != null)
			{
				SetCursor(index);

				_titleText.text = _abilityList[index].name + " Lv." + _abilityList[index].level;
				// Scrolls the description back to the top and resets the text height before the
				// new text is assigned.
				_descriptionScroll.verticalNormalizedPosition = 1f;
				_descriptionText.GetRectTransform().sizeDelta = new Vector2(
						_descriptionText.GetRectTransform().sizeDelta.x,
						_descriptionText.flexibleHeight);
				_descriptionText.text = _abilityList[index].description;
			}
		}

		private void SetCursor(int index)
		{
			// The cursor is reparented under the chosen slot's icon and re-centred there, so it
			// follows that icon.
			_selectedCursor.transform.SetParent(
					_skillGOs[index].FindDeep("SkillIcon").transform, false);
			_selectedCursor.GetRectTransform().anchoredPosition = Vector3.zero;
		}

		public void Dispose()
		{
			foreach (var item in _loadSubscriptions)
			{
				if (item != null)
				{
					item.Dispose();
				}
			}
		}
	}
}
