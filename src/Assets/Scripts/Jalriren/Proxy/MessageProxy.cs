/*
 * Reads and posts chat messages. Load replaces App.core.messageVOList with the reply's all array,
 * and Create posts one message without returning a result.
 */
using UnityEngine;
using LitJson;
using Jalriren.VO;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.Proxy {
    public class MessageProxy : BaseProxy
    {
        public MessageProxy()
        {

        }

        public static int TYPE_WORLD = 1;
        public static int TYPE_FIELD = 2;
        public static int TYPE_GUILD = 3;
        public static int TYPE_RECRUIT = 5;
        public static int TYPE_LEGION = 7;
        public static int TYPE_GROUP_CHAT = 8;
        public static int TYPE_SYSTEM = 10;
        public static int TYPE_PRIVATE = 11;
        public static int TYPE_ADMIN = 12;

        public void Load(System.Action<List<MessageVO>> callback, AppLoader.ErrorCallback errorCallback)
        {
            loader.GetJSON("/api/messages.json", null, (data) => {
                // Only the reply's all array is read, and the shared list is replaced wholesale
                // before callback runs.
                var tVOList = BuildMessageVOList(data["all"]);
                App.core.messageVOList = tVOList;
                if (callback != null) {
                    callback(tVOList);
                }
            }, errorCallback);
        }

        /// <summary>
        /// The body nests content and kind under a message object, adding stamp_name only when it
        /// is non-null. The reply is discarded and there is no callback, so callers cannot tell
        /// when or whether the post succeeded.
        /// </summary>
        public void Create(string content, int messageKind, string stampName = null)
        {
            JsonData json = new JsonData();
            json["message"] = new JsonData();
            json["message"]["content"] = content;
            json["message"]["kind"] = messageKind;
            if (stampName != null) {
                json["message"]["stamp_name"] = stampName;
            }
            loader.PostJSON("/api/messages.json", json, (data) => {}
            );
        }

        private List<MessageVO> BuildMessageVOList(JsonData json)
        {
            var tVOList = new List<MessageVO>();
            for (var i = 0; i < json.Count; i++) {
                MessageVO tVO = new MessageVO();
                json2vo(tVO, json[i]);
                tVOList.Add(tVO);
            }
            return tVOList;
        }
    }
}
