/*
 * Sort-option window that builds one button per entry in _label from a template. Clicking a button
 * records its index in _sortType, saves the sort settings and runs the decide callback. Initialize
 * reads _label, so a subclass must fill it before the call.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Util;
using Jalriren.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared
{
	public class SortBase : WindowBase
	{
		[SerializeField]
		private GameObject _buttonBase;
		[SerializeField]
		private Transform _buttonParent;
		[SerializeField]
		private Texture _choiceTypeImage;
		[SerializeField]
		private Texture _notChoiceTypeImage;

		private Action _onDecide;
		protected int _sortType;
		protected string[] _label;

		private List<Button> _buttonList = new List<Button>();

		public virtual void Initialize (Action onDecide)
		{
			_onDecide = onDecide;

			for (int i = 0; i < _label.Length; i++) {
				GameObject button = GameObject.Instantiate (_buttonBase);
				button.transform.SetParent (_buttonParent, false);
				Button newButton = button.GetComponent<Button> ();
				// Copying i on each pass gives every click handler its own index, because the loop
				// variable is shared by all closures.
				int type = i;
				newButton.onClick.AddListener (() => {
					_sortType = type;
					// The decide step resets every button to the unchosen image, so the clicked
					// button is marked as chosen only after it.
					this.OnClickDecideButton();
					newButton.FindDeep ("Image").GetComponent<RawImage>().texture = _choiceTypeImage;
				});

				button.FindDeep("Text").GetComponent<Text>().text = _label[i];
				button.SetActive (true);
				_buttonList.Add(newButton);
			}
		}

		/// <summary>
		/// Marks one button as chosen without running decide; type must be a valid index into the
		/// buttons built by Initialize.
		/// </summary>
		protected void SetChoiceButton(int type)
		{
			_buttonList [type].FindDeep ("Image").
			GetComponent<RawImage> ().texture = _choiceTypeImage;
		}

		public virtual void OnClickDecideButton ()
		{
			SavableSingleton<SortStatus>.Instance.Save ();
			_onDecide ();

			foreach (Button button in _buttonList) {
				button.FindDeep ("Image").GetComponent<RawImage>().texture = _notChoiceTypeImage;
			}
		}

		public void OnClickCloseButton ()
		{
			AnimationClose ();
		}

		protected override void Dispose ()
		{
			base.Dispose ();

			// インスタンスの消去
			UnityEngine.Object.Destroy (gameObject);
		}
	}
}
