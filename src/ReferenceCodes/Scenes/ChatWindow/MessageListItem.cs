/*
 * Chat row for a text message whose height follows its speech bubble. Initialize fills the texts,
 * and Update resizes the row every frame.
 */
using Jalriren.UI.ListItem;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;
using Jalriren.Core;


namespace Jalriren.SceneController
{
	public class MessageListItem : ListItemBase
	{
		[SerializeField]
		private RectTransform _serifRT;
		[SerializeField]
		private Text _contentText;
		[SerializeField]
		private Text _playerName;
		[SerializeField]
		private ProfileFaceIcon _faceIcon;

		private float _preHeight;

		public void Initialize(MessageVO messageVO)
		{
			// Empty content leaves the row unfilled.
			if (messageVO.content.Length == 0) return;

			_contentText.text = messageVO.content;
			_playerName.text = messageVO.player_name;
			_faceIcon.SetUnitFaceIcon(messageVO.favorite_appearance_code);
		}

		void Update()
		{
			// Example: a 40-unit bubble gives 68, an 80-unit icon wins over that, and the row
			// becomes 85 tall.
			var height = _serifRT.sizeDelta.y + 28; //holtzontal&vertical padding
			var iconHeight = (_faceIcon.transform as RectTransform).sizeDelta.y;
			height = height <= iconHeight ? iconHeight : height;

			var rt = (transform as RectTransform);
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, height + 5);

			// The active toggle happens only when the height changed by more than 0.1 since the
			// previous frame.
			if (!(height - 0.1 <= _preHeight && _preHeight <= height + 0.1))
			{
				transform.gameObject.SetActive(false);
				transform.gameObject.SetActive(true);
			}
			_preHeight = height;
		}
	}
}
