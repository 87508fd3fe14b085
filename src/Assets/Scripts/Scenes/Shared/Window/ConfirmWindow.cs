/*
 * Runs a confirmation dialog built from a prefab. Build instantiates it and calls Initialize,
 * which sets the texts, appends the confirm callback and keeps the window sized to its message.
 * The close button and a modal click both run the callback and then start the closing animation,
 * and Dispose resets the callback and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Jalriren.SceneController
{
  public class ConfirmWindow : WindowBase
  {
    private Button _closeButton;

    /// <summary>
    /// Minimum window size, and the padding added to the message size.
    /// </summary>
    private int _minX = 432;
    private int _minY = 320;
    private int _difX = 100;
    private int _difY = 256;

    /// <summary>
    /// Starts as an empty delegate, so the append in Initialize always has a target.
    /// </summary>
    protected System.Action onConfirmClick = () => { };

    #region PROPS
    public override WindowBase.WindowType windowType { get { return WindowType.Confirm; } }

    Button closeButton
    {
      get
      {
        if (_closeButton == null)
        {
          _closeButton = this.FindDeep("CloseButton", true).GetComponent<Button>();
        }

        return _closeButton;
      }
    }

    RectTransform rootRT { get { return this.transform as RectTransform; } }

    public override System.Action onClickModal
    {
      get
      {
        // Unlike the close button, this path does not check the mode before running the callback.
        return () =>
        {
          if (onConfirmClick != null) onConfirmClick();
          AnimationClose();
        };
      }
    }
    #endregion

    protected override void Awake()
    {
      base.Awake();

      closeButton.onClick.AddListener(() =>
      {
        // Clicks are ignored unless the mode is Opened.
        if (mode != Mode.Opened) return;  // 開いていない時は無視

        if (onConfirmClick != null) onConfirmClick();
        AnimationClose();
      });
    }

    public static ConfirmWindow Build(string title, string message, System.Action onConfirm = null)
    {
      GameObject obj = GameObject.Instantiate(WindowManager.confirmWindowPrefab);
      ConfirmWindow confirmWindowScript = obj.GetComponent<ConfirmWindow>();

      confirmWindowScript.Initialize(title, message, onConfirm);

      return confirmWindowScript;
    }

    public void Initialize(string titleStr, string mainStr, System.Action onConfirmClick = null)
    {
      this.titleText = titleStr;
      this.mainText = mainStr;

      this.onConfirmClick += onConfirmClick;

      RectTransform messageGO = this.FindDeep("MainText", true).transform as RectTransform;
      RectTransform rootRT = this.transform as RectTransform;

      // リサイズ
      messageGO.ObserveEveryValueChanged(a => a.sizeDelta).Subscribe(sizeDelta =>
      {
        // Re-runs each time the message's sizeDelta changes. For example, a 300x100 message gives
        // 400x356, and the width is raised to the 432 minimum.
        float height = sizeDelta.y + _difY;
        float width = sizeDelta.x + _difX;

        if (height < _minY)
        {
          height = _minY;
        }

        if (width < _minX)
        {
          width = _minX;
        }

        rootRT.sizeDelta = new Vector2(width, height);
      });
    }

    protected override void Dispose()
    {
      // Reset to an empty delegate, so callbacks appended in Initialize cannot fire after
      // disposal.
      onConfirmClick = () => { };
      
      base.Dispose();
      Destroy(this.gameObject);
      return;
    }
  }
}
