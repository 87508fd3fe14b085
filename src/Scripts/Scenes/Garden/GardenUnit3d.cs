/*
 * Runs one garden character's wandering behaviour as a per-frame state machine. The manager calls
 * Execute once per frame. Each state either sets up an action (animation, countdown, navigation
 * target) and moves to its ongoing "-ing" state, or counts down or waits for arrival and then
 * hands off. Navigation uses a NavMeshAgent. Place spots are reserved and released through
 * GardenManager, and other units are found through it as look targets. After every step the
 * transform and facing direction are pushed to the paired 2D GardenUnit, which plays the animation
 * commands.
 */
using UnityEngine;
using Jalriren.VO;
using UnityEngine.AI;
using System.Collections.Generic;

namespace Scenes.Garden {
	public class GardenUnit3d : GardenObject3d {
		public enum AIState {
			Stay,
			Staying,
			StayEvade,
			StayEvading,
			Walk,
			Walking,
			Walkend,
			Attack,
			Attacking,
			Sit,
			Sitting,
			SitOpposite,
			SittingOpposite,
			Banzai,
			Banzaing,
			Surprise,
			Surprising,
			SurpriseDone,
			Transport,
			Transported,
			ApDance,
			ApDancing,
			ApDanced,
		}
		public enum Direction {
			NONE,
			RIGHT_DOWN,
			RIGHT_UP,
			LEFT_DOWN,
			LEFT_UP
		}

		GardenManager _manager;
		NavMeshAgent _agent;
		GardenUnit _gu2d;
		/// <summary>
		/// Changed from outside only through SetAIState or OnChangeGardenBuilding. Execute drives
		/// every other transition.
		/// </summary>
		AIState _aiState;
		/// <summary>
		/// Passed to the 2D unit each frame. It is NONE except while attacking or sitting at a
		/// reserved spot, which copy the spot's direction.
		/// </summary>
		Direction _direction;
		/// <summary>
		/// A countdown in seconds shared by whichever timed state is active. StayEvading keeps
		/// counting down the value that Stay set.
		/// </summary>
		float _delay;
		Vector3 _walkingVelocity;
		Vector3 _jumpingVelocity;
		/// <summary>
		/// Holds -1 when no place spot is held.
		/// </summary>
		int _spotId;
		Vector3 _spotPosition;
		Quaternion _spotRotation;
		Direction _reservedSpotDerection;
		GardenBuilding3d _spotBuilding3d;
		GardenUnit3d _lookGU3d;

		/// <summary>
		/// Drains only while the look target is more than 3 units away. Once it falls below zero, a
		/// new target is searched for.
		/// </summary>
		float _interestTime;
		float _stayLookTime;

		int _haveAp;

		void Start() {
			_agent = GetComponent<NavMeshAgent>();
			// Rotation is set by hand in updateRotation, LookAtCC3d and the spot snap, so the
			// agent must not turn the unit.
			_agent.updateRotation = false;
		}

		public int haveAp {
	        get {
				return _haveAp;
			}
	    }

		public void Initialize(GardenManager manager, GardenUnit gu2d, UnitVO unitVO, Vector3 position, Quaternion rotation, int haveAp) {
			Initialize(unitVO.name, position, rotation);
			_manager = manager;
			_gu2d = gu2d;
            _spotId = -1;
			_haveAp = haveAp;

			// The int overload of Random.Range excludes its maximum, so Range(0, 2) gives 0 or 1:
			// an even chance of walking or staying.
			if (_haveAp == 0) {
				if (Random.Range (0, 2) != 0) {
					_aiState = AIState.Walk;	// 通常動作
				} else {
					_aiState = AIState.Stay;
				}
			} else {
				_aiState = AIState.ApDance;	// あぴダンス
			}
		}

