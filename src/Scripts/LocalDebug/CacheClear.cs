/*
 * Asks for confirmation in a yes/no window. In the confirmation callback it instantiates the
 * cache-clearing progress window from the serialized prefab and opens it modally.
 */
using Jalriren.SceneController;
using UnityEngine;

namespace Jalriren.LocalDebug
{
    public class CacheClear : MonoBehaviour
    {
        [SerializeField] private GameObject _nowCacheClearingWindowPrefab;

        public void ClearCache() {
            YesNoWindow window = YesNoWindow.Build("キャッシュクリア", "追加ダウンロードしたキャッシュデータを全消去します。\nよろしいですか？\n\n※消去中は画面が止まった状態になります。また、5分以上時間がかかる場合があります。", () => {
                // The prefab must carry a NowCacheClearingWindow component; otherwise GetComponent
                // returns null.
                NowCacheClearingWindow nowCacheClearingWindow = Instantiate(_nowCacheClearingWindowPrefab).GetComponent<NowCacheClearingWindow>();
                WindowManager.OpenWithModal(nowCacheClearingWindow);
            });
            WindowManager.OpenWithModal(window);
        }
    }
}
