/*
 * Shows the icon for a unit's job kind on the RawImage on the same object. SetJobKindIcon hides
 * the image for a null unit and otherwise passes job_kind to SetJobKindIconFromJobKind, which maps
 * kinds 1 to 6 to the six textures.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
namespace Jalriren.UI
{
	public class JobKindIcon : MonoBehaviour
	{

		public Texture2D icon_cut;
		public Texture2D icon_spear;
		public Texture2D icon_crush;
		public Texture2D icon_shoot;
		public Texture2D icon_magic;
		public Texture2D icon_heal;

		private RawImage _iconImage;

		void Awake(){
			_iconImage = GetComponent<RawImage>();
		}

		public void SetJobKindIcon(UnitVO unitVO){
			if (unitVO == null) {
				_iconImage.enabled  = false;
				return;
			}
			_iconImage.enabled  = true;
			SetJobKindIconFromJobKind (unitVO.job_kind);
		}

		public void SetJobKindIconFromJobKind(int jobKind){
			// Fetched here too, so the method works when called before Awake has run.
			if (_iconImage == null) {
				_iconImage = GetComponent<RawImage>();
			}
			if (jobKind == 1) {
				_iconImage.texture = icon_cut;
			} else if (jobKind == 2) {
				_iconImage.texture = icon_spear;
			} else if (jobKind == 3) {
				_iconImage.texture = icon_crush;
			} else if (jobKind == 4) {
				_iconImage.texture = icon_shoot;
			} else if (jobKind == 5) {
				_iconImage.texture = icon_magic;
			} else if (jobKind == 6) {
				// Any other value leaves the previous texture in place.
				_iconImage.texture = icon_heal;
			}
		}
	}
}//Jalriren.UI
