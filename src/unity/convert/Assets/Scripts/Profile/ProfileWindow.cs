/*
 * A profile window that shows the player's name, id, rank and experience gauge, and lets the
 * player edit the name. It also leads to the favourite unit screen. The edited name is sent to the
 * server only when the window closes and the name differs from the player record.
 */
using Jalriren.Core;
using Scenes.Shared;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class ProfileWindow : WindowBase
    {
        [SerializeField] InputField _playerNameEdit;
        [SerializeField] Text _playerId;
        [SerializeField] ProfileFaceIcon _profileIcon;
        [SerializeField] Text _playerRank;
        [SerializeField] Text _expValue;
        [SerializeField] Image _expGauge;
        [SerializeField] GameObject _favoriteUnitSelectScreenPrefab;

        string _beforeName;

        /// <summary>
        /// Tapping the modal background goes through the same close path, so a changed name is
        /// saved there too.
        /// </summary>
        public override Action onClickModal
        {
            get
            {
                return () => 
                {
                    OnClickCloseButton();
                };
            }
        }

        public void Initialize()
        {
            var player = App.core.playerVO;

			// Example: with rank_up_exp 100 and current_rank_exp 130 the result is -30, which is
			// clamped to 0, so the text shows "あと0EXP".
			int gaugeValue = player.rank_up_exp - player.current_rank_exp;

			if (gaugeValue < 0)
			{
				gaugeValue = 0;
			}

            _playerNameEdit.text = player.name;
            _beforeName = player.name;
            // The id is padded to nine digits, so 1234 shows as "ID 000001234".
            _playerId.text = "ID " + player.display_id.ToString().PadLeft(9, '0');
            _playerRank.text = "RANK " + player.rank;
            // The fill is the current rank experience divided by the experience needed for the
            // rank.
            _expGauge.fillAmount =  (float)player.current_rank_exp / player.rank_up_exp;
            _expValue.text = "あと" + gaugeValue + "EXP";

            _playerNameEdit.onEndEdit.AddListener(_ => 
            {
                CheckNullContext();
            });

            _profileIcon.SetUnitFaceIcon(player.favorite_appearance_code);
        }

        /// <summary>
        /// The window closes as the screen opens. That screen creates a new ProfileWindow when it
        /// closes.
        /// </summary>
        public void OnClickChangeIconButton()
        {
            var screen = Instantiate(_favoriteUnitSelectScreenPrefab).GetComponent<FavoriteUnitSelectScreen>();
            screen.Initialize();
            ScreenManager.Open(screen, true, false, true);
            OnClickCloseButton();
        }

        /// <summary>
        /// An empty name is put back to the last non-empty value, so an empty name is never sent.
        /// Any other value becomes the new fallback.
        /// </summary>
        public void CheckNullContext()
        {
            if (_playerNameEdit.text.Length == 0)
            {
                _playerNameEdit.text =  _beforeName;
            }
            else
            {
                _beforeName = _playerNameEdit.text;
            }
        }

        public void OnClickCloseButton()
        {
            // Success and failure callbacks are null, so the window closes without waiting for the
            // server.
            if (_playerNameEdit.text != App.core.playerVO.name)
            {
                App.proxy.playerProxy.UpdateName(_playerNameEdit.text, null, null);
            }
            Close();
        }

        protected override void Dispose()
		{
			base.Dispose();
            Destroy(this.gameObject);
		}
    }
}
