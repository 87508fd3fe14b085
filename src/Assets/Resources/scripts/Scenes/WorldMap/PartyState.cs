/*
 * Shows a party marker in one of three states: hidden for a negative index, the current-party
 * frame when current is true, or a numbered icon. The icon's text and frame texture come from
 * tables indexed by partyIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.UI;
using Scenes.Shared;

namespace Scenes.WorldMap
{
	public class PartyState : ScreenBase
	{
		[SerializeField]
		GameObject _partyIndexIcon;
		[SerializeField]
		RawImage _currentPartyFrame;
		[SerializeField]
		Text _partyIndexNum;
		[SerializeField]
		RawImage _partyIndexFrame;
		
		public void SetPartyState(int partyIndex, bool current)
		{
			var assets = SceneLoader.Instance.uiAssets;

			// A negative index means no party and is checked first, so the tables are never read
			// with it.
			if (partyIndex < 0)
			{
				_partyIndexIcon.SetActive(false);
				_currentPartyFrame.gameObject.SetActive(false);
			}
			else if (current) 
			{
				_partyIndexIcon.SetActive(false);
				_currentPartyFrame.gameObject.SetActive(true);
			}
			else 
			{
				_partyIndexIcon.SetActive(true);
				_currentPartyFrame.gameObject.SetActive(false);
				_partyIndexNum.text = UIConstValues.PARTY_NUM_TEXT[partyIndex];
				_partyIndexFrame.texture = assets.partyBase[partyIndex];
			}
		}
	}
}
