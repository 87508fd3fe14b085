/*
 * UI component for one buff icon. It sets the RawImage texture and shows the buff value as a
 * percentage in a child Text named ValueText, hiding that text when the value is zero or negative.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Battle.BattleInfo;
using Jalriren.Battle;

namespace Jalriren.Battle
{
	[RequireComponent(typeof(RawImage))]
	public class BattleBuffIcon : MonoBehaviour
	{
        public Jalriren.Battle.BattleInfo.Buff buff {
            get;
            private set;
        }

        public string info
        {
            get;
            private set;
        }

		public void Initialize( Texture2D a_texture, Jalriren.Battle.BattleInfo.Buff a_buff, string a_info )
		{
			GetComponent<RawImage>().texture = a_texture;
            GameObject valueGO = transform.FindDeep("ValueText", true);
            Text valueText = valueGO.GetComponent<Text>();
            if (a_buff.value > 0)
            {
                valueText.enabled = true;
                valueText.text = a_buff.value.ToString() + "%";
            }
            else
            {
                valueText.enabled = false;
            }

            // Stored after the display is set. UpdateBuffValue changes only the text, never this
            // buff, so matching keeps using the original attr and kind.
            buff = a_buff;
            info = a_info;
		}

        public void UpdateBuffValue(int buffValue)
        {
            GameObject valueGO = transform.FindDeep("ValueText", true);
            Text valueText = valueGO.GetComponent<Text>();
            if (buffValue > 0)
            {
                valueText.enabled = true;
                valueText.text = buffValue.ToString() + "%";
            }
            else
            {
                valueText.enabled = false;
            }
        }
        
        void OnDestroy()
        {
            GetComponent<RawImage>().texture = null;
        }
	}
}
