/*
 * Shows a key ring item's name, built model, equipment requirement and abilities, all looked up
 * from the key ring master table with the item's kind_code as the key. It closes with an animation
 * when asked.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class KeyRingInfoWindow : WindowBase
    {
        [SerializeField] private Text _itemName;
        [SerializeField] private Text _equipment;
        [SerializeField] private CreateKeyRing _createkeyRing;
        [SerializeField] private KeyRingAbilityModule _keyRingAbilityModule;

        public void Initialize(ItemMasterVO itemMasterVO)
        {
            _itemName.text = itemMasterVO.name;
            // The dictionary indexer throws KeyNotFoundException if no key ring master exists for
            // this kind_code.
            var keyRingMaster = App.core.keyRingMasterDic[itemMasterVO.kind_code];
            _createkeyRing.CreateKeyRingItem(keyRingMaster);
            _equipment.text = keyRingMaster.equipmentRequired;

            _keyRingAbilityModule.SetAbility(keyRingMaster);
        }


        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }
    }
}
