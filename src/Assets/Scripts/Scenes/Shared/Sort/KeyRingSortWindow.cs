/*
 * Runs the key-ring sort window and holds static helpers that share one persisted setting, the
 * sort type and direction in SortStatus.Instance. Initialize preselects the stored type, and the
 * decide button writes the chosen _sortType back. SetSortText shows that type's label and an arrow
 * for the direction. SortAcsendingChange flips the direction and saves it, and GetSortedList
 * orders a list by whichever type and direction are stored.
 */
using Jalriren.Core;
using Jalriren.VO;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

namespace Scenes.Shared
{
  public class KeyRingSortWindow : SortBase
  {
    /// <summary>
    /// Indexed directly by the stored sort type, so the entry order must match TYPE: 0 is ID, 1 is
    /// RARITY, 2 is LEVEL.
    /// </summary>
    public static readonly string[] LABEL = { "入手", "レアリティ", "レベル" };
    public enum TYPE
    {
      ID = 0,
      RARITY,
      LEVEL,
    }

    public override void Initialize(System.Action onDecide)
    {
      // Filled before the base call so that _label already holds these labels when base
      // initialization runs.
      _label = LABEL;

      base.Initialize(onDecide);
      SetChoiceButton(SortStatus.Instance.keyRing_sort_type);
    }

    public override void OnClickDecideButton()
    {
      SortStatus.Instance.keyRing_sort_type = this._sortType;
      base.OnClickDecideButton();
    }

    public static void SetSortText(Text sortText, Text ascendingText)
    {
      sortText.text = LABEL[SortStatus.Instance.keyRing_sort_type];

      if (SortStatus.Instance.keyRing_sort_is_ascending)
      {
        ascendingText.text = "▲";
      }
      else
      {
        ascendingText.text = "▼";
      }
    }

    // ソート
    public static void SortAcsendingChange()
    {
      bool newisAscending = !SortStatus.Instance.keyRing_sort_is_ascending;

      SortStatus.Instance.keyRing_sort_is_ascending = newisAscending;
      SortStatus.Instance.Save();
    }

    /// <summary>
    /// Each known type returns a new list. A stored type outside the switch returns the same list
    /// instance unsorted. Ties are always broken by key_ring_code ascending, whatever the
    /// direction. For example, descending levels 3 (code 9), 5, 3 (code 2) give 5, then code 2,
    /// then code 9.
    /// </summary>
    public static List<KeyRingVO> GetSortedList(List<KeyRingVO> keyRingVO)
    {
      List<KeyRingVO> sortedKeyRingList = keyRingVO;
      bool isAscending = SortStatus.Instance.keyRing_sort_is_ascending;

      switch (SortStatus.Instance.keyRing_sort_type)
      {
        case (int)TYPE.ID:
          if (isAscending)
          {
            sortedKeyRingList = keyRingVO.OrderBy(a => a.id).ThenBy(a => a.key_ring_code).ToList();
          }
          else
          {
            sortedKeyRingList = keyRingVO.OrderByDescending(a => a.id).ThenBy(a => a.key_ring_code).ToList();
          }
          break;
        case (int)TYPE.LEVEL:
          if (isAscending)
          {
            sortedKeyRingList = keyRingVO.OrderBy(a => a.level).ThenBy(a => a.key_ring_code).ToList();
          }
          else
          {
            sortedKeyRingList = keyRingVO.OrderByDescending(a => a.level).ThenBy(a => a.key_ring_code).ToList();
          }
          break;
        case (int)TYPE.RARITY:
          if (isAscending)
          {
            // Rarity is read through a.master, so every element needs a master.
            sortedKeyRingList = keyRingVO.OrderBy(a => a.master.rarity).ThenBy(a => a.key_ring_code).ToList();
          }
          else
          {
            sortedKeyRingList = keyRingVO.OrderByDescending(a => a.master.rarity).ThenBy(a => a.key_ring_code).ToList();
          }
          break;
      }

      return sortedKeyRingList;
    }
  }
}
