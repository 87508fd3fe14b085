/*
 * Two abstract MonoBehaviour bases for garden pieces. The first receives drag events and converts
 * between a world position and local coordinates under its parent RectTransform. The second names
 * and places a 3D object. Initialize must run before either conversion is used.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scenes.Garden
{
	public abstract class GardenObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		Camera _uiCamera;
		float _baseHeight;

		public abstract void Execute();

		public void Initialize(Camera uiCamera, float baseHeight)
		{
			this._parentRT = transform.parent.GetComponent<RectTransform>();
			this._uiCamera = uiCamera;
			this._baseHeight = baseHeight;
		}

		protected Vector2 Calculate2D(Vector3 position)
		{
			// The value of x passes straight through, and z plus y minus the base height is
			// halved, then both are scaled by 50.91169. Example: (1, baseHeight, 2) gives
			// (50.91169, 50.91169).
			return new Vector2(position.x, (position.z + position.y - _baseHeight) / 2.0f) * 50.91169f;
		}

		protected Vector3 Calculate3D(Vector2 position)
		{
			Vector2 local = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRT, position, _uiCamera, out local);
			// This undoes Calculate2D for points at base height: the scale is divided out, local y
			// is doubled back into z, and y is pinned to the base height.
			Vector3 ret = new Vector3(local.x, 0.0f, local.y * 2.0f) / 50.91169f;
			ret.y = _baseHeight;
			return ret;
		}

		public abstract void OnBeginDrag(PointerEventData ped);
		public abstract void OnDrag(PointerEventData ped);
		public abstract void OnEndDrag(PointerEventData ped);

		RectTransform _parentRT;
	}

	public abstract class GardenObject3d : MonoBehaviour
	{
		public void Initialize(string name, Vector3 position, Quaternion rotation)
		{
			gameObject.name = name;
			transform.localPosition = position;
			transform.localRotation = rotation;
		}

		public abstract void Execute();
	}
}
