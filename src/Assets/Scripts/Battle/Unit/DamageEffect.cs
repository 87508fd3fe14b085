using UnityEngine;

namespace Jalriren.Battle.Unit {
	public class DamageEffect : MonoBehaviour {

		GoTweenConfig _config;		// tweenerのconfig
	// Use this for initialization
	void Start () {
			// 初期化
			_config	= new GoTweenConfig();
			_config.setEaseType(GoEaseType.Linear);
			_config.materialColor( Color.red, "_Color" ,false);
			// -1 makes the tween repeat without end.
			_config.setIterations(-1);
			ChangeColor();
	}
	
		// Update is called once per frame
		void Update () {
	
		}
	
		// カラーを緩やかに敵対色に変化させる処理
		void ChangeColor() {
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
			foreach( var renderer in renderers ) {
				// from: each sprite jumps to red and returns to its own _Color over 1 second, on
				// every repeat.
				Go.from( renderer, 1.0f, _config);
			}
		}
	}
}