		public override void Execute() {
            switch (_aiState) {
                case AIState.Stay:
                    _gu2d.SetAnimCommand("stay", null);
                    _delay = Random.Range(5f, 10f);
                    _lookGU3d = null;
                    _stayLookTime = 0f;
					EnableUpdatePosition(false);
					_aiState = AIState.Staying;
                    break;
                case AIState.Staying:
					// A change of target restarts the two-second stare timer, so staring must be
					// at one unit without a break.
					if (SearchLookAtTarget()) {
						_stayLookTime = 0f;
					}
					if (_lookGU3d) {
						LookAtCC3d();
						var lookDistanceSqr = DistanceSqr();
						// The limits are squared horizontal distances. Nearer than 0.5 makes the
						// unit step away. Between 0.5 and 2 for more than 2 seconds starts Banzai.
						if (lookDistanceSqr < 0.5f * 0.5f) {
							_aiState = AIState.StayEvade;
							break;
						} else if (lookDistanceSqr < 2f * 2f) {
							_stayLookTime += Time.deltaTime;
							if (_stayLookTime > 2f) {
								_aiState = AIState.Banzai;
								break;
							}
						}
					}
                    _delay -= Time.deltaTime;
                    if (_delay <= 0) _aiState = AIState.Walk;
                    break;
                case AIState.Walk:
					_gu2d.SetAnimCommand("walk", null);
                    // Frees the previous spot before reserving another. _spotId may already be -1
                    // here.
                    _manager.ReleasePlaceSpot(_spotId);
					EnableUpdatePosition(true);
                    _direction = Direction.NONE;
					// Targets a place spot about one time in three. The manager may still return
					// -1, which falls back to a random point.
					if (Random.Range(0, 3) == 0) {
						_spotId = _manager.ReservePlaceSpot(_spotId, out _spotPosition, out _spotRotation, out _spotBuilding3d, out _reservedSpotDerection);
					} else {
						_spotId = -1;
					}
					if (_spotId == -1) {
						// Takes a random point within radius 8 in the parent's horizontal plane,
						// then rotates and offsets it by the parent's transform. For example, (3,
						// 4) becomes local (3, 0, 4).
						Vector2 p2 = Random.insideUnitCircle * 8;
						Vector3 p3 = new Vector3(p2.x, 0, p2.y);
						_agent.SetDestination(this.transform.parent.rotation * p3 + this.transform.parent.position);
					} else {
						_agent.SetDestination(_spotPosition);
					}
					_aiState = AIState.Walking;
					break;
                case AIState.Walking:
                    updateRotation();
                    if (checkArrivedPoint(0.5f)) {
                        _aiState = AIState.Walkend;
                    }
                    break;
                case AIState.Walkend:
                    updateRotation();
                    if (_spotId != -1) {
                        transform.rotation = _spotRotation;
                    }
					// Waits until speed is below 0.01 (squared below 0.0001) before choosing the
					// next state, so the unit fully stops first.
					if (Vector3.SqrMagnitude(_agent.velocity) < 0.0001f) {
						if (_spotBuilding3d == null || _spotBuilding3d.gardenObjectVO.action == GardenObjectVO.ACTION.NONE) {
							_aiState = AIState.Stay;
						} else if (_spotBuilding3d.gardenObjectVO.action == GardenObjectVO.ACTION.SIT) {
							_aiState = AIState.Sit;
						} else if (_spotBuilding3d.gardenObjectVO.action == GardenObjectVO.ACTION.ATTACK) {
							_aiState = AIState.Attack;
						} else if (_spotBuilding3d.gardenObjectVO.action == GardenObjectVO.ACTION.SIT_OPPOSITE) {
							_aiState = AIState.SitOpposite;
						}
					}
                    break;
                case AIState.Attack:
					_gu2d.SetAnimCommand("attack", _spotBuilding3d);
					_direction = _reservedSpotDerection;
					_delay = Random.Range(10f, 20f);
					_aiState = AIState.Attacking;
					break;
                case AIState.Attacking:
					_delay -= Time.deltaTime;
					if (_delay <= 0) {
						_aiState = AIState.Walk;
						_direction = Direction.NONE;
					}
                    _spotBuilding3d = null;
					break;
                case AIState.Sit:
					_gu2d.SetAnimCommand("down", null);
					_direction = _reservedSpotDerection;
					_delay = Random.Range(15f, 30f);
					_aiState = AIState.Sitting;
					break;
                case AIState.Sitting:
					_delay -= Time.deltaTime;
					if (_delay <= 0) {
						_aiState = AIState.Walk;
						_direction = Direction.NONE;
					}
                    _spotBuilding3d = null;
					break;
				case AIState.SitOpposite:
					_gu2d.SetAnimCommand("down", null);
					_direction = _reservedSpotDerection;
					_delay = Random.Range(15f, 30f);
					_aiState = AIState.SittingOpposite;
					break;
				case AIState.SittingOpposite:
					_delay -= Time.deltaTime;
					if (_delay <= 0) {
						_aiState = AIState.Walk;
						_direction = Direction.NONE;
					}
					_spotBuilding3d = null;
					break;
				// Precondition: _lookGU3d is set. Staying and StayEvading only come here when the
				// distance is below 0.5, and that distance requires a target.
				case AIState.StayEvade:
					_gu2d.SetAnimCommand("walk", null);
					EnableUpdatePosition(true);
					// Mirrors the other unit's position through this one, so the unit moves the
					// same distance away. Me at (0,0,0) and target at (0.3,0,0) gives (-0.3,0,0).
					Vector3 pevTarget = transform.position - _lookGU3d.transform.position + transform.position;
					_agent.SetDestination(pevTarget);
					_aiState = AIState.StayEvading;
					break;
				case AIState.StayEvading:
					SearchLookAtTarget();
					LookAtCC3d();
                    if (checkArrivedPoint(0.01f)) {
						_gu2d.SetAnimCommand("stay", null);
					}
					_delay -= Time.deltaTime;
					if (_delay <= 0) {
						_aiState = AIState.Walk;
					} else {
						var lookDistanceSqr = DistanceSqr();
						if (lookDistanceSqr < 0.5f * 0.5f) {
							_aiState = AIState.StayEvade;
						}
						if (lookDistanceSqr < 2f * 2f) {
							_stayLookTime += Time.deltaTime;
							if (_stayLookTime > 2f) {
								_aiState = AIState.Banzai;
							}
						}
					}
					break;
				case AIState.Banzai:
					// A dot product below 0.5 means the facings differ by more than 60 degrees.
					// Two units facing each other (dot -1) play "item". Otherwise the current
					// animation keeps running.
					if (Vector3.Dot(transform.forward, _lookGU3d.transform.forward) < 0.5f) {
						_gu2d.SetAnimCommand("item", null);
					}
					_delay = Random.Range(5f, 10f);
					EnableUpdatePosition(false);
					_aiState = AIState.Banzaing;
					break;
				case AIState.Banzaing:
					LookAtCC3d();
					// The unit gives up early and walks off if the target moves more than 3 units
					// away.
					if (DistanceSqr() > 3f*3f) {
						EnableUpdatePosition(true);
						_aiState = AIState.Walk;
					} else {
						_delay -= Time.deltaTime;
						if (_delay <= 0) {
							_aiState = AIState.Walk;
						}
					}
					break;
				case AIState.Surprise:
					Vector3 euler = transform.localRotation.eulerAngles;
					euler.y += 90;
					transform.localRotation = Quaternion.Euler(euler);
					_gu2d.SetAnimCommand("stay", null);
					// The jump speed is added per frame, not scaled by time. Each frame subtracts
					// deltaTime*5, which is about 0.083 at 60 fps, so the rise lasts roughly six
					// frames before the fall.
					_jumpingVelocity = new Vector3(0, 0.5f, 0);
					EnableUpdatePosition(false);
					_aiState = AIState.Surprising;
					break;
				case AIState.Surprising: {
						Vector3 p = transform.localPosition + _jumpingVelocity;
						// Landing clamps the height to 0 and switches to the 2.75-second "item"
						// pose.
						if (p.y <= 0) {
							p.y = 0;
							_delay = 2.75f;
							_gu2d.SetAnimCommand("item", null);
							_aiState = AIState.SurpriseDone;
						}
						transform.localPosition = p;
						_jumpingVelocity.y -= Time.deltaTime*5f;
					}
					break;
				case AIState.SurpriseDone:
					_delay -= Time.deltaTime;
					if (_delay <= 0) {
						_aiState = AIState.Walk;
					}
					break;
				case AIState.Transport:
					_gu2d.SetAnimCommand("stay", null);
					// Execute itself never leaves Transport, and re-applies this every frame.
					// Moving on needs SetAIState.
					_agent.Stop();
					_agent.updatePosition = true;
					break;
				case AIState.Transported:
					_aiState = AIState.Stay;
					break;
				case AIState.ApDance:
					{
						Vector3 euler2 = transform.localRotation.eulerAngles;
						euler2.y += 90;
						transform.localRotation = Quaternion.Euler(euler2);
						_gu2d.SetAnimCommand("item", null);
						_delay = 2f;
						EnableUpdatePosition(false);
						_aiState = AIState.ApDancing;
					}
					break;
				case AIState.ApDancing:
					_delay -= Time.deltaTime;
					// After each 2 seconds the unit re-enters ApDance and turns another 90
					// degrees, so it makes a full turn every 8 seconds.
					if (_delay < 0) {
						_delay = 0;
						_aiState = AIState.ApDance;
					}
					break;
				case AIState.ApDanced:
					_aiState = AIState.Stay;
					break;
			}
			_gu2d.UpdatePosture(this.gameObject.transform, _direction);
		}

