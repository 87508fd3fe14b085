/*
 * Fills the sell panel's texts: the number of rings sold and the amount gained, plus a held count
 * read from item masters.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Scenes.Produce {
	using Jalriren.SceneController;
	public class ProduceSellModule : MonoBehaviour {
		[SerializeField]
		private Text _sellNumText;
		[SerializeField]
		private Text _getSoulText;
		[SerializeField]
		private Text _keyRingNumText;

		public void SetSoulNum() {
			// Shows have_num of the first item master whose kind is 12.
			_keyRingNumText.text = App.core.itemMasters.FirstOrDefault(x => x.Value.kind == 12).Value.have_num.ToString(); 
		}

		/// <summary>
		/// Calling it with no arguments resets both texts to 0.
		/// </summary>
		public void SetData(int num = 0, int value = 0) {
			_sellNumText.text = num.ToString();
			_getSoulText.text = value.ToString();
		}
    }
}
