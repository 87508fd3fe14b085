/*
 * Sends a particle from an enemy toward its hate target every second, reading both positions each
 * frame so the path follows the units.
 */
using UnityEngine;

namespace Jalriren.Battle.Unit {
	public class HateLine : MonoBehaviour {

		[HideInInspector]
		public EnemyBattleUnit	enemy;
		[HideInInspector]
		public PlayerBattleUnit target;
		[HideInInspector]
		public	LineRenderer	lineRen;
		[SerializeField]
		private	ParticleSystem	_particle;
		public const float LOOP_SEC = 1.0f; // パーティクルが１往復する時間
		private float _sec;
		
		public void Initialize(EnemyBattleUnit enemy, PlayerBattleUnit target) {
			this.enemy = enemy;
			this.target = target;
			_sec = 0;
			_particle.Pause();
			_particle.transform.position = enemy.transform.position;
		}
		
		// Update is called once per frame
		void Update () {
			Vector3 enemyPos = enemy.transform.position;
			Vector3 targetPos = target.transform.position;
			// At _sec 0.5 the particle is halfway. Past LOOP_SEC the timer resets and the particle
			// pauses at the enemy until 0.01 s have elapsed.
			_particle.transform.position = enemyPos + (targetPos - enemyPos) * _sec / LOOP_SEC;
			if (_sec >= 0.01f && _particle.isPaused) _particle.Play(); // パーティクルを次の時間から再生する
			if (_sec > LOOP_SEC) {
				_sec = 0;
				_particle.Pause();
			}
			_sec += Time.deltaTime;
		}
	}
}
