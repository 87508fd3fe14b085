/*
 * Plays gacha story dialogue from a list of stories, each holding a list of scenes, walked with
 * two indices. Initialize puts up one standing character and starts typing the current scene's
 * line. Each click either finishes the line at once or, once it is done, moves to the next scene.
 * After a story's last scene it moves to the first scene of the next story and re-initializes the
 * character with the new face. The speak coroutine handle doubles as the "still typing" flag that
 * OnPointerClick checks, and onComplete runs after the last story.
 */
using Jalriren.Sound;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Scenes.Gacha
{
	public class GachaStoryPlayer : MonoBehaviour
	{
		[SerializeField]
		private GameObject _standingCharacterPrefab;
		[SerializeField]
		private Transform _faceScene;
		[SerializeField]
		private Text _serifText;
		[SerializeField]
		private Text _nameText;
		[SerializeField]
		private GameObject _nextIconGO;
		[SerializeField]
		private SEContainer _pageSE;

		private List<StoryVO> _storyVOs;
		private int _currentStoryIndex;
		private int _currentSceneIndex;
		private StandingCharacter _currentStandingCharacter;
		private Dictionary<string, GameObject> _assetBundleNameToGameObject = new Dictionary<string, GameObject>();
		private Coroutine _currentSpeakCoroutine;
		private Action _onComplete;

		private float INTERVAL_DEFAULT = 0.02f;


		// =========================
		// プロパティ

		private StoryVO currentStoryVO
		{
			get
			{
				// Returns null once the index runs past the end, which is how ProceedStory detects
				// that every story has been played.
				if (_storyVOs != null && _currentStoryIndex < _storyVOs.Count)
				{
					return _storyVOs[_currentStoryIndex];
				}

				return null;
			}
		}

		private SceneVO currentSceneVO
		{
			get
			{
				if (currentStoryVO != null && _currentSceneIndex < currentStoryVO.sceneVOs.Count)
				{
					return currentStoryVO.sceneVOs[_currentSceneIndex];
				}

				return null;
			}
		}

		private GameObject currentFaceSceneGameObject
		{
			get
			{
				GameObject go = null;
				// A path with no entry in the map gives null rather than throwing.
				_assetBundleNameToGameObject.TryGetValue(currentSceneVO.face_scene_asset_bundle_path, out go);

				return go;
			}
		}

		private bool isLastStory
		{
			get
			{
				return _currentStoryIndex == (_storyVOs.Count - 1);
			}
		}

		private bool isLastScene
		{
			get
			{
				return _currentSceneIndex == (currentStoryVO.sceneVOs.Count - 1);
			}
		}


		// =========================
		// メソッド

		public void Initialize(List<StoryVO> storyVOs, Dictionary<string, GameObject> assetBundleNameToGameObject, Action onComplete)
		{
			_storyVOs = storyVOs;
			_assetBundleNameToGameObject = assetBundleNameToGameObject;
			_onComplete = onComplete;
			_currentSpeakCoroutine = null;
			_nextIconGO.SetActive(false);

			_currentStandingCharacter = Instantiate(_standingCharacterPrefab).GetComponent<StandingCharacter>();
			// Initialize does not reset the indices, so it shows whatever scene they point at,
			// which is the first one on a fresh component.
			_currentStandingCharacter.Initialize(currentSceneVO.name, currentFaceSceneGameObject, currentSceneVO.inverse_kind);
			_currentStandingCharacter.transform.SetParent(_faceScene, false);
			_currentStandingCharacter.FadeIn();

			_currentSpeakCoroutine = StartCoroutine(SpeakCoroutine());
		}

		public void OnPointerClick()
		{
			if (_currentSpeakCoroutine != null)
			{
				StopSpeaking();
			}
			else
			{
				ProceedScene();
			}
		}

		private IEnumerator SpeakCoroutine()
		{
			if (currentSceneVO.name != null)
			{
				_nameText.text = currentSceneVO.name;
			}

			_nextIconGO.SetActive(false);

			if (currentSceneVO.message != null)
			{
				_serifText.text = string.Empty;

				yield return new WaitForSeconds(0.4f);

				string serif = currentSceneVO.message;

				for (int i = 0; i < serif.Length; i++)
				{
					char character = serif[i];
					_serifText.text += character;

					{
						float interval = INTERVAL_DEFAULT;

						// The ideographic comma waits 0.3 s and the ideographic full stop 0.5 s
						// instead of 0.02 s. For example, "はい。" takes 0.02 + 0.02 + 0.5 seconds
						// after the opening 0.4 s pause.
						switch (character)
						{
						case '、':
							interval = 0.3f;
							break;

						case '。':
							interval = 0.5f;
							break;
						}

						// Adds half a second when the character just typed is a line break that
						// follows a full-width question mark.
						if (_serifText.text.EndsWith("？\n"))
						{
							interval += 0.5f;
						}

						yield return new WaitForSeconds(interval);
					}
				}

				StopSpeaking();
			}

			_currentSpeakCoroutine = null;
		}

		private void StopSpeaking()
		{
			if (_currentSpeakCoroutine != null)
			{
				StopCoroutine(_currentSpeakCoroutine);
				_currentSpeakCoroutine = null;
				// Filling in the whole message is how a click skips the typing; the next icon then
				// shows that a further click advances.
				_serifText.text = currentSceneVO.message;
				_nextIconGO.SetActive(true);
			}
		}

		private void ProceedStory()
		{
			_currentStoryIndex++;
			_currentSceneIndex = 0;

			if (currentStoryVO == null)
			{
				_onComplete();
			}
			else
			{
				if (currentSceneVO != null)
				{
					_currentStandingCharacter.Initialize(currentSceneVO.name, currentFaceSceneGameObject, currentSceneVO.inverse_kind);
					_currentStandingCharacter.FadeIn();
					_currentSpeakCoroutine = StartCoroutine(SpeakCoroutine());
				}
			}
		}

		private void ProceedScene()
		{
			_pageSE.PlaySE();

			if (isLastScene)
			{
				ProceedStory();
			}
			else
			{
				_currentSceneIndex++;

				if (currentSceneVO != null)
				{
					_currentSpeakCoroutine = StartCoroutine(SpeakCoroutine());
				}
			}
		}
	}
}
