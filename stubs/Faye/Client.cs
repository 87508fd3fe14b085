// Replacement for the FayeNet client (Faye.Client): speaks Bayeux to the real Faye server over WebSocket (WebSocketSharp).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using RSG;
using WebSocketSharp;

namespace Faye
{
	// The socket thread handles the protocol (handshake, connect loop, advice); everything the caller sees
	// (messages, replies, onTrigger) waits in a queue until HandleMessage runs it on the caller's thread.
	public class Client
	{
		public Action<string> onTrigger;

		readonly string _url;
		readonly JsonData _ext;
		readonly object _lock = new object ();
		readonly ConcurrentQueue<Action> _inbox = new ConcurrentQueue<Action> ();
		readonly Dictionary<string, Action<JsonData>> _channels = new Dictionary<string, Action<JsonData>> ();
		readonly Dictionary<string, Action<JsonData>> _replies = new Dictionary<string, Action<JsonData>> ();
		readonly List<JsonData> _waiting = new List<JsonData> ();   // sent before the handshake answered
		WebSocket _ws;
		string _clientId;
		bool _up;
		int _nextId, _interval, _retryMs = 1000;

		// url: the Faye endpoint (http(s):// or ws(s)://, e.g. http://127.0.0.1:8301/faye); ext: Bayeux "ext" sent with each message, or null.
		public Client (string url, JsonData ext)
		{
			_url = url.StartsWith ("http") ? "ws" + url.Substring (4) : url;
			_ext = ext;
		}

		// onMessage gets the whole message ({channel, data, id ...}); onSubscribed runs once the server confirms.
		public void Subscribe (string channel, Action<JsonData> onMessage, Action onSubscribed)
		{
			lock (_lock)
				_channels [channel] = onMessage;
			Send (Meta ("/meta/subscribe", channel), reply => {
				if (Ok (reply) && onSubscribed != null)
					onSubscribed ();
			});
		}

		public void Unsubscribe (string channel, UnsubscriptionCallback callback)
		{
			lock (_lock)
				_channels.Remove (channel);
			Send (Meta ("/meta/unsubscribe", channel), reply => {
				if (callback != null)
					callback (reply);
			});
		}

		// Resolves with the server's reply; rejects when the server refuses or the connection is lost.
		public Promise<JsonData> Publish (string channel, Message message)
		{
			var promise = new Promise<JsonData> ();
			var m = new JsonData ();
			m ["channel"] = channel;
			m ["data"] = message;
			Send (m, reply => {
				if (Ok (reply))
					promise.Resolve (reply);
				else
					promise.Reject (new Exception ("Faye publish to " + channel + " failed: " + Field (reply, "error")));
			});
			return promise;
		}

		// Runs, on the calling thread, what arrived since the last call.
		public void HandleMessage ()
		{
			Action a;
			while (_inbox.TryDequeue (out a))
				a ();
		}

		public void Disconnect ()
		{
			WebSocket ws;
			lock (_lock) {
				ws = _ws;
				if (ws != null && _clientId != null)
					Write (new JsonData { ["channel"] = "/meta/disconnect" });
				_ws = null;
				_clientId = null;
				_channels.Clear ();
				_replies.Clear ();
				_waiting.Clear ();
				_up = false;
			}
			if (ws != null)
				Detached (ws.Close);
		}

		JsonData Meta (string channel, string subscription)
		{
			return new JsonData { ["channel"] = channel, ["subscription"] = subscription };
		}

		void Send (JsonData m, Action<JsonData> reply)
		{
			lock (_lock) {
				m ["id"] = (++_nextId).ToString ();
				_replies [(string)m ["id"]] = reply;
				if (_clientId != null) {
					Write (m);
					return;
				}
				_waiting.Add (m);
				if (_ws == null)
					Open ();
			}
		}

		// under _lock, with a clientId
		void Write (JsonData m)
		{
			if (!m.Keys.Contains ("id"))
				m ["id"] = (++_nextId).ToString ();
			m ["clientId"] = _clientId;
			if (_ext != null)
				m ["ext"] = _ext;
			// a socket that is closing drops it: Closed then fails what waits for a reply
			if (_ws.ReadyState == WebSocketState.Open)
				try { _ws.Send ("[" + m.ToJson () + "]"); } catch (InvalidOperationException) { }
		}

		// under _lock
		void Open ()
		{
			var ws = new WebSocket (_url);
			ws.Log.Output = (data, file) => { };
			ws.OnMessage += (s, e) => Receive (ws, e.Data);
			ws.OnClose += (s, e) => Closed (ws);
			_ws = ws;
			// the handshake goes out once Connect has returned: an answer that comes while OnOpen runs makes the socket call
			// Action.BeginInvoke, which .NET does not support, and that socket delivers nothing more
			Detached (() => {
				try {
					ws.Connect ();
				} catch (Exception e) {
					Closed (ws, e.Message);
					ws.Close ();
					return;
				}
				Handshake (ws);
			});
		}

