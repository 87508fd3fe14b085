/*
 * Sends JSON requests to the game API and turns the replies into callbacks or dialogs. PostJSON
 * and GetJSON log the call and start a coroutine on App.Instance. The coroutine adds the stored
 * cookie header, optionally shows a connection modal and polls the WWW each frame until it
 * finishes or times out. ParseCookie then saves any Set-Cookie value for later requests, and
 * BuildResponse checks the HTTP error, the envelope and the status code. When the body has cdata,
 * BuildResponse decrypts it with DecryptCBC and gunzips it through CopyStream.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Jalriren.Util;
using Jalriren.Util;
using Jalriren.Proxy;
using Jalriren.Core;
using Jalriren.VO;
using Unity.IO.Compression;
using Scenes.Shared;
using UniLinq;
using System.Security.Cryptography;
using Jalriren.SceneController;
using LitJson;

namespace Jalriren.Core
{
	/// <summary>
	/// Created lazily as a single shared instance, so client_id, the saved cookie and
	/// force_modal_stop carry over from one request to the next.
	/// </summary>
	public class AppLoader
	{
		/// <summary>
		/// Receives the response body, already decrypted and parsed when the server sent cdata.
		/// </summary>
		public delegate void Callback(JsonData json);
		public delegate void ErrorCallback(WWW www);
		/// <summary>
		/// Possible values of response.head.status, dispatched by the switch in BuildResponse.
		/// </summary>
		public const int STATUS_SUCCESS             = 0;
		public const int STATUS_PLAYER_ERROR        = 1;
		public const int STATUS_PLAYER_NOT_FOUND    = 2;
		public const int STATUS_IN_EXPEDITION       = 3;
		public const int STATUS_INVALID_CLIENT_ID   = 101;
		public const int STATUS_UNDER_MAINTENANCE   = 102;
		/// <summary>
		/// Compared against differences of Utils.GetTimer(), so it is in whatever unit that timer
		/// returns.
		/// </summary>
		private const int _timeout                  = 60000;

		private static AppLoader _instance;

		public string client_id;

		/// <summary>
		/// Text shown in the connection modal for every request.
		/// </summary>
		private string _message = "通信中";
		/// <summary>
		/// Only ParseCookie writes this, and only under the key "Cookie", so AddHeader's Add never
		/// collides with Content-Type.
		/// </summary>
		private Dictionary<string, string> _headerCookies = new Dictionary<string, string>();
		/// <summary>
		/// When true, the connection modal is neither shown nor hidden, whatever isShowModal says.
		/// </summary>
		public bool force_modal_stop = false;

		private AppLoader() { }

		public static AppLoader Instance
		{
			get
			{
				if (_instance == null) _instance = new AppLoader();
				return _instance;
			}
		}

		/// <summary>
		/// Returns at once; the result arrives later through callback or errorCallback. retry only
		/// suppresses the "t" timestamp.
		/// </summary>
		public void PostJSON(string url, JsonData msg = null, Callback callback = null, ErrorCallback errorCallback = null, bool retry = false, string host = null, bool isShowModal = true, bool isShowImage = true, bool showTips = false)
		{
			string log = "url: " + url + "\ntype: POST";
			if (msg != null) log += "\ndata: " + JsonHelper.FormatJson(msg.ToJson());

			Debug.logger.Log(log);

			App.Instance.StartCoroutine (_PostJSON (url, msg, callback, errorCallback, retry, host, isShowModal, isShowImage, showTips));
		}



		IEnumerator _PostJSON(string url, JsonData msg, Callback callback, ErrorCallback errorCallback, bool retry, string host, bool isShowModal = true, bool isShowImage = true, bool showTips = false)
		{
			string railsServer = ServerConfig.Instance.apiHost;
			if (host != null) railsServer = host;

			// The caller's JsonData is changed in place. That is why a retry, which reuses the
			// same msg, still carries the "t" of the first attempt.
			if (msg == null) msg = new JsonData();
			msg["client_id"] = client_id;
			msg["authenticity_token"] = ServerConfig.Instance.authenticityToken;

			if(!retry) {
				// The reference instant is eight hours after the Unix epoch, so "t" is 28800 less
				// than standard Unix seconds.
				System.DateTime utcEpoc = new System.DateTime (1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
				int unixtime = (int)(System.DateTime.UtcNow - utcEpoc).TotalSeconds;
				msg ["t"] = unixtime;
			}

			string jsonStr = JsonMapper.ToJson(msg);
			byte[] postBytes = Encoding.Default.GetBytes(jsonStr);

			Dictionary<string, string> header = AddHeader();

			WWW www = new WWW(railsServer + url, postBytes, header);

			// Tips are shown only when the downloaded tip image is already in the loaded
			// asset-bundle map. Otherwise the modal uses the tip from Pick().
			if (isShowModal && !force_modal_stop) {
				string imageFilePath = App.core.tips.downloadImagePath;
				if (showTips) {
					if (imageFilePath != string.Empty && SceneLoader.Instance.assetBundleNameToAssetMap.Keys.Contains( App.core.tips.downloadImagePath ) )
					{
						TipsVO imageVO = App.core.tips.GetImageTipsVO();
						SceneLoader.Instance.ShowHTTPConnectionModal(_message, isShowImage, imageVO);
					}
					else
					{
						TipsVO tipsVO = App.core.tips.Pick ();
						Debug.Log (tipsVO);
						SceneLoader.Instance.ShowHTTPConnectionModal (_message, isShowImage, tipsVO);
					}
				} else {
					SceneLoader.Instance.ShowHTTPConnectionModal (_message, isShowImage, null);
				}
			}

			int requestTime = Utils.GetTimer ();
			int currentTime;
			// Polls once per frame. On timeout neither callback runs; the Yes/No dialog either
			// reposts or loads the garden scene.
			while (!www.isDone)
			{
				currentTime = Utils.GetTimer ();
				if (currentTime - requestTime >= _timeout) {
					// The retry passes no host and default modal flags, so it goes to
					// ServerConfig's apiHost even if the first call used another host.
					WindowManager.OpenWithModal (YesNoWindow.Build ("タイムアウト", "サーバーからの応答がありません\nタイムアウトが発生しました", () => PostJSON(url, msg, callback, errorCallback, true, null), () => GardenSceneController.Load(false), "リトライ", "諦める"));
					Utils.LogWarning ("PostJSON Timeout url:" + www.url, false);
					if (isShowModal && !force_modal_stop) {
						SceneLoader.Instance.HideHTTPConnectionModal (true);
					}
					yield break;
				}
				yield return null;
			}

			if (isShowModal && !force_modal_stop) {
				SceneLoader.Instance.HideHTTPConnectionModal (true);
			}

			// The cookie must be saved before BuildResponse, because callbacks may issue the next
			// request at once.
			ParseCookie(www);
			BuildResponse(www, callback, errorCallback);
		}



		public void GetJSON(string url, Dictionary<string, string> param, Callback callback = null, ErrorCallback errorCallback = null, string host = null, bool isShowModal = true, bool isShowImage = true, bool showTips = false)
		{
			string log = "url: " + url + ParamsToString(param) + "\ntype: GET";

			Debug.logger.Log(log);

			App.Instance.StartCoroutine(GetJsonWithIterator(url, param, callback, errorCallback, host, isShowModal, isShowImage, showTips));
		}



		/// <summary>
		/// Public so callers can yield on it directly. Unlike the POST retry, the timeout retry
		/// here keeps the original host.
		/// </summary>
		public IEnumerator GetJsonWithIterator(string url, Dictionary<string, string> param, Callback callback, ErrorCallback errorCallback = null, string host = null, bool isShowModal = true, bool isShowImage = true, bool showTips = false)
		{
			string railsServer = ServerConfig.Instance.apiHost;
			if (host != null) railsServer = host;

			// Example: url "/list" with {page: 2} gives apiHost + "/list?page=2".
			var urlStr = railsServer + url + ParamsToString(param);
			Debug.logger.Log(urlStr);

			Dictionary<string, string> header = AddHeader();

			var www = new WWW(urlStr, null, header);

			if (isShowModal && !force_modal_stop) {
				string imageFilePath = App.core.tips.downloadImagePath;
				if (showTips) {
					if (imageFilePath != string.Empty && SceneLoader.Instance.assetBundleNameToAssetMap.Keys.Contains( imageFilePath ))
					{
						TipsVO imageVO = App.core.tips.GetImageTipsVO();
						SceneLoader.Instance.ShowHTTPConnectionModal(_message, isShowImage, imageVO);
					}
					else
					{
						SceneLoader.Instance.ShowHTTPConnectionModal(_message, isShowImage, App.core.tips.Pick());
					}
				} else {					
					SceneLoader.Instance.ShowHTTPConnectionModal(_message, isShowImage, null);
				}
			}
			
			int requestTime = Utils.GetTimer ();
			int currentTime;
			while (!www.isDone)
				{
					currentTime = Utils.GetTimer ();
					if (currentTime - requestTime >= _timeout) {
					WindowManager.OpenWithModal (YesNoWindow.Build ("タイムアウト", "サーバーからの応答がありません\nタイムアウトが発生しました", () => GetJSON(url, param, callback, errorCallback, host), () => GardenSceneController.Load(false), "リトライ", "諦める"));
					Utils.LogWarning ("GetJSON Timeout url:" + www.url, false);
					if (isShowModal && !force_modal_stop) {
						SceneLoader.Instance.HideHTTPConnectionModal (true);
					}
					yield break;
				}
				yield return null;
			}

			if (isShowModal && !force_modal_stop) {
				SceneLoader.Instance.HideHTTPConnectionModal (true);
			}

			ParseCookie(www);
			BuildResponse(www, callback, errorCallback);
		}



		void BuildResponse(WWW www, Callback callback, ErrorCallback errorCallback)
		{
			if (!string.IsNullOrEmpty(www.error)) {
				CanvasModal.Instance.raycast = false;
				Utils.LogError("Error occured: " + www.error, false);
				
				//state codeが取れていたら、セッションを強制リセットしてタイトルに戻るようにする
				if (www.responseHeaders.ContainsKey("STATUS"))
				{
					// A status line like "HTTP/1.1 401 Unauthorized" splits into three parts, and
					// part 1 is "401". Shorter lines fall through to the generic error.
					string[] parameta = www.responseHeaders["STATUS"].Split(' ');
					if(parameta.Length > 2)
					{
						string stateCode = parameta[1];
						switch(stateCode)
						{
						case "401":
							WindowManager.OpenWithModal(ConfirmWindow.Build("認証", "ログインが必要です。\nタイトル画面に戻ります", TapStartSceneController.Load), true);
							return;
						}
					}
				}
				WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "通信エラーが発生しました。\n通信状況の良い所でお試し下さい。", () => {
						if (errorCallback != null)
							errorCallback(www);
						www.Dispose();
				}), true);
				return;
			} else {
				Utils.Log(www.text, Utils.LogLevel.INFO, true);

				JsonData data = JsonMapper.ToObject(www.text);

				JsonData response = data["response"];
				JsonData head     = response["head"];

				// response and head are indexed before this check, so only a missing body gets a
				// dedicated message.
				if (!((IDictionary)response).Contains("body")) {
					WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "受信データが正しくありません。", null), true);
					Utils.LogError("[AppLoader.buildResponse] not have body", false);
					return;
				}

				JsonData body = response["body"];
				// An encrypted body is base64 text holding AES-CBC ciphertext of gzip data, keyed
				// from assetsVersion.
				if (body.IsObject && body.Keys.Contains("cdata")) {
					string base64   = (string)body["cdata"];
					int    datalen  = (int)   body["length"];

					byte[] bytearr = System.Convert.FromBase64String(base64);
					CryptoStream cs = DecryptCBC(ServerConfig.Instance.assetsVersion, bytearr);

					MemoryStream ms;
					ms = new MemoryStream();

					using (var decomp = new GZipStream(cs, Unity.IO.Compression.CompressionMode.Decompress))
					{
						// The CryptoStream decrypts lazily, so a wrong key or bad padding shows up
						// here during the copy and sends the player back to the title.
						try
						{
							CopyStream(decomp, ms);
						}
						catch (CryptographicException)
						{
							Utils.LogError("CryptographicException. Return to title.");
							WindowManager.OpenWithModal (ConfirmWindow.Build ("情報", "サーバー情報が更新されています。\nタイトル画面に戻ります。", TapStartSceneController.Load), true);
							return;
						}
						
						string responseString = Encoding.UTF8.GetString(ms.ToArray());
						// Replaces body, so callbacks never see the cdata wrapper.
						body = JsonMapper.ToObject (responseString);
					}
				}

				var status = (int)head["status"];
				switch (status)
				{
				case STATUS_SUCCESS:
					if (callback != null)
						callback(body);
					break;
				// These statuses go to errorCallback when one is given; otherwise head.message is
				// shown in a dialog.
				case STATUS_PLAYER_ERROR:
				case STATUS_PLAYER_NOT_FOUND:
				case STATUS_IN_EXPEDITION:
				case STATUS_INVALID_CLIENT_ID:
					if (errorCallback != null)
						errorCallback(www);
					else
					{
						var t = (string)head["message"];
						WindowManager.OpenWithModal(ConfirmWindow.Build("確認", t, null), true);
					}
					break;
				// Closes every window first so that only the maintenance message remains, then
				// returns to the title.
				case STATUS_UNDER_MAINTENANCE:
					var msg = (string)head["message"];
					WindowManager.CloseAllWindow();
					WindowManager.OpenWithModal(ConfirmWindow.Build("確認", msg, TapStartSceneController.Load), true);
					break;
				default:
					WindowManager.OpenWithModal(ConfirmWindow.Build("エラー", "不明なステータスを受け取りました。", null), true);
					Utils.LogError("[AppLoader] : Unknown STATUS");
					break;
				}
			}

			www.Dispose();
		}



		/// <summary>
		/// Builds a new dictionary per request, so the header set holds Content-Type plus at most
		/// the saved cookie.
		/// </summary>
		Dictionary<string, string> AddHeader ()
		{
			Dictionary<string, string> headers = new Dictionary<string, string>() {
				{"Content-Type", "application/json; charaset=UTF-8"}
			};

			if (_headerCookies.Count > 0) {
				foreach(KeyValuePair<string, string> kvp in _headerCookies) {
					headers.Add(kvp.Key, kvp.Value);
				}
			}

			return headers;
		}


		/*
		 * バグ対策。pathはCookie発行の基本仕様からAPIサーバパスになってしまう
		 * Cookieを上書きしているので、古いSetCookieが溢れることはないと思われる
		 */
		void ParseCookie (WWW www)
		{
			// Example: "sid=abc; path=/; HttpOnly" is stored as "sid=abc; HttpOnly". Each
			// Set-Cookie header replaces the saved cookie, and if only path attributes remain the
			// saved cookie is cleared.
			foreach (KeyValuePair<string,string> kvp in www.responseHeaders) {
				if(kvp.Key.ToLower().Equals("set-cookie"))
				{
					string cookieString = string.Empty;
					string delimiterStr = string.Empty;
					string[] cookie = kvp.Value.Split(new string[]{"; "}, System.StringSplitOptions.None);
					foreach(string s in cookie)
					{
						if(!s.StartsWith("path=")) //pathは使わない
						{
							cookieString += delimiterStr + s;
							delimiterStr = "; ";
						}
					}
					
					if(cookieString.Length > 0)
						_headerCookies["Cookie"] = cookieString;
					else
						_headerCookies.Clear();
				}
			}
		}



		/// <summary>
		/// Keys and values are joined as given, e.g. {a:1, b:2} gives "?a=1&amp;b=2". A null or
		/// empty dictionary gives an empty string.
		/// </summary>
		string ParamsToString(Dictionary<string, string> param)
		{
			if (param == null)
				return string.Empty;

			string str = string.Empty;

			foreach (string key in param.Keys)
			{
				if (str.Length > 0) str += '&';
				str += key + '=' + param[key];
			}

			return str.Length > 0 ? "?" + str : string.Empty;
		}



		/// <summary>
		/// Copies in 1024-byte chunks until Read returns 0, so the whole decompressed payload ends
		/// up in dest.
		/// </summary>
		void CopyStream(Stream src, Stream dest)
		{
			byte[] buf = new byte[1024];
			int readCount = src.Read(buf, 0, 1024);
			while (readCount > 0)
			{
				dest.Write(buf, 0, readCount);
				readCount = src.Read(buf, 0, 1024);
			}
			dest.Flush ();
		}



		CryptoStream DecryptCBC (string pass, byte[] value)
		{
			var algo = new SHA256Managed();
			// The SHA-256 digest is written as 64 lowercase hex characters.
			byte[] hash = algo.ComputeHash(Encoding.UTF8.GetBytes(pass));

			var sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}
			string hashedPass = sb.ToString();

			// Characters 3–18 and 48–63 of the hex string, each 16 ASCII bytes, which gives the
			// 128 bits the AES settings require.
			byte[] iv = Encoding.UTF8.GetBytes(hashedPass.Substring(3, 16));
			byte[] key = Encoding.UTF8.GetBytes(hashedPass.Substring(hashedPass.Length - 16, 16));

			var cryptoService = new AesManaged();
			cryptoService.Padding = PaddingMode.PKCS7;
			cryptoService.Mode = CipherMode.CBC;
			cryptoService.KeySize = 128;
			cryptoService.BlockSize = 128;

			// CreateDecryptor takes the key first and the IV second, so the bytes held in iv act
			// as the AES key and those in key act as the IV.
			ICryptoTransform decryptor = cryptoService.CreateDecryptor(iv, key);

			MemoryStream encryptedStream = new MemoryStream(value);
			// Returned unread; the caller pulls plaintext through it and should dispose it.
			CryptoStream cs = new CryptoStream(encryptedStream, decryptor, CryptoStreamMode.Read);

			return cs;
		}
	}
}
