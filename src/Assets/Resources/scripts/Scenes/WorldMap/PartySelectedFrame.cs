/*
 * Overlay on a selected party row that stores its 1-based pick order and switches between main and
 * sub images, so the first pick looks different.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using Scenes.Shared;

namespace Scenes.WorldMap
{
	public class PartySelectedFrame : ScreenBase
	{
		public int selectedIndex
		{
			get
			{
				return _selectedIndex;
			}
			set
			{
				_selectedIndex = value;
			}
		}

		private int _selectedIndex;
		
		[SerializeField]
		private GameObject _mainGO;
		[SerializeField]
		private GameObject _subGO;

		public void SetImage(bool isMain)
		{
			_mainGO.SetActive(isMain);
			_subGO.SetActive(!isMain);
		}
	}
}
