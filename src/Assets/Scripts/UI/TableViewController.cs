/*
 * Grid list on a ScrollRect: UpdateContents places one pooled cell per tableData item, row by row
 * with constraintCount cells per row, hides surplus cells and sizes the content to fit. Subclasses
 * set tableData and override the cell size methods, which return 0 here.
 */
using System.Collections.Generic;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>セルの型を決めないリスト (セルは TableViewCell&lt;T&gt;)</summary>
public class TableViewController<T> : TableViewController<T, TableViewCell<T>>
{
}

/// <summary>
/// ScrollRect の Content に tableData の要素ごとのセル (cellBase の複製) を constraintCount 列で並べるリスト
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class TableViewController<T, TCell> : ViewController where TCell : TableViewCell<T>
{
    [SerializeField] private TCell cellBase;            // セルの雛形
    [SerializeField] protected int constraintCount = 1; // 1 行のセル数
    [SerializeField] protected int raneNum = 1;         // 一度に見える行数

    protected List<T> tableData = new List<T>();

    // 作ったセル (使い回す。データより多い分は非表示)
    private readonly List<TCell> cells = new List<TCell>();

    protected virtual float CellWidthAtIndex(int index)
    {
        return 0.0f;
    }

    protected virtual float CellHeightAtIndex(int index)
    {
        return 0.0f;
    }

    /// <summary>
    /// tableData をセルに反映し、Content の高さを合わせる。fixPos が false ならスクロール位置を先頭に戻す
    /// </summary>
    protected void UpdateContents(bool fixPos = true)
    {
        var scrollRect = GetComponent<ScrollRect>();
        // Keeps the template hidden so that only its copies appear as rows.
        cellBase.gameObject.SetActive(false);

        float top = 0.0f, left = 0.0f, rowHeight = 0.0f;
        for (int i = 0; i < tableData.Count; i++)
        {
            // Cells are created only when the pool runs short and are reused on later calls.
            if (i == cells.Count)
            {
                cells.Add(Instantiate(cellBase, scrollRect.content, false));
            }
            // constraintCount must be at least 1. With 3 per row and 128 by 128 cells, items 0, 3
            // and 6 start rows at top 0, 128 and 256, and the content height ends at 256 + 128 =
            // 384.
            if (i % constraintCount == 0)
            {
                top += rowHeight;
                left = rowHeight = 0.0f;
            }

            var cell = cells[i];
            cell.gameObject.SetActive(true);
            cell.DataIndex = i;
            cell.Width = CellWidthAtIndex(i);
            cell.Height = CellHeightAtIndex(i);
            cell.CachedRectTransform.anchoredPosition = new Vector2(left, -top);
            cell.UpdateContent(tableData[i]);

            left += cell.Width;
            rowHeight = System.Math.Max(rowHeight, cell.Height);
        }
        for (int i = tableData.Count; i < cells.Count; i++)
        {
            cells[i].gameObject.SetActive(false);
        }

        var content = scrollRect.content;
        content.sizeDelta = new Vector2(content.sizeDelta.x, top + rowHeight);
        if (!fixPos)
        {
            scrollRect.verticalNormalizedPosition = 1.0f;
        }
    }
}
