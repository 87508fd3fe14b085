#if DEBUG

using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.UI;
using Jalriren.Core;

namespace Scenes.Development
{
    public class DebugLogin : MonoBehaviour
    {
        private InputField _inputField;
        private InputField _ipaddrInputField;
        private InputField _uuidField;
        private Button _createPlayerButton;
        private Button _uuidLoginButton;
        private bool _initialized;
        private bool _login;

        private void Awake ()
        {
            _inputField = GameObject.Find ("InputField").GetComponent<InputField>();
            _ipaddrInputField = GameObject.Find ("IpAddrInputField").GetComponent<InputField>();
            _uuidField = GameObject.Find ("UuidField").GetComponent<InputField>();
            _createPlayerButton = GameObject.Find ("CreatePlayerButton").GetComponent<Button>();
            _uuidLoginButton = GameObject.Find ("UuidLoginButton").GetComponent<Button>();

            RefreshUuidField();
        }

        private void Update ()
        {
            if (_initialized || !_login)
            {
                return;
            }
            _initialized = App.Instance.fayeProxyCreated;
            if (_initialized)
            {
                App.Instance.OnInitializeComplete();
            }
        }

        public void OnClickUserIdLogin ()
        {
            App.Instance.DebugLoginStart(int.Parse(_inputField.text), _ipaddrInputField.text, () => {
                _login = true; 
            });
        }

        public void OnClickUuidLogin ()
        {
            ServerConfig.Instance.SetConfigFromDebugInput(_ipaddrInputField.text);
            App.Instance.UuidLoginStart(() => {
                _login = true;
            });
        }

        public void OnClickSetStagingAddr()
        {
            _ipaddrInputField.text = "https://api.staging.game.example";
        }

        public void OnClickMaruyamaPC ()
        {
            _ipaddrInputField.text = "http://192.168.13.19:3000";
        }

        #region Effect

        public void OnClickEffectSceneButton ()
        {
            SceneLoader.Instance.LoadSceneAsync("EffectTest");
        }

        #endregion

        #region データ作成ボタン

        public void OnClickCreatePlayer()
        {
            ServerConfig.Instance.SetConfigFromDebugInput(_ipaddrInputField.text);
            App.Instance.CreatePlayer(ServerConfig.Instance.apiHost);
        }

        public void OnClickUuidDelete()
        {
            LoginID.Instance.Reset();
            RefreshUuidField();
        }

        public void OnClickUuidOverwrite()
        {
            var loginID = LoginID.Instance;
            loginID.uuid = _uuidField.text;
            loginID.Save();
            RefreshUuidField();
        }

        private void RefreshUuidField()
        {
            var uuid = LoginID.Instance.uuid;
            if (uuid != string.Empty)
            {
                _uuidField.text = uuid;
                _createPlayerButton.interactable = false;
                _uuidLoginButton.interactable = true;
            }
            else
            {
                _uuidField.text = string.Empty;
                _createPlayerButton.interactable = true;
                _uuidLoginButton.interactable = false;
            }
        }

        #endregion


        private void OnDisable()
        {
            _initialized = false;
            _login = false;
        }
    }
}

#endif
