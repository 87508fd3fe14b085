/*
 * Fills the key ring detail panel: the name text sized to its content, the required-equipment
 * text, the ability list through KeyRingAbilityModule, and an icon. The icon is created once
 * through CreateKeyRing and on later calls is re-initialized with the new ring, so the same panel
 * can be reused across rings.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Produce;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;


namespace Scenes.UnitMenu
{
    public class KeyRingDetailModule : MonoBehaviour
    {
        //-------------------------------------------
        //
        // インスペクタから入力
        //
        //-------------------------------------------
        [SerializeField]
        CreateKeyRing _createKeyRing;
        [SerializeField]
        Text _keyRingNameText;
        [SerializeField]
        Text _required_kind;
        [SerializeField]
        KeyRingAbilityModule _keyRingAbilityModule;

        KeyRingIcon _keyRingIcon;
        KeyRingVO _keyRingVO;


        //-------------------------------------------
        //
        // メソッド
        //
        //-------------------------------------------

        public void SetData(KeyRingVO keyRingVO)
        {
            _keyRingVO = keyRingVO;
            SetRequired();

            _keyRingNameText.text = _keyRingVO.master.name;
            // The width is set to preferredWidth so the box fits the name exactly; the height
            // stays unchanged.
            _keyRingNameText.rectTransform.sizeDelta = new Vector2(_keyRingNameText.preferredWidth, _keyRingNameText.rectTransform.sizeDelta.y);
            _keyRingAbilityModule.SetAbility(_keyRingVO);

            //アイコン未生成なら作成
            if (_keyRingIcon == null)
            {
                _keyRingIcon = _createKeyRing.CreateKeyRingItem(_keyRingVO);
            }
            else
            {
                _keyRingIcon.Initialize(_keyRingVO);
            }
        }

        
        // 必要キー説明データを作り出す
        void SetRequired()
        {
            String str = _keyRingVO.master.equipmentRequired;
            // Strings of 7 or more characters get a newline after the sixth, so a 9-character
            // string becomes 6 characters, a newline and 3 characters; shorter ones stay on one
            // line.
            if (str.Length >= 7) { str = str.Insert(6, "\n"); }

            _required_kind.text = str;
        }
    }
}