		void Handshake (WebSocket ws)
		{
			var types = new JsonData ();
			types.Add ("websocket");
			var m = new JsonData { ["channel"] = "/meta/handshake", ["version"] = "1.0", ["supportedConnectionTypes"] = types };
			lock (_lock) {
				if (ws != _ws)
					return;
				m ["id"] = (++_nextId).ToString ();
				if (_ext != null)
					m ["ext"] = _ext;
				ws.Send ("[" + m.ToJson () + "]");
			}
		}

		void Connect (WebSocket ws)
		{
			lock (_lock)
				if (ws == _ws && _clientId != null)
					Write (new JsonData { ["channel"] = "/meta/connect", ["connectionType"] = "websocket" });
		}

		void Receive (WebSocket ws, string text)
		{
			var all = JsonMapper.ToObject (text);
			for (int i = 0; i < all.Count; i++)
				Handle (ws, all.IsArray ? all [i] : all);
		}

		void Handle (WebSocket ws, JsonData m)
		{
			var channel = (string)m ["channel"];
			var advice = Field (m, "advice");
			var reconnect = advice == null ? null : (string)Field (advice, "reconnect");
			if (advice != null && Field (advice, "interval") != null)
				int.TryParse (advice ["interval"].ToString (), out _interval);

			if (channel == "/meta/handshake") {
				if (!Ok (m)) {
					Later (_interval > 0 ? _interval : _retryMs, () => Handshake (ws));
					return;
				}
				lock (_lock) {
					if (ws != _ws)
						return;
					_clientId = (string)m ["clientId"];
					foreach (var w in _waiting)
						Write (w);
					_waiting.Clear ();
					if (!_up)
						Post (() => Trigger ("transport:up"));
					_up = true;
				}
				Connect (ws);
				return;
			}
			if (reconnect == "handshake") {
				lock (_lock)
					LoseClient ();
				Handshake (ws);
			} else if (channel == "/meta/connect" && reconnect != "none") {
				Later (_interval, () => Connect (ws));
			}
			if (channel == "/meta/connect")
				return;

			if (Field (m, "data") != null && !channel.StartsWith ("/meta/")) {
				Action<JsonData> onMessage;
				lock (_lock)
					_channels.TryGetValue (channel, out onMessage);
				if (onMessage != null)
					Post (() => onMessage (m));
				return;
			}
			var id = (string)Field (m, "id");
			Action<JsonData> reply = null;
			lock (_lock)
				if (id != null && _replies.TryGetValue (id, out reply))
					_replies.Remove (id);
			if (reply != null)
				Post (() => reply (m));
		}

		// under _lock: the server forgot us; subscribe again after the next handshake.
		void LoseClient ()
		{
			_clientId = null;
			foreach (var channel in _channels.Keys) {
				var m = Meta ("/meta/subscribe", channel);
				m ["id"] = (++_nextId).ToString ();
				_waiting.Add (m);
			}
		}

		// The socket closed without Disconnect (or could not open, or its Connect threw): what was waiting for a reply fails,
		// the subscriptions are kept and the client tries again.
		void Closed (WebSocket ws, string error = "connection lost")
		{
			List<Action<JsonData>> failed;
			bool wasUp;
			lock (_lock) {
				if (ws != _ws)
					return;
				_ws = null;
				failed = new List<Action<JsonData>> (_replies.Values);
				_replies.Clear ();
				_waiting.Clear ();
				LoseClient ();
				wasUp = _up;
				_up = false;
			}
			if (wasUp)
				Post (() => Trigger ("transport:down"));
			var lost = new JsonData { ["successful"] = false, ["error"] = error };
			foreach (var reply in failed)
				Post (() => reply (lost));
			Later (_retryMs, () => {
				lock (_lock)
					if (_ws == null && _waiting.Count > 0)
						Open ();
			});
		}

		// a socket's blocking call (a close waits for the server's answer) on its own thread, leaving the pool to the rest;
		// what it throws is dropped there, as a task would (a failed connect ends in OnClose)
		static void Detached (Action call)
		{
			new Thread (() => {
				try { call (); } catch (Exception) { }
			}) { IsBackground = true }.Start ();
		}

		void Later (int ms, Action action)
		{
			Task.Delay (ms).ContinueWith (_ => action ());
		}

		void Post (Action a)
		{
			_inbox.Enqueue (a);
		}

		void Trigger (string eventName)
		{
			if (onTrigger != null)
				onTrigger (eventName);
		}

		static JsonData Field (JsonData m, string key)
		{
			return m.IsObject && m.Keys.Contains (key) ? m [key] : null;
		}

		static bool Ok (JsonData reply)
		{
			var ok = Field (reply, "successful");
			return ok != null && (bool)ok;
		}
	}
}
