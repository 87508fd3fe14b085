/*
 * Character detail modal: Initialize fills the name, reading, line and description from the unit's
 * shikihime master record. It loads the character model from an asset bundle into _characterParent
 * and hides the main overlay, which closing restores. A click on the modal background also goes
 * through OnClickClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.SceneController
{
	/// <summary>
	/// キャラクター詳細のモーダル
	/// </summary>
	public class DetailsWindow : WindowBase
	{
		const float BackNameNum = 1.5f;      //後名は設定しないため型名に合わせる

		[SerializeField] Text _bigName;
		[SerializeField] Text _smalName;
		[SerializeField] Text _descriptionText;
		[SerializeField] Text _serif;
		[SerializeField] Transform _characterParent;

		public override Action onClickModal { get {	return () => { OnClickClose(); }; } }

		public void Initialize(UnitVO unitVO)
		{
			ShikihimeMasterVO shikihime = App.core.shikihimeMasters[unitVO.shikihime_code];
			_bigName.text = shikihime.name;

			// The reading label is moved right by the big name's font size times the unit name
			// length minus 1.5, e.g. font size 40 and a 4-character name give x = 100.
			RectTransform rectTransform = _smalName.gameObject.transform.GetRectTransform();
			//ここで前後座標を渡して後名表示
			rectTransform.anchoredPosition = new Vector2(_bigName.fontSize * (unitVO.name.Length - BackNameNum), 0);

			_smalName.text = shikihime.ruby;

			_serif.text = shikihime.full_message;
			_descriptionText.text = shikihime.full_description;

			var CharaByte = unitVO.face_scene_image_path;

			//キャラ生成
			SceneLoader.Instance.LoadAssetBundleAsync(CharaByte,(asset) =>{
			// The model is created only when the asynchronous load returns its asset.
			GameObject characterObject = Instantiate((GameObject)asset);
				characterObject.transform.SetParent(_characterParent, false);
			});
			App.sceneLoader.mainOverlayGO.SetActive(false);
		}

		public void OnClickClose()
		{
			App.sceneLoader.mainOverlayGO.SetActive(true);
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
