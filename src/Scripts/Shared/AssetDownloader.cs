/*
 * Holds download counters for a progress display and provides static helpers for loading asset
 * bundles. LoadAssetBundlesAsyncInternal is a coroutine that starts one load per bundle name and
 * polls every frame until all finish, retrying failed loads through AssetBundleManager. It then
 * copies each loaded asset into the caller's dictionary and unloads its bundle. After 30 seconds
 * without finishing it reports the pending loads, and after three frames with errors it gives up.
 * Both cases reset the loader and show one error window, guarded by
 * App.core.isCancelLoadAssetBundle, whose button returns to the title.
 */
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.SceneController
{
    // メモ：not MonoBehaviour
    public class AssetDownloader
    {
        /// <summary>
        /// Fixed at construction; when set, path reports a fixed status text instead of an asset
        /// path.
        /// </summary>
        private readonly bool _skipDownload;

        private string _path = string.Empty;
        private int _loadedAssetBundleCount;
        private int _maxAssetBundleCount;
        private float _fileCheckProgress;

        public AssetDownloader(bool skipDownload, bool enableChecker)
        {
            _skipDownload = skipDownload;

            if (skipDownload)
            {
                _path = "スキップします";
            }
            else
            {
                _path = string.Empty;
            }
        }

        public bool skipDownload
        {
            get { return _skipDownload; }
        }

        public string path
        {
            get { return _path; }
        }

        public int loadedAssetBundleCount
        {
            get { return _loadedAssetBundleCount; }
        }

        public int maxAssetBundleCount
        {
            get { return _maxAssetBundleCount; }
        }

        public float progress
        {
            get
            {
                // An empty total reports 0 rather than dividing by zero.
                if (_maxAssetBundleCount == 0) return 0;
                // Counts the bundle in progress as well: 2 of 4 loaded gives 0.75, and 4 of 4
                // gives 1.25, which is capped to 1.
                float ret = (float)(_loadedAssetBundleCount + 1) / (float)_maxAssetBundleCount;
                if (ret > 1f)
                {
                    ret = 1f;
                }
                return ret;
            }
        }

        public float fileCheckProgress
        {
            get { return _fileCheckProgress; }
        }

        /// <summary>
        /// Clears only the counters; path and fileCheckProgress keep their values.
        /// </summary>
        public void Reset()
        {
            _loadedAssetBundleCount = 0;
            _maxAssetBundleCount = 0;
        }

        /// <summary>
        /// Splits the list by index into consecutive groups of four, keeping the order. Ten names
        /// give groups of 4, 4 and 2, and an empty list gives no groups.
        /// </summary>
        public static List<List<string>> DivideAssetNameList(List<string> loadAssetBundleNameList)
        {
            return loadAssetBundleNameList
                .Select((v, i) => new { v = v, i = i })
                .GroupBy(v => v.i / 4)
                .Select(g => g.Select(v => v.v).ToList())
                .ToList();
        }

        public static System.Collections.IEnumerator LoadAssetBundlesAsyncInternal( List<string> list, Dictionary<string, UnityEngine.Object> outAssets )
        {
            // Two maps are kept in step. The base-typed one is read for the final assets, and the
            // Full-typed one is used for the request, IsDone and error checks while waiting.
            Dictionary<string, AssetBundleLoadAssetOperation> assetBundleNameToOperation = new Dictionary<string, AssetBundleLoadAssetOperation>();

            {
                var assetBundleNameToOperationFull = new Dictionary<string, AssetBundleLoadAssetOperationFull>();

                // assetbundleのload
                foreach(var assetBundleName in list)
                {
                    var op = AssetBundleManager.LoadAssetAsync(assetBundleName);
                    assetBundleNameToOperation.Add(assetBundleName, op);
                    assetBundleNameToOperationFull.Add(assetBundleName, op as AssetBundleLoadAssetOperationFull);
                }
                
                // op処理中にUP
                {
                    var retryCnt = 0;
                    var sec = 0f;

                    while(true) {
                        // Setting sec to 100 makes the 30-second report fire only once; sec keeps
                        // rising from there, so this window never matches again.
                        if( sec > 30 && sec < 99 ) {
                            sec = 100;
                            CreateDebugLog( assetBundleNameToOperationFull );
                        }
                        
                        // 全opのrequestがnullじゃなく
                        if (assetBundleNameToOperationFull.Values.All(op => op.request != null))
                        {
                            // 全opのロードが終了していれば
                            if (assetBundleNameToOperationFull.Values.All(op => op.IsDone()))
                            {
                                Debug.Log("Finished in" + sec);
                                break;
                            }
                        }

                        // Any failed operation triggers a retry of the manager's failed loads.
                        // Each returned operation replaces the old one under its bundle name in
                        // both maps.
                        var errorOperationList = assetBundleNameToOperationFull.Values.Where(op => op.IsError());
                        if (errorOperationList.Any())
                        {
                            var retryOpList = AssetBundleManager.ErrorLoadRetry();
                            foreach( var retryOp in retryOpList )
                            {
                                var retryOpFull = retryOp as AssetBundleLoadAssetOperationFull;
                                assetBundleNameToOperationFull[retryOpFull.assetBundleName] = retryOpFull;
                                assetBundleNameToOperation[retryOpFull.assetBundleName] = retryOpFull;
                            }

                            // The counter rises once for each frame in which errors are seen, so
                            // three such frames end the coroutine.
                            retryCnt++;

                            if( retryCnt >= 3 )
                            {
                                AssetBundleManager.ResetAssetBundleLoader();
                                SceneLoader.Instance.HideHTTPConnectionModal(false);

                                if( !App.core.isCancelLoadAssetBundle )
                                {
                                    App.core.isCancelLoadAssetBundle = true;

                                    var confirmWindow = ConfirmWindow.Build("エラー", "規定回数以上のダウンロードエラーが発生しました。\n通信環境の良い場所で再度試してください。", () => {
                                        //  データロードが失敗したので、タイトルからやり直してもらう。
                                        App.proxy.fayeProxy.ReturnToTitle();
                                    });
                                    WindowManager.OpenWithModal(confirmWindow, true);
                                }

                                // Ending here skips the copy loop, so outAssets gets nothing from
                                // this call.
                                yield break;
                            }
                        }

                        sec += Time.deltaTime;
                        yield return null;
                    }

                    sec = 0;
                }
            }

            foreach (var pair in assetBundleNameToOperation)
            {
                string assetBundleName = pair.Key;
                AssetBundleLoadAssetOperation operation = pair.Value;

                if (operation != null)
                {
                    // Each bundle is unloaded right after its asset is taken. A null asset, or one
                    // whose name is already a key in outAssets, is not added, but its bundle is
                    // still unloaded.
                    UnityEngine.Object asset = operation.GetAsset();
                    if (asset != null && !outAssets.ContainsKey(assetBundleName))
                    {
                        outAssets.Add(assetBundleName, asset);
                    }
                    AssetBundleManager.UnloadAssetBundle(assetBundleName);
                }
                else
                {
                    Debug.logger.LogError("Error", "`operation` is not found!: " + assetBundleName);
                }
            }
        }
        
        /// <summary>
        /// Builds a report of each unfinished bundle: if its request is still null, the result of
        /// its check function; otherwise, its progress. It then appends the manager's download
        /// errors as key=value pairs and sends the report with the current scene name through the
        /// debug proxy.
        /// </summary>
        private static void CreateDebugLog( Dictionary<string, AssetBundleLoadAssetOperationFull> assetBundleNameToOperation)
        {
            var str = string.Empty;

            foreach( var op in assetBundleNameToOperation.Values )
            {
                if( op.request == null || !op.IsDone() )
                {
                    str += op.assetBundleName;
                    if( op.request == null )
                    {
                        str += ": op.request is null. => " + op.checkGetLoadedAssetBundleReturnNullFunc.Invoke() + "\n";
                    }
                    else
                    {
                        str += ": op.IsDone() is false. => progress: " + op.request.progress + ".\n";
                    }
                }
            }

            var downloadingErrors = AssetBundleManager.DownloadingErrors.Select(error => error.Key + "=" + error.Value);
            var downloadingErrorsString = string.Join(", ", downloadingErrors.ToArray());
            Debug.logger.LogError("Error", downloadingErrorsString);
            str += downloadingErrorsString;

            App.proxy.debugProxy.CreateDebugLog( str , SceneLoader.Instance.currentSceneName);
            
            // As at the retry limit, it then resets the loader, hides the connection modal, and
            // opens the error window only if no earlier failure has set isCancelLoadAssetBundle.
            AssetBundleManager.ResetAssetBundleLoader();
            SceneLoader.Instance.HideHTTPConnectionModal(false);

            if( !App.core.isCancelLoadAssetBundle )
            {
                App.core.isCancelLoadAssetBundle = true;

                var confirmWindow = ConfirmWindow.Build("エラー", "ダウンロード処理で問題が発生しました。通信環境の良い場所で再度試してください。\n\n\n※何回もこのエラーが出る場合はお手数ですが、\n以下の手順でアプリを再ダウンロードしてください。\n\n1.タイトル画面の「引き継ぎ」ボタンを押して、機種変更コードを発行\n2. 発行した機種変更コードとパスワードをスクリーンショットなどで保管\n3. アプリをアンインストールし、「ひねもす式姫」をインストール\n4.「引き継ぎ」ボタンより、手順2で発行した機種変更コードとパスワードを入力\n\n※アプリのアンインストールを行った時点でプレイヤー情報が消失してしまうため、\n必ず引き継ぎコードの発行とその保管を行うようご注意ください。", () => {
                    //  データロードが失敗したので、タイトルからやり直してもらう。
                    App.proxy.fayeProxy.ReturnToTitle();
                });
                WindowManager.OpenWithModal(confirmWindow, true);
            }
        }
    }
}
