/*
 * Draws a line between two endpoint images through a Line child, in edit mode as well as play
 * mode. Reset finds children named "Line", "StartingPointImage" and "EndPointImage", or creates
 * them when missing. On each Update, endpoints bound to targets follow them, with world positions
 * converted to this transform's local space. Refresh then copies both endpoint positions and the
 * colour into the Line and the images; Awake, OnGUI, Update and both setters call it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	/// <summary>
	/// 2D point A to point B, draw a line.
	/// Add to the two targets if you want to dynamically change the line position.
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public class ConnectLine : MonoBehaviour
	{
		RectTransform _rectTransform = null;

		[SerializeField]
		Line _line = null;
		[SerializeField]
		Image _startingPointImage = null;
		[SerializeField]
		Image _endPointImage = null;

		[SerializeField]
		RectTransform[] _targets = new RectTransform[2]{null, null};
		[SerializeField]
		Color _color = Color.black;

		RectTransform rectTransform
		{
			get { return _rectTransform ?? (_rectTransform = transform as RectTransform); }
		}

		Line line
		{
			get { return _line; }
			set { _line = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		Image startingPointImage
		{
			get { return _startingPointImage; }
			set { _startingPointImage = value; }
		}

		Image endPointImage
		{
			get { return _endPointImage; }
			set { _endPointImage = value; }
		}

		void Awake()
		{
			Refresh();
		}

		void Reset()
		{
			// Zero size and anchored position put this rect's origin at its anchor, the local
			// space the endpoints use.
			rectTransform.anchoredPosition = new Vector2(1, 1);
			rectTransform.anchoredPosition = Vector2.zero;
			rectTransform.sizeDelta = Vector2.zero;

			// Line 追加
			var lineGO = this.FindDeep("Line");
			if (lineGO == null) {
				line = new GameObject ("Line").AddComponent<Line>();
				line.transform.SetParent (transform, false);
			} else {
				line = lineGO.GetComponent<Line>();
			}

			// StartingPointImage 追加
			var startingPointImageGO = this.FindDeep("StartingPointImage");
			GameObject StartingPointImageGameObject;
			if (startingPointImageGO == null) {
				StartingPointImageGameObject = new GameObject ("StartingPointImage");
				StartingPointImageGameObject.transform.SetParent (transform, false);
				startingPointImage = StartingPointImageGameObject.AddComponent<Image>();
				startingPointImage.rectTransform.sizeDelta = new Vector2(20, 20);
			} else {
				startingPointImage = startingPointImageGO.GetComponent<Image>();
			}

			// EndPointImageGameObject 追加
			var endPointImageGO = this.FindDeep("EndPointImage");
			if (endPointImageGO == null) {
				var endPointImageGameObject = new GameObject ("EndPointImage");
				endPointImageGameObject.transform.SetParent (transform, false);
				endPointImage = endPointImageGameObject.AddComponent<Image> ();
				endPointImage.rectTransform.sizeDelta = new Vector2(20, 20);
			} else {
				endPointImage = endPointImageGO.GetComponent<Image>();
			}
		}

		void OnGUI()
		{
			// With ExecuteInEditMode, Update runs only when the scene changes, so refreshing from
			// OnGUI as well keeps the line in step while editing.
			Refresh();
		}

		void Update()
		{
			// Unity's bool check skips targets that are unassigned or destroyed.
			if (_targets [0])
				startingPointImage.rectTransform.localPosition = WorldToLocalPosition (_targets [0].transform);
			if (_targets [1])
				endPointImage.rectTransform.localPosition = WorldToLocalPosition (_targets [1].transform);
			Refresh();
		}

		/// <summary>
		/// Set the image position of the starting point by designated world position.
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		public void SetStartingPointWorldPosition(Vector2 worldPosition)
		{
			// A bound target takes precedence, since Update would overwrite a manual position on
			// the next frame anyway.
			if (_targets [0])
				return;

			startingPointImage.rectTransform.localPosition = WorldToLocalPosition (worldPosition);

			Refresh();
		}

		/// <summary>
		/// Set the image position of the end point by designated world position.
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		public void SetEndPointWorldPosition(Vector2 worldPosition)
		{
			if (_targets [1])
				return;

			endPointImage.rectTransform.localPosition = WorldToLocalPosition (worldPosition);

			Refresh();
		}

		void Refresh()
		{
			// Rebuilds the children if any reference was lost before it is used below.
			if (line == null || startingPointImage == null || endPointImage == null)
				Reset ();
			
			startingPointImage.color = color;
			endPointImage.color = color;

			line.startingPoint = startingPointImage.rectTransform.localPosition;
			line.endPoint = endPointImage.rectTransform.localPosition;
			line.color = color;
		}

		Vector2 WorldToLocalPosition(Transform targetTransform)
		{
			// The cast to Vector2 drops z, so the point is taken at z = 0; the result matches an
			// endpoint image's localPosition when that image is a direct child.
			return WorldToLocalPosition ((Vector2)targetTransform.position);
		}

		Vector2 WorldToLocalPosition(Vector2 worldPosition)
		{
			return transform.InverseTransformPoint (worldPosition);
		}
	}
}
