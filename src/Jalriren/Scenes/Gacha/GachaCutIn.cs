/*
 * Plays the cut-in animation that introduces one drawn unit. Initialize stores the unit, loads its
 * face image from an asset bundle into FaceScene, and adds a darkened copy under FaceSceneShadow
 * for stopper cut-ins. It fills the name and description, then builds and starts a tween chain.
 * The chain slides the label in and runs a timeline of description, name, face and rarity stars,
 * whose direction and timing depend on the rare and stopper flags. It then holds for a second and
 * fades the whole object out. Move is a coroutine that waits until the chain completes and then
 * destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;
using Jalriren.VO;
using Jalriren.Core;

namespace Scenes.Gacha
{
	public class GachaCutIn : MonoBehaviour
	{
		/// <summary>
		/// A unit counts as rare only when its rarity is strictly greater than this value, so
		/// rarity 3 is rare and rarity 2 is not.
		/// </summary>
		public const int RARITY_BORDER = 2;

		[SerializeField]
		private GameObject _starPrefab;

		/// <summary>
		/// Played as each rarity star appears.
		/// </summary>
		[SerializeField]
		private SEContainer _gacha_star1;

		private GameObject _labelGO;
		/// <summary>
		/// Child lookups are cached on first use; if the child is not found the field stays null
		/// and the search repeats on each access.
		/// </summary>
		private GameObject __labelGO
		{
			get
			{
				if (_labelGO == null)
				{
					_labelGO = this.FindDeep("Label");
				}
				return _labelGO;
			}
		}

		private GoTweenFlow _labelTween;
		private GoTweenFlow _nameTween;
		private GoTweenFlow _serifTween;
		private GoTweenFlow _faceTween;
		private GoTweenChain _bgLightTween;
		private GoTween _fadeOutTween;

		private GoTweenConfig _fadeInTweenConfig;
		private GoTweenConfig _fadeOutTweenConfig;
		private GoTweenConfig _labelTweenConfig;
		private GoTweenConfig _nameTweenConfig;
		private GoTweenConfig _serifTweenConfig;
		private GoTweenConfig _faceSceneTweenConfig;

		private GoTweenChain _currentTweenChain;

		private GameObject _faceSceneGO;
		private GameObject __faceSceneGO
		{
			get
			{
				if (_faceSceneGO == null)
				{
					_faceSceneGO = this.FindDeep("FaceScene", false);
				}
				return _faceSceneGO;
			}
		}

		/// <summary>
		/// The shadow child may be absent, so every use of it checks for null first.
		/// </summary>
		private GameObject _faceSceneShadowGO;
		private GameObject __faceSceneShadowGO
		{
			get
			{
				if (_faceSceneShadowGO == null)
				{
					_faceSceneShadowGO = this.FindDeep("FaceSceneShadow");
				}
				return _faceSceneShadowGO;
			}
		}

		private GameObject _serifGO;
		private GameObject __serifGO
		{
			get
			{
				if (_serifGO == null)
				{
					_serifGO = __labelGO.FindDeep("Serif");
				}
				return _serifGO;
			}
		}

		private GameObject _nameGO;
		private GameObject __nameGO
		{
			get
			{
				if (_nameGO == null)
				{
					_nameGO = __labelGO.FindDeep("Name");
				}
				return _nameGO;
			}
		}

		private GameObject _rarityStarsGO;
		private GameObject __rarityStarsGO
		{
			get
			{
				if (_rarityStarsGO == null)
				{
					_rarityStarsGO = __labelGO.FindDeep("RarityStars");
				}
				return _rarityStarsGO;
			}
		}

		private UnitVO _unitVO;
		/// <summary>
		/// Selects the darkened shadow copy, left-to-right motion and the stopper timeline.
		/// </summary>
		private bool _isStopper;

		private bool isRare
		{
			get
			{
				// A cut-in with no unit is never rare.
				return _unitVO != null && _unitVO.rarity > RARITY_BORDER;
			}
		}

		/// <summary>
		/// Set true when the chain starts playing and cleared by its completion handler; Move polls
		/// it.
		/// </summary>
		private bool _isTweening = false;

		public void Initialize(UnitVO vo, bool isStopper = false)
		{
			_unitVO = vo;
			_isStopper = isStopper;

			// The callback runs once the asset has loaded, possibly after the tweens start; the
			// image is added under FaceScene, whose CanvasGroup SetTweens has already set to alpha
			// 0, so it still fades in.
			SceneLoader.Instance.LoadAssetBundleAsync(vo.face_scene_image_path, (Object asset) =>
			{
				GameObject.Instantiate(asset, __faceSceneGO.transform, false);
				if (_isStopper && __faceSceneShadowGO != null)
				{
					GameObject shadow = (GameObject)GameObject.Instantiate(asset, __faceSceneShadowGO.transform, false);
					// Only the direct children of the copy are tinted, to half-transparent black.
					foreach (Transform f in shadow.transform)
					{
						var image = f.GetComponent<Image>();
						if (image != null)
						{
							image.color = new Color(0f, 0f, 0f, 0.5f);
						}
					}
				}
			});

			__labelGO.SetActive(true);
			__nameGO.GetComponent<Text>().text = vo.name;
			__serifGO.GetComponent<Text>().text = vo.shikihime_master.description;

			// Building the tweens also starts playback, so the cut-in begins as soon as Initialize
			// returns.
			SetTweens();

		}

		private void SetTweens()
		{
			//GoTweenConfigの作成
			_fadeInTweenConfig = new GoTweenConfig();
			_fadeInTweenConfig.addTweenProperty(new FloatTweenProperty("alpha", 1f));

			_fadeOutTweenConfig = new GoTweenConfig();
			_fadeOutTweenConfig.addTweenProperty(new FloatTweenProperty("alpha", 0f));

			var nameCanvasGroup = __nameGO.GetComponent<CanvasGroup>();
			var serifCanvasGroup = __serifGO.GetComponent<CanvasGroup>();
			var faceSceneRectTransform = __faceSceneGO.GetComponent<CanvasGroup>();
			var faceSceneShadowRectTransform = __faceSceneShadowGO != null ? __faceSceneShadowGO.GetComponent<CanvasGroup>() : null;

			// Name, description and face start hidden so their fade-in tweens reveal them.
			nameCanvasGroup.alpha = 0;
			serifCanvasGroup.alpha = 0;
			faceSceneRectTransform.alpha = 0;
			if (faceSceneShadowRectTransform != null)
			{
				faceSceneShadowRectTransform.alpha = 0;
			}
			// Rare and stopper labels start 1300 to the left and slide right by 1300, back to x =
			// 0; normal ones mirror this from the right.
			if (isRare || _isStopper)
				__labelGO.GetRectTransform().anchoredPosition = new Vector2(-1300, 0);
			else
				__labelGO.GetRectTransform().anchoredPosition = new Vector2(1300, 0);

			if (isRare || _isStopper)
			{
				_labelTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(1300, 0), true));
				_nameTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(200, 0), true));
				_serifTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(200, 0), true));
			}
			else
			{
				_labelTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-1300, 0), true));
				_nameTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-200, 0), true));
				_serifTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-200, 0), true));
			}

			if (_isStopper)
			{
				_faceSceneTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-50, 0), true));
			}
			else
			{
				_faceSceneTweenConfig = new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(-200, 0), true));
			}

			// そして、GoTweenFlowを使って、Tweenシーケンスを作っていきます。
			_labelTween = new GoTweenFlow().insert(0f, new GoTween(__labelGO.transform, 0.4f, _labelTweenConfig));

			// With setIsFrom the name moves from the 200 offset back to its current place while
			// fading in over 0.3 seconds.
			_nameTween = new GoTweenFlow().
				insert(0f, new GoTween(__nameGO.transform, 0.3f, _nameTweenConfig.setIsFrom())).
				insert(0f, new GoTween(nameCanvasGroup, 0.3f, _fadeInTweenConfig));

			_serifTween = new GoTweenFlow().
				insert(0f, new GoTween(__serifGO.transform, 0.4f, _serifTweenConfig.setIsFrom())).
				insert(0f, new GoTween(serifCanvasGroup, 0.4f, _fadeInTweenConfig));

			_faceTween = new GoTweenFlow();

			// For a stopper the shadow slides in from a 50 offset first, and the real face follows
			// 0.2 seconds later with the same motion.
			if (_isStopper)
			{
				_faceTween.
					insert(0f, new GoTween(__faceSceneShadowGO.transform, 0.4f, _faceSceneTweenConfig.setIsFrom())).
					insert(0f, new GoTween(faceSceneShadowRectTransform, 0.4f, _fadeInTweenConfig)).
					insert(0.2f, new GoTween(__faceSceneGO.transform, 0.4f, _faceSceneTweenConfig.setIsFrom())).
					insert(0.2f, new GoTween(faceSceneRectTransform, 0.4f, _fadeInTweenConfig));
			}
			else
			{
				_faceTween.
					insert(0f, new GoTween(__faceSceneGO.transform, 0.4f, _faceSceneTweenConfig.setIsFrom())).
					insert(0f, new GoTween(faceSceneRectTransform, 0.4f, _fadeInTweenConfig));
			}

			// Fades the CanvasGroup of the whole cut-in, which hides every child at once.
			_fadeOutTween = new GoTween(GetComponent<CanvasGroup>(), 0.4f, _fadeOutTweenConfig);

			CanvasGroup bgLightCanvasGroup = null;
			// Only normal cut-ins get the background light, which fades in over 0.4 seconds, holds
			// 0.6 and fades out over 0.4.
			if (!isRare && !_isStopper)
			{
				bgLightCanvasGroup = __labelGO.FindDeep("Light").GetComponent<CanvasGroup>();
				bgLightCanvasGroup.alpha = 0;
				if (bgLightCanvasGroup != null)
				{
					_bgLightTween = new GoTweenChain().
						append(new GoTween(bgLightCanvasGroup, 0.4f, _fadeInTweenConfig)).
						appendDelay(0.6f).
						append(new GoTween(bgLightCanvasGroup, 0.4f, _fadeOutTweenConfig));
				}
			}

			GoTweenFlow tf = new GoTweenFlow();
			// Stopper and rare cut-ins show the name before the face and the stars at 1.8 or 1.4
			// seconds, spreading right; normal ones show the face first and spread the stars left,
			// with the light at 1.8 seconds.
			if (_isStopper)
			{
				tf.insert(0f, _serifTween).insert(0.3f, _nameTween).insert(0.8f, _faceTween).insert(1.8f, RarityStarTween(_unitVO.rarity, false));
			}
			else if (isRare)
			{
				tf.insert(0f, _serifTween).insert(0.3f, _nameTween).insert(0.8f, _faceTween).insert(1.4f, RarityStarTween(_unitVO.rarity, false));
			}
			else
			{
				tf.insert(0f, _serifTween).insert(0.3f, _faceTween).insert(0.8f, _nameTween).insert(1.4f, RarityStarTween(_unitVO.rarity)).insert(1.8f, _bgLightTween);
			}

			// 一連のTweenシーケンスは、他のTweenチェインと同じように、配置して再生することができます。
			_currentTweenChain = new GoTweenChain().
			append(_labelTween).
			append(tf).
			appendDelay(1f).
			append(_fadeOutTween);

			// 再び、コンプリート時にコールバックをつけて、
			// 再生が終わったときに、Destroyが確実に呼ばれるようにします
			_currentTweenChain.setOnCompleteHandler((tween) =>
			{
				// Completion frees the chain and clears _isTweening, which releases Move.
				_currentTweenChain.destroy();
				_isTweening = false;
			});

			// 再生スタート！
			_currentTweenChain.play();
			_isTweening = true;
		}

		/// <summary>
		/// Builds one sub-flow per rarity point, all starting at time 0. The first star grows from
		/// scale 0 in the centre, and each later star i moves 64 × i sideways over 0.2 × i seconds.
		/// For rarity 3 with isLeft, stars land at 0, -64 and -128, and the last two appear at 0.2
		/// and 0.4 seconds.
		/// </summary>
		public GoTweenFlow RarityStarTween(int rarity, bool isLeft = true)
		{
			var starTween = new GoTweenFlow();
			for (int i = 0; i < rarity; i++)
			{
				var tween = new GoTweenFlow();
				var star = GameObject.Instantiate(_starPrefab, __rarityStarsGO.transform, false);
				var starCanvasGroup = star.GetComponent<CanvasGroup>();
				starCanvasGroup.alpha = 0;
				// Each new star becomes the first sibling, so it renders behind the stars created
				// before it.
				star.transform.SetAsFirstSibling();

				if (i == 0)
				{
					star.transform.localScale = new Vector3(0, 0, 1);
					// 拡大されて諸に表示する時に入れるとSE多すぎ問題。初回だけ実行。
					var sacletw = new GoTween(star.transform, 0.2f, new GoTweenConfig().addTweenProperty(new ScaleTweenProperty(new Vector3(1f, 1f, 1f))));
					sacletw.setOnCompleteHandler((t) =>
					{
						// The sound fires when the centre star finishes growing, not on every
						// frame of its scaling.
						_gacha_star1.PlaySE();
					});
					tween.insert(0f, new GoTween(starCanvasGroup, 0.2f, new GoTweenConfig().addTweenProperty(new FloatTweenProperty("alpha", 1f)))).
						  insert(0f, sacletw);
				}
				else
				{
					float deg = (64f) * i;
					if (isLeft)
					{
						deg *= -1;
					}
					var alpha = new GoTween(starCanvasGroup, 0.2f, new GoTweenConfig().addTweenProperty(new FloatTweenProperty("alpha", 1f)));
					alpha.setOnCompleteHandler((t) =>
					{
						_gacha_star1.PlaySE();
					});
					tween.insert(0.2f, new GoTween(star.transform, 0.2f * i, new GoTweenConfig().addTweenProperty(new AnchoredPositionTweenProperty(new Vector2(deg, 0), true)))).
								  insert(0.2f * i, alpha);
				}
				starTween.insert(0f, tween);

			}
			return starTween;
		}

		/// <summary>
		/// Callers yield on this coroutine to block the gacha flow until the animation has
		/// finished.
		/// </summary>
		public IEnumerator Move()
		{
			// Gachaシーンのメインスレッドの処理はここで止めておく
			// Tweenの再生が終わって、DestroyこのゲームObjectさえ破壊されればそれに従ってアニメーションも終了
			yield return new WaitWhile(() => _isTweening);
			Dispose();
		}

		public void Dispose()
		{
			// The chain is destroyed again here even though the completion handler has already
			// destroyed it.
			_currentTweenChain.destroy();

			Destroy(gameObject);
		}

	}
}
