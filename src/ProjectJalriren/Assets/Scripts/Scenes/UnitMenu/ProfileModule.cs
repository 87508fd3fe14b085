/*
 * Shows a unit's description cut to what the text box can display, and offers buttons that open a
 * details window modally or load the character map scene for the unit.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.UnitMenu;
using Jalriren.Core;

namespace Scenes.UnitMenu
{
	public class ProfileModule : MonoBehaviour
	{
		[SerializeField] private Text _description;
		[SerializeField] private GameObject _detailsWindowPrefab;
		
		private const int DESCRIPTION_LENGTH = 53;
		
		private UnitVO _unitVO;
		
		public void Initialize(UnitVO unitVO)
		{
			_unitVO = unitVO;
			_description.text = restrictionDescliption(_unitVO.shikihime_master.full_description);
		}
		
		/// <summary>
		/// Lays the text out with the label's own settings and rect size to count how many
		/// characters are visible. If the text is longer, it keeps three characters fewer and
		/// appends "..." so the ellipsis still fits; otherwise the text is returned unchanged.
		/// </summary>
		private string restrictionDescliption(string description)
		{
			var textGenerator = new TextGenerator();
			var rectTransform = _description.GetComponent<RectTransform>();
			var generationSettings = _description.GetGenerationSettings(rectTransform.rect.size);
			textGenerator.Populate(description, generationSettings);
			
			// 収まる文字数
			var countVisible = textGenerator.characterCountVisible;
			
			string text = description;
			if (description.Length > countVisible) {
				// 「...」分を削除する
				text = description.Substring(0, countVisible - 3);
				// 文字数が超えていたら「...」を足す
				text += "...";
			}
			
			return text;
		}
		
		public void OnClickCharDetailsButton()
		{
			var charDetailsWindow = Instantiate(_detailsWindowPrefab).GetComponent<DetailsWindow>();
			charDetailsWindow.Initialize(_unitVO);
			WindowManager.OpenWithModal(charDetailsWindow, true);
		}
		
		public void OnClickCharMapButton()
		{
			// キャラ出現マップを表示
			CharMapSceneController.Load(_unitVO.shikihime_code);
		}
	}
}
