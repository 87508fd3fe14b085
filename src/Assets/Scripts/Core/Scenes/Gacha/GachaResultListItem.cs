/*
 * Fills one gacha result slot. Each Initialize method turns on the icon object for the reward
 * type, initializes its component and shows the "new" marker when asked. For units and kind-120
 * items it also turns on a gold or rainbow effect by rarity, and item and key ring results may
 * show a count label. Nothing here turns objects off, so each call adds to whatever the slot
 * already shows.
 */
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;


namespace Scenes.Gacha
{
	public class GachaResultListItem : MonoBehaviour
	{
		[SerializeField]
		private GameObject _unitFaceIconGO;
		[SerializeField]
		private GameObject _keyRingIconGO;
		[SerializeField]
		private GameObject _katagamiIconGO;
		[SerializeField]
		private GameObject _itemIconGO;
		[SerializeField]
		private GameObject _gardenObjectIconGO;
		[SerializeField]
		private GameObject _newIconGO;
		[SerializeField]
		private GameObject _countGO;

		[SerializeField]
		private GameObject _effectUnitGold;
		[SerializeField]
		private GameObject _effectUnitRainbow;
		[SerializeField]
		private GameObject _effectKatagamiGold;
		[SerializeField]
		private GameObject _effectKatagamiRainbow;


		public void InitializeUnitIcon(UnitVO vo, int rarity, bool isNew = false)
		{
			_unitFaceIconGO.SetActive(true);
			_unitFaceIconGO.GetComponent<UnitFaceIcon>().Initialize(vo, 0, null, null);
			_newIconGO.SetActive(isNew);

			// Rarity 3 or higher gets the rainbow effect, exactly 2 gets gold, and anything lower
			// gets no effect.
			if (rarity >= 3)
			{
				_effectUnitRainbow.SetActive(true);
			}
			else if (rarity >= 2)
			{
				_effectUnitGold.SetActive(true);
			}
		}

		public void InitializeItemIcon(ItemMasterVO vo, int rarity, bool isNew = false, int value = 0)
		{
			// Kind 120 goes to the katagami icon and is the only item branch with a rarity effect.
			// Kind 7 goes to the garden object icon, and every other kind uses the plain item
			// icon.
			if (vo.kind == 120)
			{
				_katagamiIconGO.SetActive(true);
				_katagamiIconGO.GetComponent<KatagamiIcon>().Initialize(vo);

				if (rarity >= 3)
				{
					_effectKatagamiRainbow.SetActive(true);
				}
				else if (rarity >= 2)
				{
					_effectKatagamiGold.SetActive(true);
				}
			}
			else if (vo.kind == 7)
			{
				_gardenObjectIconGO.SetActive(true);
				_gardenObjectIconGO.GetComponent<GardenObjectIcon>().Initialize(vo);
			}
			else
			{
				_itemIconGO.SetActive(true);
				_itemIconGO.GetComponent<ItemIcon>().Initialize(vo);
			}

			_newIconGO.SetActive(isNew);

			// A value of 3 shows "x3"; zero or a negative value leaves the count hidden.
			if (value > 0)
			{
				_countGO.SetActive(true);
				_countGO.FindDeep("Value").GetComponent<Text>().text = "x" + value;
			}
		}

		public void InitializeKeyrRingIcon(KeyRingVO vo, int rarity, bool isNew = false, int value = 0)
		{
			_keyRingIconGO.SetActive(true);
			_keyRingIconGO.GetComponent<KeyRingIcon>().Initialize(vo, true);
			_newIconGO.SetActive(isNew);

			if (value > 0)
			{
				_countGO.SetActive(true);
				_countGO.FindDeep("Value").GetComponent<Text>().text = "x" + value;
			}
		}
	}
}
