/*
 * Shows a URL in a UniWebView below a header bar. The web view is created on first access through
 * webView, which also sets its insets. Show loads the URL and raises a connection modal, and the
 * load-complete handler hides the modal and, on success, shows the view and the header. Hide hides
 * the view and destroys the component, so the next access builds a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Scenes.Shared;

namespace Shared
{
public class WebViewManager : MonoBehaviour {

	UniWebView _webView;
	bool _webViewReady;

	GameObject _headerGO;
	Text _headerText;

	UniWebView webView {
		get {
			if (_webView == null)
			{
				_webView = CreateWebView();

				// _webView must already be assigned here, because SetInsetsClicked writes
				// _webView.insets.
				SetInsetsClicked(); // insetsの設定
			}
			return _webView;
		}
	}

	GameObject headerGO { get { return _headerGO ?? (_headerGO = this.FindDeep("Header", true)); } }
	Text headerText { get { return _headerText ?? (_headerText = headerGO.FindDeep("HeaderText").GetComponent<Text>()); } }

	public bool fade { get; set; }
	public int transitionEdge { get; set; }

	void Start () {
		headerGO.SetActive(false);
	}

	public void Show (string url, string headerText = "") {
		this.headerText.text = headerText;

		webView.Load(url);

		App.sceneLoader.ShowHTTPConnectionModal(" 通信中", true);
	}

	public void Hide () {
		webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
		headerGO.SetActive(false);
		Dispose();
	}

	void Load (string url) {
		headerGO.SetActive(true);
		webView.Load(url);
	}

	// UniWebView表示時のinsetsを、画面サイズに依存しないように計算
	public void SetInsetsClicked()
	{
		int screenHeight = UniWebViewHelper.screenHeight;
		Debug.Log("screenHeight:" + screenHeight);

		// Scales an 80-pixel top inset from a 640 reference height; for example, a 1280-pixel
		// screen gives 160.
		int top = (int)(80f * screenHeight / 640);
		int bottom = 0;
		int left = 0;
		int right  = 0;
		_webView.insets = new UniWebViewEdgeInsets(top, left, bottom, right);
	}

	UniWebView CreateWebView () {
		// Reuses any existing scene object named WebView before creating one.
		var obj = GameObject.Find("WebView") ?? new GameObject("WebView");
		obj.transform.SetParent(transform, false);

		var webView = obj.AddComponent<UniWebView>();
		webView.OnLoadComplete += (view, success, errorMessage) => {
			App.sceneLoader.HideHTTPConnectionModal();

			if (success) {
				headerGO.SetActive(true);
				_webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
			} else {
				Debug.logger.LogError("Error", "Loading failed: " + errorMessage);
			}
		};

		webView.OnWebViewShouldClose += (view) => {
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
			headerGO.SetActive(false);
			// Returning false keeps the component, and the close only hides it and the header.
			return false; // don't close the view
		};

		return webView;
	}

	void Dispose(){
		if(_webView==null)return;

		// Destroys only the UniWebView component; its GameObject stays.
		GameObject.DestroyObject (_webView);
		_webView = null;
	}
}
}
