/*
 * Fills one chat row for a stamp message with the sender's name, the sender's face icon, and the
 * stamp icon found by name in the core stamp masters.
 */
using Jalriren.UI.ListItem;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;
using System;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class StampMessageListItem : ListItemBase
	{
		[SerializeField]
		private Text _playerName;
		[SerializeField]
		private StampIcon _stampIcon;
		[SerializeField]
		private ProfileFaceIcon _faceIcon;

		private Action _onFixSize;

		public void Initialize(MessageVO messageVO)
		{
			// A message without a stamp name leaves the row unfilled.
			if (messageVO.stamp_name == null) return;

			_playerName.text = messageVO.player_name;
			_stampIcon.Initialize(App.core.stampMasters[messageVO.stamp_name], null);
			_faceIcon.SetUnitFaceIcon(messageVO.favorite_appearance_code);
		}
	}
}
