/*
 * Chooses tips for loading screens from the tip list held by MasterVO.Instance, using an empty
 * list when that list is null. Pick draws from text-only tips, which are those with an empty
 * image_path. NextDownloadImagePath picks an image path and stores it in _downloadImagePath.
 * GetImageTipsVO then looks that stored path up in the list, so NextDownloadImagePath must run
 * first for the lookup to find the chosen tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController {
    /// <summary>
    /// ロードのTips表示を管理しているクラス
    /// </summary>
    public class Tips {
        private string _downloadImagePath = string.Empty;

        private List<TipsVO> tipsVOList {
            get { return MasterVO.Instance.TipsVOs ?? new List<TipsVO>(); }
        }

        public string downloadImagePath {
            get { return _downloadImagePath; }
        }

        /// <summary>
        /// とりあえずランダムに拾う
        /// </summary>
        /// <returns></returns>
        public TipsVO Pick() {
		    var availableVOs = tipsVOList.Where (vo => vo.image_path == string.Empty);

		    if (!availableVOs.Any()) {
			    var tip = new TipsVO ();
			    tip.content = "心躍るような楽しそうな説明/画像。";

			    return tip;
		    }

		    // The upper bound of Next is exclusive, so with 3 candidates the index is 0, 1 or 2.
		    int index = new System.Random ().Next (0, availableVOs.Count ());

		    return availableVOs.ElementAtOrDefault (index);
        }

        /// <summary>
        /// 次にダウンロードしてほしいTIPSをチョイスしてくれるよーん
        /// (実装)
        /// デイリートピックスを５０％
        /// ティップスを５０％
        /// ランダムで決まったリストの中からランダムでひとつ選んでくれる
        /// </summary>
        /// <returns></returns>
        public string NextDownloadImagePath() {
			List<TipsVO> list;
		    // With int arguments Range never returns the upper bound, so it yields 0 to 9. Values
		    // 0 to 4 pick daily topics, which gives an even 50/50 split.
		    if (UnityEngine.Random.Range (0, 10) < 5) {
			    list = tipsVOList.Where (vo => vo.kind == TipsVO.Kind.DailyTopics).ToList();
		    } else {
			    list = tipsVOList.Where (vo => vo.kind == TipsVO.Kind.Tips).ToList();
		    }

		    // 存在するのか
		    if (!list.Any ()) {
			    // Storing the empty path means a later GetImageTipsVO call matches the first
			    // text-only tip, or returns null if there is none.
			    _downloadImagePath = String.Empty;
			    return _downloadImagePath;
		    }

		    int index = new System.Random ().Next (0, list.Count ());
		    _downloadImagePath = list.ElementAtOrDefault (index).image_path;

		    return _downloadImagePath;
	    }

        /// <summary>
        /// ダウンロードした画像に対応するデータを取り出す
        /// </summary>
        public TipsVO GetImageTipsVO() {
		    return tipsVOList.FirstOrDefault (vo => vo.image_path == _downloadImagePath);
	    }
    }
}