		void updateRotation() {
			// Keeps the current facing while nearly stopped, because LookRotation of a near-zero
			// vector is not meaningful.
			if (Vector3.SqrMagnitude(_agent.velocity) < 0.0001f) {
				return;
			}
			if (_walkingVelocity != _agent.velocity) {
				_walkingVelocity = _agent.velocity;
				transform.rotation = Quaternion.LookRotation(_agent.velocity);
			}
		}

		/// <summary>
		/// Returns true once the agent is within the given horizontal distance of the last path
		/// corner. A partial or invalid path also counts as arrived, so Walking and StayEvading do
		/// not wait on an unreachable target.
		/// </summary>
		bool checkArrivedPoint(float distance) {
            if (_agent.pathPending) {
                return false;
            }
            if (_agent.pathStatus != NavMeshPathStatus.PathComplete) {
                return true;
            }
			var pos = transform.position;
			var endPoint = _agent.path.corners[_agent.path.corners.Length - 1];
			// Height is ignored by flattening the unit's position onto the endpoint's y.
			pos.y = endPoint.y;
			if (Vector3.SqrMagnitude(pos - endPoint) < distance*distance) {
				return true;
			}
			return false;
		}

		void LookAtCC3d() {
			if (_lookGU3d) {
				Quaternion rot = Quaternion.LookRotation(_lookGU3d.transform.position - transform.position);
				// Turns a fraction deltaTime*7.5 of the way toward the target each frame, so the
				// turn eases in rather than snapping.
				transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime*7.5f);
			}
		}

