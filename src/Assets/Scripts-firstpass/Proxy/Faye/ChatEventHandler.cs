/*
 * Handles one world chat message: it copies "data" into a new MessageVO, appends it to
 * App.core.messageVOList, and then passes it to the callback.
 */
using System;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;
using LitJson;

namespace Jalriren.Proxy.Faye {

	public class ChatEventHandler {
		public ChatEventHandler (JsonData json, Action<MessageVO> onReceiveWorldChatMessage)
		{
			HandleWorldChatEvent (json, onReceiveWorldChatMessage);
		}

		private void HandleWorldChatEvent(JsonData json, Action<MessageVO> onReceiveWorldChatMessage)
		{  
			if( json.Keys.Contains( "data" ) != true ) {
				Utils.Log( "not contain data.", Utils.LogLevel.INFO );
				return;
			}

			JsonData data = json["data"];
			// Without a callback the message is dropped and never added to the shared list.
			if (onReceiveWorldChatMessage == null) {
				return;
			}
			MessageVO messageVO = new MessageVO ();
			BaseProxy.json2vo(messageVO, data);
			App.core.messageVOList.Add (messageVO);
			onReceiveWorldChatMessage (messageVO);
		}
	}

}
