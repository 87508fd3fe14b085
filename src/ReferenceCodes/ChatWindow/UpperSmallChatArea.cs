/*
 * Shows the newest chat message as a single strip that slides in, holds, then slides out,
 * replacing any strip already on screen. ReceiveMessage runs the sequence: it drops the tracked
 * fade-in chain, hurries the old strip away, and spawns a new UpperSmallChatText from the prefab.
 * When the new strip's slide-in chain ends, it starts that strip's slow exit.
 */
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class UpperSmallChatArea : MonoBehaviour
    {

        [SerializeField]
        private GameObject _upperSmallChatTextPrefab;
        
        //現在のメッセージ
        private UpperSmallChatText _currentText;

        private GoTweenChain _currentFadeInTween;

        public void ReceiveMessage(MessageVO messageVO)
        {
            // Drops the previous fade-in chain so that only the new strip's chain stays tracked.
            DisposeTween();

            if (_currentText != null)
            {
                _currentText.TweenOutMessage(0.001f); //すぐ消えるtween再生
                _currentText = null;
            }

            _currentText = CreateChatText(messageVO);
            _currentFadeInTween = _currentText.GetTweenInMessage();
            _currentFadeInTween.play();

            // This handler runs after GetTweenInMessage's 1 s slide-in and 2 s hold.
            _currentFadeInTween.setOnCompleteHandler(t =>
            {
                DisposeTween();
                if (_currentText != null)
                {
                    _currentText.TweenOutMessage(0.025f); //見えなくなるのが遅いtween再生
                }
            });
        }

        private UpperSmallChatText CreateChatText(MessageVO messageVO)
        {
            var go = Instantiate(_upperSmallChatTextPrefab).GetComponent<UpperSmallChatText>();

            go.Initialize(messageVO);
            // Passing false keeps the prefab's local layout values instead of its world position.
            go.transform.SetParent(transform, false);

            return go;
        }

        private void DisposeTween()
        {
            if (_currentFadeInTween != null)
            {
                _currentFadeInTween.destroy();
                _currentFadeInTween = null;
            }
        }
    }
}
