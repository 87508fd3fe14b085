/*
 * Draws a straight line between two local points by stretching and rotating the Image's
 * RectTransform. Draw places the rect at the midpoint and sets its width to the thickness and its
 * height to the distance between the points. It then turns the rect so its height runs along the
 * segment. Setting either endpoint, or points, redraws at once, and Draw also runs in Awake and on
 * every OnGUI, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI
{
	[RequireComponent(typeof(Image))]
	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class Line : MonoBehaviour {
		//-----Variables-----
		Image _image;
		RectTransform _rectTransform;

		//--Inspector Items
		[SerializeField]
		float _thickness = 10f;
		[SerializeField]
		Vector2 _startingPoint = new Vector2(-50, 0);
		[SerializeField]
		Vector2 _endPoint = new Vector2(50, 0);
		[SerializeField]
		Color _color = Color.black;

		//-----Properties-----
		public float thickness
		{
			get
			{
				return this._thickness;
			}

			set
			{
				// Zero or negative thickness falls back to 10; this setter does not redraw, so the
				// change shows on the next Draw.
				if (value <= 0)
				{
					this._thickness = 10f;
				}
				else
				{
					this._thickness = value;
				}
			}
		}

		public Vector2 startingPoint
		{
			get
			{
				return this._startingPoint;
			}

			set
			{
				this._startingPoint = value;
				Draw();
			}
		}

		public Vector2 endPoint
		{
			get
			{
				return this._endPoint;
			}

			set
			{
				this._endPoint = value;
				Draw();
			}
		}

		public float length
		{
			get
			{
				return Vector2.Distance(this.startingPoint, this.endPoint);
			}
		}

		public Vector2[] points
		{
			get
			{
				Vector2[] list = { startingPoint, endPoint };
				return list;
			}
			set
			{
				// value needs at least two elements; each assignment calls Draw, so the line is
				// drawn twice.
				this.startingPoint = value[0];
				this.endPoint = value[1];
			}
		}

		public Color color
		{
			get
			{
				return this._color;
			}

			set
			{
				this._color = value;
				this.image.color = this._color;
			}
		}

		Image image
		{
			get
			{
				if (_image == null)
					_image = GetComponent<Image>();
				return _image;
			}
		}

		public RectTransform rectTransform
		{
			get
			{
				if (_rectTransform == null)
					_rectTransform = this.transform as RectTransform;
				return _rectTransform;
			}
		}

		void Awake()
		{
			Draw();
		}

		void OnGUI()
		{
			Draw();
		}

		void Draw()
		{
			//middle
			var middle = (this.startingPoint + this.endPoint) / 2f;
			// Example: from (-50, 0) to (50, 0), the midpoint is (0, 0) and the size becomes (10,
			// 100).
			this.rectTransform.localPosition = middle;

			//size
			this.rectTransform.sizeDelta = new Vector2(this.thickness, this.length);

			//angle
			float xDistance = this.startingPoint.x - this.endPoint.x;
			float yDistance = this.startingPoint.y - this.endPoint.y;
			// This is the angle of the vector from end to start; subtracting 90 lays the rect's
			// vertical side on it. For (-50, 0) to (50, 0), atan2(0, -100) is 180, so the z
			// rotation is 90.
			float angle = Mathf.Atan2(yDistance, xDistance) * Mathf.Rad2Deg;
			var eularAngle = new Vector3(0, 0, angle - (+ 90.0f));
			this.rectTransform.eulerAngles = eularAngle;

			//color
			this.image.color = this._color;
		}
	}
}//Jalriren.UI
