/*
 * In-game log console. Unity log messages, which may arrive on any thread, become numbered Log
 * entries in a locked queue. The queue is drained into a Text inside a ScrollRect while the view
 * sits at the bottom or when the panel opens. Printed text is trimmed from the front once it grows
 * too long. A scroll-to-bottom request raised during the drain is carried out in OnGUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using System.Text;
using System;
using LitJson;

namespace Jalriren.LocalDebug
{
    public class Logger : MonoBehaviour
    {
        [SerializeField]
        private GameObject _logTextPanelGO;
        [SerializeField]
        private GameObject _openButtonGO;
        [SerializeField]
        private Text _text;
        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Found lazily by name and cached; a failed lookup is retried on the next read.
        /// </summary>
        private GameObject _contentGO;
        private bool _scrollToBottom;
        /// <summary>
        /// Shared by logging threads and the main thread, so every enqueue and dequeue locks on the
        /// queue itself.
        /// </summary>
        private Queue<Log> _logQueue = new Queue<Log>();

        private GameObject contentGO {
            get {
                if (_contentGO == null) {
                    _contentGO = this.FindDeep("Content");
                }
                return _contentGO;
            }
        }

        void Awake() {
            Application.logMessageReceivedThreaded += this.QueueLog;

            // Any scroll away from the bottom cancels a pending jump, so a user reading older
            // lines is not pulled back down.
            _scrollRect.onValueChanged.AddListener(delegate(Vector2 data) {
                if (_scrollRect.verticalNormalizedPosition >= 0.001)
                {
                    _scrollToBottom = false;
                }
            });
        }

        void Update() {
            // A normalized vertical position of 0 is a ScrollRect's bottom. New entries print only
            // while the view stays there; otherwise they wait in the queue.
            if (_scrollRect.verticalNormalizedPosition < 0.001)
            {
                this.PrintAllLog();
            }
        }

        void OnEnable() {
            // On each enable, drops the oldest queued entries until at most 100 remain; the
            // returned flag is not used here.
            OmitLog();
        }

        void OnGUI() {
            if (_scrollToBottom)
            {
                _scrollRect.verticalNormalizedPosition = 0f;
                _scrollToBottom = false;
            }
        }

        /// <summary>
        /// One captured log line. The constructor runs inside QueueLog's lock, so the shared
        /// counter gives each entry a distinct, increasing number starting at 1.
        /// </summary>
        private class Log {
            /// <summary>出現したインデックスの採番に使用</summary>
            static uint count = 0;

            /// <summary>
            /// ログメッセージ、ログタイプ、スタックトレースからログを構成するLogクラスのインスタンスを作成
            /// </summary>
            public Log(string condition, string stackTrace, LogType type)
            {
                this.rawCondition  = condition;
                this.stackTrace = stackTrace;
                this.type = type;
                this.index = ++count;
            }

            public string rawCondition { get; private set; }
            public uint index { get; private set; }
            /// <summary>
            /// Returns the message pretty-printed when LitJson parses it to a non-null value. A
            /// parse exception or a null result falls back to the raw text.
            /// </summary>
            public string jsonCondition {
                get {
                    JsonData json = null;
                    try {
                        json = JsonMapper.ToObject(this.rawCondition);
                        if (json != null) {
                            return JsonHelper.FormatJson(rawCondition);
                        }
                    } catch (Exception) {
                        // Do nothing
                    }
                    return rawCondition;
                }
            }

            /// <summary>
            /// Errors, warnings and exceptions are wrapped in a rich-text color tag, so entry 7
            /// with warning text hi becomes "7 : &lt;color=yellow&gt;hi&lt;/color&gt;". Other types
            /// get only the number prefix.
            /// </summary>
            public string decoratedCondition {
                get {
                    var format = string.Empty;
                    switch (this.type) {
                    case LogType.Error: case LogType.Warning: case LogType.Exception:
                            format = "<color=" + this.colorName + ">" + this.jsonCondition + "</color>";
                        break;
                    default:
                            format = this.jsonCondition;
                        break;
                    }
                    return this.index.ToString() + " : " + format;
                }
            }

            public string stackTrace { get; private set; }
            public LogType type { get; private set; }

            /// <summary>
            /// Red for errors and exceptions, yellow for warnings, and empty for every other type.
            /// </summary>
            public string colorName {
                get {
                    var color = string.Empty;
                    switch (this.type) {
                        case LogType.Error: case LogType.Exception:
                            color = "red";
                            break;
                        case LogType.Warning:
                            color = "yellow";
                            break;
                    }
                    return color;
                }
            }
        }

        void OnApplicationQuit()
        {
            // Unsubscribes so the static log event stops holding this component.
            Application.logMessageReceivedThreaded -= this.QueueLog;
        }

        private void QueueLog(string condition, string stackTrace, LogType type) {
            lock (_logQueue) {
                _logQueue.Enqueue(new Log(condition, stackTrace, type));
            }
        }

        private void PrintAllLog() {
            ScrollToBottom();
            // The scroll request is raised even when nothing is queued.
            if (_logQueue.Count < 1) {
                return;
            }
            
            var oldText = _text.text;
            var buf = new StringBuilder(oldText);
            // Despite its name, this appends each entry after the existing text: the decorated
            // message, then the stack trace for exceptions only, then a separator line.
            Action<Log> prepend = log => {
                buf.Append(log.decoratedCondition + "\n");
                if (log.type == LogType.Exception)
                    buf.Append(log.stackTrace);
                buf.Append("--\n");
            };
            Log tmpLog = null;
            lock (_logQueue) {
                while (_logQueue.Count > 0) {
                    tmpLog = _logQueue.Dequeue() as Log;
                    prepend(tmpLog);
                }
            }

            var omit = "...(省略されました)...\n\n";
            
            // Cuts leading characters so that buffer plus marker shrink to about 13884 characters.
            // Example: if together they hold 14000, overflow is (56000 - 55535) / 4 = 116, so 116
            // characters go from the front and the marker takes their place.
            var overflow = ((buf.Length + omit.Length)*4 - 55535) / 4;
            if (overflow > 0) {
                buf.Remove(0, overflow);
                buf.Insert(0, omit);
            }
            
            _text.text = buf.ToString();
            ScrollToBottom();
        }

        /// <summary>デバッグにはやや多いので、最大 Log 数を超えていたら古いものを削除する</summary>
        private bool OmitLog() {
            var omitted = false;
            lock (_logQueue) {
                while (_logQueue.Count > 100) {
                    _logQueue.Dequeue();
                    omitted = true;
                }
            }
            return omitted;
        }

        private void ScrollToBottom() {
            _scrollToBottom = true;
        }

        /// <summary>
        /// Shows the panel, hides the button and prints whatever queued up while the panel was
        /// closed.
        /// </summary>
        public void OnClickedOpenButton() {
            _logTextPanelGO.SetActive(true);
            _openButtonGO.SetActive(false);
            PrintAllLog();
        }

        public void OnClickedLogPanel() {
            _logTextPanelGO.SetActive(false);
            _openButtonGO.SetActive(true);
        }
    }
}
