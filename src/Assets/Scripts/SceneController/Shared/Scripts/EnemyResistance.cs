/*
 * Shows an enemy's resistance to five attributes as percentages, or a no-resistance marker when
 * all five values sum to zero.
 */
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared
{
    /// <summary>
    /// 敵の属性耐性表示
    /// </summary>
    public class EnemyResistance : MonoBehaviour
    {
        [SerializeField]
        GameObject _resistanceGroup;

        [SerializeField]
        GameObject _fire;

        [SerializeField]
        GameObject _water;

        [SerializeField]
        GameObject _wind;

        [SerializeField]
        GameObject _light;

        [SerializeField]
        GameObject _dark;

        [SerializeField]
        GameObject _noResitsance;

        public void Initialize(EnemyUnitMasterVO vo)
        {
            // The five attribute fields are summed only to decide which display to show.
            int value = vo.resistance_attr10 + vo.resistance_attr11 + vo.resistance_attr12 + vo.resistance_attr20 + vo.resistance_attr21;
            if (value != 0)
            {
                _resistanceGroup.SetActive(true);
                _noResitsance.SetActive(false);

                // Each field maps to one icon: attr10 fire, attr11 water, attr12 wind, attr20
                // light, attr21 dark.
                SetResistanceValue(_fire, vo.resistance_attr10);
                SetResistanceValue(_water, vo.resistance_attr11);
                SetResistanceValue(_wind, vo.resistance_attr12);
                SetResistanceValue(_light, vo.resistance_attr20);
                SetResistanceValue(_dark, vo.resistance_attr21);

            }
            else
            {
                _resistanceGroup.SetActive(false);
                _noResitsance.SetActive(true);
            }
        }

        void SetResistanceValue(GameObject go, int value)
        {
            if (value > 0)
            {
                // Positive values are divided by 10 with integer division, so 255 displays as 25%.
                value = value / 10;
                go.SetActive(true);
                go.FindDeep("Value").GetComponent<Text>().text = value.ToString() + "%";
            }
            else
            {
                // Zero or negative values still show the icon, with 0%.
                go.SetActive(true);
                go.FindDeep("Value").GetComponent<Text>().text = 0 + "%";
            }
        }
    }
}
