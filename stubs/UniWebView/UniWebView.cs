// Stand-in for the UniWebView plugin (UniWebView, UniWebViewEdgeInsets, UniWebViewHelper): shows no page; a Load completes
// successfully on the next frame; the URLs loaded and shown are recorded in LoadedUrls and ShownUrls for tests.
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public static readonly List<string> LoadedUrls = new List<string>();
	public static readonly List<string> ShownUrls = new List<string>();

	public event LoadCompleteDelegate OnLoadComplete;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public string url;
	bool _loading;

	public void Load(string aUrl)
	{
		url = aUrl;
		LoadedUrls.Add(aUrl);
		Debug.Log("UniWebView load: " + aUrl);
		_loading = true;
	}

	void Update()
	{
		if (!_loading) return;
		_loading = false;
		if (OnLoadComplete != null) OnLoadComplete(this, true, null);
	}

	public void Show(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
		ShownUrls.Add(url);
	}

	public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
	}
}

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public class UniWebViewHelper
{
	public static int screenHeight { get { return Screen.height; } }
}