		float DistanceSqr() {
			if (_lookGU3d) {
				var destPos = _lookGU3d.transform.position;
				var myPos = transform.position;
				destPos.y = myPos.y;
				return Vector3.SqrMagnitude(destPos - myPos);
			} else {
				// With no target this returns 10000 (100 units squared), which exceeds the 0.25, 4
				// and 9 limits it is compared against.
				return 10000;
			}
		}

		void EnableUpdatePosition(bool flag) {
			// Acts only when the flag changes. Turning it off also clears the path, so a later
			// Walk starts from a fresh destination.
			if (_agent.updatePosition != flag) {
				_agent.updatePosition = flag;
				if (flag) {
					_agent.Resume();
				} else {
					_agent.Stop();
					_agent.ResetPath();
				}
			}
		}

		/// <summary>
		/// Returns true whenever the target object changed, including a change to or from none.
		/// </summary>
		bool SearchLookAtTarget() {
			GardenUnit3d prevLookGU3d = _lookGU3d;
			if (_lookGU3d && Vector3.SqrMagnitude(_lookGU3d.transform.position - transform.position) > 3f*3f) {
				_interestTime -= Time.deltaTime;
			}
			if (_lookGU3d == null || _interestTime < 0f) {
				_lookGU3d = _manager.GetNearCharChip3d(this, 2f);
				if (_lookGU3d) {
					_interestTime = 1f;
				}
			}
			return prevLookGU3d != _lookGU3d;
		}

		public void SetAIState(AIState state) {
			_aiState = state;
		}

		/// <summary>
		/// If this unit's reserved spot is among the changed spot ids, it drops the spot and
		/// returns to Stay.
		/// </summary>
		public void OnChangeGardenBuilding(List<int> spotIds){
			if (spotIds.Contains(_spotId)) {
				SetAIState(AIState.Stay);
				_spotId = -1;
				Debug.Log("motionCanceled");
			}
		}
	}
}
