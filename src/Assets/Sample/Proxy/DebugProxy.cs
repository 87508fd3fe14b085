/*
 * Sends debug requests to the server: moving the player to the field position held by StartUp,
 * toggling the player's home status, and posting a log message with a memory reading. Each request
 * only hands the reply or a completion signal to an optional callback.
 */
using Jalriren.Core;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
namespace Jalriren.Proxy
{
	public class DebugProxy : BaseProxy
	{
		public DebugProxy()
		{
		}

		public void Migrate(Action callback = null)
		{
			JsonData jsonData = new JsonData();
			jsonData["player_id"] = App.core.playerVO.id;
			jsonData["field_id"] = StartUp.field_id;
			jsonData["x"] = StartUp.field_x;
			jsonData["y"] = StartUp.field_y;
			// no_redirect is sent as a boolean in the JSON body, while SwitchHomeStatus sends it
			// as the string "true" in its query.
			jsonData["no_redirect"] = true;
			base.loader.PostJSON("/debug/fields/migrate.json", jsonData, delegate(JsonData json)
			{
				if (callback != null)
				{
					callback();
				}
			}, null, false, null, true, true, false);
		}

		public void SwitchHomeStatus(Action<JsonData> callback = null)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["no_redirect"] = "true";
			base.loader.GetJSON("/debug/players/switch_home_status", dictionary, delegate(JsonData json)
			{
				if (callback != null)
				{
					callback(json);
				}
			}, null, null, true, true, false);
		}

		public void CreateDebugLog(string message, string sceneName, Action callback = null)
		{
			JsonData jsonData = new JsonData();
			jsonData["player_id"] = App.core.playerVO.id;
			jsonData["message"] = message;
			jsonData["scene_name"] = sceneName;
			// Integer division turns heap bytes into whole MB, while systemMemorySize is already
			// in MB; for example 157286400 bytes and 2048 give "150 / 2048 MB".
			jsonData["memory"] = Profiler.usedHeapSize / 1048576u + " / " + SystemInfo.systemMemorySize + " MB";
			base.loader.PostJSON("/api/debug_logs/create_log.json", jsonData, delegate(JsonData json)
			{
				if (callback != null)
				{
					callback();
				}
			}, null, false, null, false, false, false);
		}
	}
}
