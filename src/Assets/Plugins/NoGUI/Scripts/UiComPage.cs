/*
 * Component whose Start, Update and updateMaxPage bodies are all empty, so it changes no state.
 */
using UnityEngine;

namespace Jalriren.UI
{
	public class UiComPage : MonoBehaviour {
		void Start () {
			
		}
		
		void Update () {
			
		}

		// 最大ページを更新
		public void updateMaxPage(int page) {
			
		}
	}
}
