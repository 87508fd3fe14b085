/*
 * Draws a non-negative integer as a row of digit textures under _parent, then can play a
 * squash-and-stretch scale animation on this object. CreateNum clears earlier digits and splits
 * the number starting from the ones place. Each later digit sits one SPACE further left, so the
 * most significant digit ends up leftmost. Textures come from the red or yellow arrays on
 * SceneLoader.Instance.uiAssets, indexed by digit.
 */
using Jalriren.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Scenes.Shared
{
	public class ImageNum : MonoBehaviour
	{
		[SerializeField] private Transform _parent;
		private const float TEXTURE_WIDTH = 64.0f;	// 描画したいTextureの幅
		private const float SPACE = 35.0f;			// 数字と数字の間隔
		private const float TEXTURE_HEIGHT = 64.0f;	// 描画したいTextureの高さ

		/// <summary>
		/// 画像で指定されている数字を描画する
		/// </summary>
		public void CreateNum(int a_num, bool a_isRed = true, bool a_animation = true) {
			Clear();

			int num = a_num;
			var numbers = new List<int>();
			// Digits are collected least significant first: 407 gives [7, 0, 4]. A negative number
			// gives no digits, since the loop never runs and only zero gets the fallback.
			while(num > 0)
			{
				int temp = num % 10;
				numbers.Add(temp);
				num /= 10;
			}
			if(a_num == 0)
			{
				numbers.Add(0);
			}

			// 数字の数
			int number_count = numbers.Count;
			Vector2 defaultPos = Vector2.zero;
			// 数が偶数ならバランスよく真ん中に表示する
			if(number_count % 2 == 0)
			{
				// Two digits: (2 * 0.5 - 0.5) * 35 = 17.5, so the digits sit at 17.5 and -17.5.
				defaultPos = new Vector2(((float)number_count * 0.5f - 0.5f) * SPACE, 0.0f);
			}
			else
			{
				// Three digits: (3 - 0.5) * 0.5 * 35 = 43.75, giving 43.75, 8.75 and -26.25.
				defaultPos = new Vector2(((float)number_count - 0.5f) * 0.5f * SPACE, 0.0f);
			}
			// 一文字ずつ描画
			for(int i = 0; i < numbers.Count; i++)
			{
				InstantiateDigit(numbers[i], a_isRed, defaultPos - ((float)i * new Vector2(SPACE, 0)));
			}

			if (a_animation) {
				CreateAnimation();
			}
		}

		/// <summary>
		/// 生成したオブジェクトを削除する
		/// </summary>
		public void Clear() {
			// Destroy is deferred to the end of the frame, so old digits stay children alongside
			// the new ones for the rest of this frame.
			foreach (Transform child in _parent){	
				Destroy (child.gameObject);
			}
		}

		// 一文字描画する
		private void InstantiateDigit(int num, bool isRed, Vector2 pos) {
			var obj = new GameObject();
			var component = obj.AddComponent<RectTransform> ();
			component.SetParent (_parent, false);
			component.anchoredPosition = pos;

			Texture2D texture = null;
			if (isRed) {
				// num must be 0 to 9, since it indexes the texture array.
				texture = SceneLoader.Instance.uiAssets._redNum[num];
			} else {
				texture = SceneLoader.Instance.uiAssets._yellowNum[num];
			}

			component.sizeDelta = new Vector2 (TEXTURE_WIDTH, TEXTURE_HEIGHT);
			component.pivot = new Vector2 (0.5f, 0.0f);
			// With the pivot at the bottom centre, moving down by half the height centres each
			// 64-unit digit vertically on pos.y.
			component.anchoredPosition = new Vector2 (component.anchoredPosition.x, component.anchoredPosition.y - TEXTURE_HEIGHT/2);
			// ダメージの数字をセッティング
			{
				var uiImage = obj.AddComponent<RawImage> ();
				uiImage.texture = texture;
			}
		}

		private void CreateAnimation() {
			// Scale starts at zero, then goes to (2, 0.5), (0.5, 2) and (1, 1) over 0.1 s each;
			// the chain destroys itself when done.
			transform.localScale = Vector2.zero;
			var tweens = new GoTweenChain ();
			tweens.append (transform.scaleTo (0.1f, new Vector3 (2, 0.5f, 1), GoEaseType.QuintOut));
			tweens.append (transform.scaleTo (0.1f, new Vector3 (0.5f, 2, 1), GoEaseType.Linear));
			tweens.append (transform.scaleTo (0.1f, new Vector3 (1, 1, 1), GoEaseType.Linear));
			tweens.setOnCompleteHandler ((t) => t.destroy());
			tweens.play ();
		}
	}
}
