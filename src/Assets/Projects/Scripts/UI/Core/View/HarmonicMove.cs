/*
 * Moves a RectTransform back and forth along one axis as a sine wave around the anchored position
 * it had in Awake. Update writes each new position into a reactive property, and the subscription
 * made in Awake copies it to anchoredPosition.
 */
using Scenes.Shared;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI
{
	public class HarmonicMove : MonoBehaviour
	{
		[SerializeField] bool _isReverse;

		[SerializeField] bool _isSide;

		[SerializeField] float _sec;

		[SerializeField] float _upAndDownRadius = 5.0f;

		[SerializeField] float _frequency = 1.0f;

		private Vector2 _basePos = new Vector2();
		private ReactiveProperty<Vector2> _anchoredPos = new ReactiveProperty<Vector2>(Vector2.zero);

		RectTransform rectTransform { get { return transform as RectTransform; } }

		void Awake()
		{
			// The start position becomes the centre of the wave; _sec keeps its serialized value.
			_anchoredPos.Value = _basePos = rectTransform.anchoredPosition;
			_anchoredPos.Subscribe(a => {
				rectTransform.anchoredPosition = a;
			});
		}

		void Update()
		{
			if (_isSide)
			{
				// Offset = radius * sin(2π * t * frequency), negated when reversed; with radius 5
				// and frequency 1, t = 0.25 gives +5.
				_anchoredPos.Value = new Vector2(_basePos.x + _upAndDownRadius * Mathf.Sin(Mathf.PI * 2 * _sec * _frequency * (_isReverse ? -1 : 1)), _basePos.y);
			} else {
				_anchoredPos.Value = new Vector2(_basePos.x, _basePos.y + _upAndDownRadius * Mathf.Sin(Mathf.PI * 2 * _sec * _frequency * (_isReverse ? -1 : 1)));
			}
			_sec += Time.deltaTime;
		}

		/// <summary>
		/// Takes effect on the next Update, with the elapsed time _sec unchanged.
		/// </summary>
		public void SetFrequency(float frequency)
		{
			_frequency = frequency;
		}
	}
}
