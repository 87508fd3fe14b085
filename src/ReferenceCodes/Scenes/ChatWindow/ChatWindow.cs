/*
 * Slide-in world chat panel. Open loads messages through the message proxy, builds rows and slides
 * the panel in. When the slide finishes, the rows are rebuilt from App.core.messageVOList and the
 * stamp module is set up to send stamps. While the panel is open, OnReceiveMessage adds rows for
 * player messages, plays a sound, and snaps the content back to y = 0 if it was within 100 units
 * of it. Closing slides the panel away and destroys every row. Tapping the input shrinks the
 * viewport, and ending the edit restores it.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Matching;

namespace Jalriren.SceneController
{
	public class ChatWindow : MonoBehaviour
	{
		/// <summary>
		/// A content y at or above this value is close enough to snap back to 0 when a new message
		/// arrives.
		/// </summary>
		const float THRESHOLD_FIX_SCROLL_Y = -100;
		/// <summary>
		/// Row cap. At the cap, the oldest row (child 0) is destroyed before a new one is added.
		/// </summary>
		const int MAX_MESSAGE_LIST_NUM = 50;

		[SerializeField]
		private GameObject _modalGO;
		[SerializeField]
		private RectTransform _mainContentRt;
		[SerializeField]
		private GameObject _myMessageListItemPrefab;
		[SerializeField]
		private GameObject _myStampMessageListItemPrefab;
		[SerializeField]
		private GameObject _otherMessageListItemPrefab;
		[SerializeField]
		private GameObject _otherStampMessageListItemPrefab;
		[SerializeField]
		private StampModule _stampModule;
		[SerializeField]
		private RectTransform _content;
		[SerializeField]
		private InputField _input;
        [SerializeField]
        private RectTransform _viewPortRT;
		[SerializeField]
		private Sound.SEContainer _pageSEContainer;
		[SerializeField]
		private Sound.SEContainer _stampSE;
		[SerializeField]
		private UnityEngine.EventSystems.EventTrigger _inputEventTrigger;

		private bool _opened = false;
		public bool opened { get { return _opened; } }

		void Awake()
		{
            //inputが選択の時に、スマホキーボールが出たら、チャットのサイズを小さくする
			_input.onEndEdit.AddListener((val) =>
			{
				// If Escape was pressed this frame, or the input is disabled, the viewport keeps
				// its reduced height.
				if (Input.GetKeyDown(KeyCode.Escape)|| !_input.interactable) return;
                _viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 520);
            });
        }

        public void OnPointerClickInputField()
        {
            // 255 is the reduced height. The normal 520 is restored when editing ends and when the
            // panel closes.
            _viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 255);
        }

		public void OnClickSendButton()
		{
			string content = _input.text;
			// The text goes out as a world message with no stamp name. The field is cleared right
			// after the call, without waiting for a reply.
			App.proxy.messageProxy.Create(content, MessageVO.TYPE_WORLD, null);
			_input.text = string.Empty;
		}

		public void Open()
		{
			App.proxy.messageProxy.Load((List<MessageVO> messageVOs) =>
				{
					CreateMessageListItems(messageVOs);
					_opened = true;
					OpenTween();
				}, null);
		}

		private void CreateMessageListItems(List<MessageVO>messageVOs)
		{
			// Existing rows are cleared and the messages sorted by ascending id, so ids 7, 3, 5
			// produce rows in the order 3, 5, 7.
			List<MessageVO> messageVOList = messageVOs;
			ClearAllMessageList();
			messageVOList
				= messageVOList.OrderBy(vo => vo.id)
				.ToList();

			foreach (var vo in messageVOList)
			{
				CreateMessageListItem(vo);
			}

		}

		private void CreateMessageListItem(MessageVO messageVO)
		{
			Transform GO = null;

			if (_content.childCount >= MAX_MESSAGE_LIST_NUM)
			{
				Destroy(_content.GetChild(0).gameObject);
			}

			// The prefab is chosen first by stamp or text, then by own or other: player_id is
			// compared with the local player's id. A stamp from the local player uses
			// _myStampMessageListItemPrefab.
			if (messageVO.stamp_name != null)
			{
				if (messageVO.player_id == App.core.playerVO.id)
				{
					GO = Instantiate(_myStampMessageListItemPrefab).transform;
				}
				else
				{
					GO = Instantiate(_otherStampMessageListItemPrefab).transform;
				}
				GO.GetComponent<StampMessageListItem>().Initialize(messageVO);
			}
			else
			{
				if (messageVO.player_id == App.core.playerVO.id)
				{
					GO = Instantiate(_myMessageListItemPrefab).transform;
				}
				else
				{
					GO = Instantiate(_otherMessageListItemPrefab).transform;
				}
				GO.GetComponent<MessageListItem>().Initialize(messageVO);
			}
			// false keeps the prefab's local layout, and the new row goes after the existing ones.
			GO.SetParent(_content, false);
		}

		public void OnReceiveMessage(MessageVO messageVO)
		{
			// Messages that arrive while the panel is closed are dropped here. Open loads the list
			// again through the proxy.
			if (!_opened) return;

			// Only messages with a positive player_id get rows in this panel.
			if (messageVO.player_id > 0)
			{
				CreateMessageListItem(messageVO);
				if (messageVO.stamp_name != null)
				{
					_stampSE.PlaySE();
				}
				else
				{
					_pageSEContainer.PlaySE();
				}
				if (_content.anchoredPosition.y >= THRESHOLD_FIX_SCROLL_Y)
				{
					_content.anchoredPosition = new Vector2(0, 0);
				}
			}
		}

		public void OnClickCloseButton()
		{
            _viewPortRT.sizeDelta = new Vector2(_viewPortRT.sizeDelta.x, 520);
			_opened = false;
			_stampModule.CloseStampWindown();
			CloseTween();
		}

		private void OpenTween()
		{
			_modalGO.SetActive(true);

			var to = new GoTweenConfig()
							.vector2Prop("anchoredPosition", Vector2.zero);
			var tween = Go.to(_mainContentRt, 0.2f, to);
			tween.setOnCompleteHandler(t =>
				{
					t.destroy();

					// CreateMessageListItems clears the rows first, so this replaces the rows
					// built in Open.
					CreateMessageListItems(App.core.messageVOList);

					//Initialize StampModlue
					_stampModule.Initialize(App.core.stampMasters.Values.ToList(), (master) =>
						{
							// A stamp is sent as a world message with empty content that carries
							// the stamp master's name.
							App.proxy.messageProxy.Create(string.Empty, MessageVO.TYPE_WORLD, master.name);
						});

				});
			tween.play();
		}

		private void CloseTween()
		{
			_modalGO.SetActive(false);

			// -850 is the hidden x. OpenTween moves the panel back to zero.
			var to = new GoTweenConfig()
				.vector2Prop("anchoredPosition", new Vector2(-850, 0));
			Go.to(_mainContentRt, 0.2f, to)
				.setOnCompleteHandler(t => ClearAllMessageList());
		}

		private void ClearAllMessageList()
		{
			foreach (Transform childTransform in _content)
			{
				Destroy(childTransform.gameObject);
			}
		}

	}
}
