/*
 * Holds sprite arrays and single sprites assigned in the Inspector for other code to read; it has
 * no behavior.
 */
using UnityEngine;

namespace Scenes.ExpeditionMenu.Battle
{
    public class BattleNumAsset : MonoBehaviour
    {
        public Sprite[] dm;
        public Sprite[] o_dm;
        public Sprite[] hl;
        public Sprite[] hl_mp;
        public Sprite[] o_po;
        public Sprite criticalBg;
        public Sprite doubleAttack;
        public Sprite counterAttack;
    }
}
