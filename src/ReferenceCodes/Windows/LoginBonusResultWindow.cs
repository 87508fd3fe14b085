/*
 * Shows the item and amount earned from a login bonus. Closing by the button or by a modal click
 * closes the window and then runs the callback given to Initialize.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;

namespace Jalriren.SceneController
{
	public class LoginBonusResultWindow : WindowBase
	{
		[SerializeField]
		private ItemIcon _itemIcon;
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private Text _getNumText;

		private Action _callback;

		public override Action onClickModal
		{
			get
			{
				// A modal click does the same as the close button.
				return () => { OnClickCloseButton(); };
			}
		}

		public void Initialize(LoginBonusItemVO loginBonusItemVO, Action callback)
		{
			_callback = callback;

			_itemIcon.SetItemIcon(loginBonusItemVO.itemMasterVO);
			_nameText.text = loginBonusItemVO.itemMasterVO.name;
			_getNumText.text = loginBonusItemVO.amount.ToString();
		}

		public void OnClickCloseButton()
		{
			Close();

			if (_callback != null)
				_callback();
		}

		protected override void Dispose()
		{
			base.Dispose();
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
