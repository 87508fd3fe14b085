/*
 * Renders one line of the upper chat strip and moves it horizontally. Initialize picks the text.
 * GetTweenInMessage returns a chain that has not started, and the caller plays it. TweenOutMessage
 * slides the strip off to the left and destroys its game object when done.
 */
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class UpperSmallChatText : MonoBehaviour
    {
        const float RIGHT_OFFSET_X = 800f;
        const float LEFT_OFFSET_X = 190f;

        [SerializeField]
        private Text messageText;

        private RectTransform rectTransform { get { return this.transform as RectTransform; } }

        private GoTweenChain _currentChain;

        public void Initialize(MessageVO messageVO)
        {
            // A positive player_id marks a player message. Any other message is shown as a yellow
            // notice with its raw content.
            if (messageVO.player_id > 0)
            {
                if (messageVO.stamp_name != null)
                {
                    messageText.text = messageVO.player_name + "がスタンプを送信";
                }
                else
                {
                    messageText.text = messageVO.player_name + "： " + messageVO.content;
                }
            }
            else
            {
                messageText.color = Color.yellow;
                messageText.text = messageVO.content;
            }
        }

        public GoTweenChain GetTweenInMessage()
        {
            // The strip starts at x = 800 and moves to x = 190 over one second. The appended
            // two-second delay then holds it there.
            rectTransform.anchoredPosition = new Vector2(RIGHT_OFFSET_X, 0);
            GoTweenChain currentChain = new GoTweenChain();

            currentChain.append(rectTransform.anchoredPositionTo(1, new Vector2(LEFT_OFFSET_X, 0), GoEaseType.Linear)); //入る

            currentChain.appendDelay(2f); //とどまる
            return currentChain;
        }

        /// <summary>
        /// multi scales the exit time by the strip's width: a strip 400 units wide takes 0.4 s with
        /// 0.001 and 10 s with 0.025.
        /// </summary>
        public void TweenOutMessage(float multi)
        {
            // A running exit is destroyed first, so a second call restarts the slide at the new
            // speed.
            if (_currentChain != null)
            {
                _currentChain.destroy();
                _currentChain = null;
            }
            float width = rectTransform.sizeDelta.x;//横幅
            _currentChain = new GoTweenChain();
            // The target x is minus the width, one full width left of the origin.
            _currentChain.append(rectTransform.anchoredPositionTo(width * multi, new Vector2(-1 * width, 0), GoEaseType.Linear)); //消える
            _currentChain.setOnCompleteHandler(t =>
            {
                t.destroy();
                Destroy(this.gameObject);
            });
            _currentChain.play();
        }
    }
}
