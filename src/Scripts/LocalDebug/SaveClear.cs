/*
 * Debug buttons that erase saved preferences. One removes a single PlayerPrefs key immediately;
 * the other deletes every PlayerPrefs entry only after the user confirms in a yes/no window.
 */
using Jalriren.SceneController;
using UnityEngine;

namespace Jalriren.LocalDebug
{
    public class SaveClear : MonoBehaviour
    {
        public void ClearSave() {
            PlayerPrefs.DeleteKey("Jalriren.Battle.Solo.SaveData");
            Debug.logger.Log("Save Cleared");
        }
        public void ClearAllSaveData()
        {
            WindowManager.OpenWithModal(YesNoWindow.Build("！！！　注意　！！！", "ローカルに保存してあるAssetBundle以外の全てのデータを削除します。\n・各種音量設定\n・遠征途中のセーブデータ\n・スキルのセット場所\n\n\n本当によろしいですか？", () =>
            {
                PlayerPrefs.DeleteAll();
                Debug.logger.Log("Save Cleared");
            }));
        }
    }
}
