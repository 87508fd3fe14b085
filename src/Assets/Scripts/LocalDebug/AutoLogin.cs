/*
 * Debug login screen. Each frame it reads the App's fayeProxyCreated field by reflection, and once
 * the field reads true it makes the button group interactable. The login buttons start a battle
 * debug login with the typed number and either the typed address or a fixed one.
 */
using Jalriren.Core;
using Jalriren.Proxy;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.LocalDebug
{
    public class AutoLogin : MonoBehaviour
    {
        private App _app;
        private FieldInfo _field;

        private CanvasGroup _canvasGroup;
        private InputField _inputField;
        private InputField _ipaddrInputField;

        private bool _initialized;
        
        void Awake() {
            _app = App.Instance;
            // The lookup includes non-public members. If no field has this name, _field is null
            // and the first read in Update throws.
            _field = _app.GetType().GetField("fayeProxyCreated", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            _canvasGroup = GameObject.Find("ButtonGroup").GetComponentInChildren<CanvasGroup>();
            _inputField = GameObject.Find("InputField").GetComponent<InputField>();
            _ipaddrInputField = GameObject.Find("IpAddrInputField").GetComponent<InputField>();
        }

        // Use this for initialization
        void Start () {
        }
        
        // Update is called once per frame
        void Update () {
            // After the first true read, polling stops and the buttons stay enabled.
            if (_initialized) { return; }
            _initialized = (bool)_field.GetValue(_app);
            if (_initialized) {
                _canvasGroup.interactable = true;
            }
        }

        public void OnClickLogin() {
            // int.Parse throws on empty or non-numeric text, so no login starts in that case.
            _app.BattleDebugLoginStart(int.Parse(_inputField.text), _ipaddrInputField.text);
        }

        public void OnClickSutoLocalLogin() {
            _app.BattleDebugLoginStart(int.Parse(_inputField.text), "192.168.15.33");
        }
    }
}
