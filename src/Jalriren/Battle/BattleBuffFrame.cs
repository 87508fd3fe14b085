/*
 * Keeps a list of buff and debuff icons under a parent GameObject and shows them three at a time,
 * paging on a timer. BuffNotify adds or removes an icon depending on whether the buff is starting
 * or ending. Buffs that FindSameIcon treats as the same effect share one icon, and every change
 * jumps back to the first page. The owner polls Update, which moves to the next page once the
 * elapsed timer value reaches CHANGE_BUFF_INTERVAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalriren.Util;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle
{
	public class BattleBuffFrame
	{
        private GameObject _buffIconParent;
        private BuffIconAsset _buffIconAsset;

        private List<BattleBuffIcon> _buffIconList;
        private int currentShowIndex = 0;
        private const int CHANGE_BUFF_INTERVAL = 1000;     // アバター切り替え（バフ/デバフ）インターバル(msec)
        private int buffStartTimer = 0;
        private int buffChangeTimer = 0;
        private int debuffStartTimer = 0;
        private int debuffChangeTimer = 0;
        
        /// <summary>
        /// Icons are built through buffIconAsset and parented to iconParentGO; the list starts
        /// empty.
        /// </summary>
        public BattleBuffFrame(BuffIconAsset buffIconAsset, GameObject iconParentGO)
        {
            _buffIconAsset = buffIconAsset;
            _buffIconParent = iconParentGO;
            _buffIconList = new List<BattleBuffIcon>();
        }

        public List<BattleBuffIcon> buffIconList { get { return _buffIconList; } }

        public GameObject buffIconParent { get { return _buffIconParent; } }

        /// <summary>
        /// Clear runs before the list is set to null, so the icon GameObjects are destroyed first.
        /// The frame is not meant to be used again afterwards.
        /// </summary>
        public void Dispose()
        {
            _buffIconAsset = null;
            Clear();
            _buffIconList = null;
            _buffIconParent = null;
        }

        public void Clear()
        {
            foreach (var icon in _buffIconList)
            {
                // Destroying the GameObject also destroys the BattleBuffIcon component still
                // referenced by the list.
                GameObject.Destroy(icon.gameObject);
            }
            if (_buffIconList != null && _buffIconList.Count > 0)
            {
                _buffIconList.Clear();
            }
        }

        public void BuffNotify(Jalriren.Battle.BattleInfo.Buff buff)
        {
            if (buff.start)
            {
                BuffStart(buff);
            }
            else
            {
                BuffEnd(buff);
            }
        }

        public void Restart()
        {
            ShowIndexBuff(0);
        }

        public void Update()
        {
            UpdateBuffIcon();
        }

        private void UpdateBuffIcon()
        {
            // A zero start timer means no paging period has begun yet, so the first call only
            // records the time.
            if (buffStartTimer == 0)
            {
                buffStartTimer = Utils.GetTimer();
            }
            else
            {
                buffChangeTimer = Utils.GetTimer() - buffStartTimer;
                if (buffChangeTimer >= CHANGE_BUFF_INTERVAL)
                {
                    buffStartTimer = Utils.GetTimer();
                    buffChangeTimer = 0;
                    // Number of three-icon pages, always at least one. For example, 7 icons give 1
                    // + 6/3 = 3 pages and 3 icons give 1. With 0 icons the result is 1 + (-1)/3 =
                    // 1, because integer division truncates toward zero, so the modulo below never
                    // divides by zero.
                    int length = 1 + (_buffIconList.Count - 1) / 3;
                    ShowIndexBuff((currentShowIndex + 1) % length);
                }
            }
        }

        /// <summary>
        /// Hides every icon, then shows those that exist from index*3 to index*3+2. For example,
        /// page 1 with 4 icons shows only the fourth.
        /// </summary>
        void ShowIndexBuff(int index)
        {
            currentShowIndex = index;
            for (var i=0; i < _buffIconList.Count; i++)
            {
                _buffIconList[i].gameObject.SetActive(false);
            }
            for (var i = index * 3; i < index * 3 + 3; i++)
            {
                if (i >= _buffIconList.Count)
                {
                    break;
                }
                _buffIconList[i].gameObject.SetActive(true);
            }
        }

        void BuffStart(Jalriren.Battle.BattleInfo.Buff buff)
        {
            AddBuffIcon(_buffIconList, _buffIconParent, buff);
            // Restart returns to page 0 but leaves the timer untouched, so the next page change
            // still comes when the current interval runs out.
            Restart();
        }

		void AddBuffIcon(List<BattleBuffIcon> iconList, GameObject parentGO, Jalriren.Battle.BattleInfo.Buff buff)
        {
            // すでに同じ効果のアイコンが存在していたら 効果値だけ更新して終了
            BattleBuffIcon sameIcon = this.FindSameIcon(iconList, buff);
            if (sameIcon != null)
            {
                // Only the displayed value changes. The icon keeps the Buff it was built with, so
                // later matches still use its original attr.
                sameIcon.UpdateBuffValue(buff.value);
                return;
            }

            BattleBuffIcon icon = _buffIconAsset.BuildBattleBuffIcon(buff);
            iconList.Add(icon);
            // Passing false keeps the icon's local transform instead of preserving its world
            // position when it is reparented.
            icon.transform.SetParent(parentGO.transform, false);
        }

        void BuffEnd(Jalriren.Battle.BattleInfo.Buff buff)
        {
            RemoveBuffIcon(_buffIconList, buff);
            Restart();
        }

        void RemoveBuffIcon(List<BattleBuffIcon> iconList, Jalriren.Battle.BattleInfo.Buff buff)
        {
            // アイコンが存在していなければ終了
            BattleBuffIcon sameIcon = this.FindSameIcon(iconList, buff);
            if (sameIcon == null)
            {
                return;
            }
            // Removes the first matching icon, so the end of any attr in a group removes that
            // group's single icon.
            iconList.Remove(sameIcon);
            GameObject.Destroy(sameIcon.gameObject);
        }

        BattleBuffIcon FindSameIcon(List<BattleBuffIcon> iconList, Jalriren.Battle.BattleInfo.Buff buff)
        {
            // 攻撃力・防御力・命中回避力 は最上位の効果1つだけ表示させる
            if (buff.ability_kind == 2 || buff.ability_kind == 10)
            {
                // For these kinds, attrs 1–3 share one icon, and attrs 10, 11, 12, 20 and 21 share
                // another. For example, an existing kind 2 attr 1 icon matches a new kind 2 attr 3
                // buff. Any other attr under these kinds falls through to the exact match below.
                switch (buff.attr)
                {
                    case 1:
                    case 2:
                    case 3:
                        return iconList.FirstOrDefault((icon) =>
                        {
                            return icon.buff.ability_kind == buff.ability_kind &&
                                (icon.buff.attr == 1 || icon.buff.attr == 2 || icon.buff.attr == 3);
                        });
                    case 10:
                    case 11:
                    case 12:
                    case 20:
                    case 21:
                        return iconList.FirstOrDefault((icon) =>
                        {
                            return icon.buff.ability_kind == buff.ability_kind &&
                                (icon.buff.attr == 10 || icon.buff.attr == 11 ||
                                    icon.buff.attr == 12 ||
                                    icon.buff.attr == 20 ||
                                    icon.buff.attr == 21);
                        });
                }
            }
            // Default match is the same ability_kind and the same attr. The buff/debuff flag is
            // not compared in any branch.
            return iconList.FirstOrDefault((icon) =>
            {
                return icon.buff.ability_kind == buff.ability_kind && icon.buff.attr == buff.attr;
            });
        }
	}
}
