/*
 * Moves each katagami rect from its own position to a shared destination along a curve built from
 * four points, once the base animator's first clip has finished. Start parents a copy of the
 * animation prefab under every rect and builds one curve per rect in _createdBezier, at the same
 * index as in _katagamiList. Update then advances a shared time from 0, turns the flash object on
 * once that time passes 0.3, and deactivates this object after 1.01. SetFlashAnimation must be
 * called before Update gets past the animator check.
 */
using System.Collections.Generic;
using Jalriren.Util;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.SceneController
{
public class EvolveKatagamiAnimation : MonoBehaviour
{
    [SerializeField]
    List<RectTransform> _katagamiList;
    [SerializeField]
    RectTransform _destination;
    [SerializeField]
    GameObject _katagamiAnimationPrefab;

    Animator _animator;
    GameObject _flashAnimation;
    float _time = 0;
    const float _speed = 1.25f;
    List<Bezier> _createdBezier = new List<Bezier>();
    const float X_RANGE = 400f;
    const float Y_RANGE = 200f;

    public void Start()
    {
        foreach (RectTransform rect in _katagamiList)
        {
            var katagami = Instantiate(_katagamiAnimationPrefab);
            katagami.transform.SetParent(rect.transform, false);
            katagami.AddComponent<RectTransform>();
            katagami.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }

        // The animator comes only from the first rect's "base" child, so every rect waits on that
        // one clip; the list must not be empty.
        _animator = _katagamiList[0].FindDeep("base").transform.GetComponent<Animator>();

        foreach (RectTransform kata in _katagamiList)
        {
            Vector2 vector = kata.anchoredPosition - _destination.anchoredPosition;
            // The control point lies beyond the start, away from the destination: start (100,0)
            // and destination (0,0) give vector (100,0) and centerPos (125,0), so the path swings
            // outward before turning in.
            Vector2 centerPos = kata.anchoredPosition + vector / 4f;

            GameObject obj = new GameObject();
            obj.transform.SetParent(transform, false);
            obj.AddComponent<RectTransform>();


            obj.GetRectTransform().anchoredPosition = new Vector3(centerPos.x, centerPos.y, 0);
            obj.GetRectTransform().localScale = Vector3.one;

            Bezier bezier = new Bezier(new Vector3(kata.anchoredPosition.x, kata.anchoredPosition.y, 0), 
                                        centerPos, centerPos, 
                                        _destination.anchoredPosition
            );

            _createdBezier.Add(bezier);
        }
    }

    public void Update()
    {
        // A normalizedTime below 1 means the current state on layer 0 has not finished its first
        // loop; until then nothing moves and _time does not advance.
        if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            return;
        
        for (int i = 0; i < _katagamiList.Count; i++)
        {
            if (_time > 1.01f)
            {
                gameObject.SetActive(false);
            }
            if (_time > 0.3f && !_flashAnimation.activeSelf)
			{
				_flashAnimation.SetActive(true);
			}

            // Past 1 the curve is no longer sampled; each rect snaps to the destination, so a
            // large last frame step still ends exactly on target.
            if (_time > 1f)
            {
                _katagamiList[i].anchoredPosition = _destination.anchoredPosition;
            }
            else if (!_katagamiList[i].anchoredPosition.Equals(_destination.anchoredPosition))
            {
                Vector3 vec = _createdBezier[i].GetPointAtTime(_time);
                _katagamiList[i].anchoredPosition = new Vector2(vec.x, vec.y);
            }
        }

        // At 1.25 per second, movement ends after 0.8 s and the flash turns on after about 0.24 s.
        _time += Time.deltaTime * _speed;
    }

    public void SetFlashAnimation(GameObject go)
    {
        _flashAnimation = go;
    }
}
}
