// Stand-in for the Prinovio list view: rows from a data source, laid out in its ScrollRect's content.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Prinovio
{
	/// <summary>
	/// A vertical list that holds cells only for the rows in view. Rows are stacked from the top
	/// of the ScrollRect's content, which is made as high as all rows together; a cell that
	/// scrolls out of view goes back to a pool that GetReusableCell hands out again.
	/// Nothing lays out the screen here, so the view is taken to be as high as the screen.
	/// </summary>
	public class TableView : MonoBehaviour
	{
		private ITableViewDataSource m_dataSource;
		private bool m_requiresReload;
		private float[] m_rowTops = new float[1];
		private Range m_visibleRows = new Range(0, 0);
		private readonly Dictionary<int, TableViewCell> m_visibleCells = new Dictionary<int, TableViewCell>();
		private readonly Dictionary<string, Stack<TableViewCell>> m_reusableCells = new Dictionary<string, Stack<TableViewCell>>();

		/// <summary>
		/// A new data source is read on the view's next frame, so it can finish setting its data
		/// first.
		/// </summary>
		public ITableViewDataSource dataSource
		{
			get { return m_dataSource; }
			set
			{
				m_dataSource = value;
				m_requiresReload = true;
			}
		}

		/// <summary>
		/// Scroll offset from the top of the list in the view's units; below 0 when the list is
		/// pulled down past its top. Kept in the ScrollRect's verticalNormalizedPosition (1 = top).
		/// </summary>
		public float scrollY
		{
			get { return (1f - ScrollRect.verticalNormalizedPosition) * ScrollableHeight; }
			set
			{
				if (ScrollableHeight > 0f)
				{
					ScrollRect.verticalNormalizedPosition = 1f - value / ScrollableHeight;
				}
			}
		}

		/// <summary>
		/// Asks the data source for the rows again and rebuilds the cells in view, before it
		/// returns.
		/// </summary>
		public void ReloadData()
		{
			m_requiresReload = false;
			foreach (TableViewCell cell in m_visibleCells.Values)
			{
				Release(cell);
			}
			m_visibleCells.Clear();
			m_visibleRows = new Range(0, 0);

			int rows = m_dataSource == null ? 0 : m_dataSource.GetNumberOfRowsForTableView(this);
			m_rowTops = new float[rows + 1];
			for (int row = 0; row < rows; row++)
			{
				m_rowTops[row + 1] = m_rowTops[row] + m_dataSource.GetHeightForRowInTableView(this, row);
			}
			RectTransform content = ScrollRect.content;
			content.sizeDelta = new Vector2(content.sizeDelta.x, m_rowTops[rows]);
			ShowVisibleRows();
		}

		/// <summary>
		/// A pooled cell of that kind, or null when the data source has to make one.
		/// </summary>
		public TableViewCell GetReusableCell(string reuseIdentifier)
		{
			Stack<TableViewCell> pool;
			while (m_reusableCells.TryGetValue(reuseIdentifier, out pool) && pool.Count > 0)
			{
				TableViewCell cell = pool.Pop();
				if (cell != null)
				{
					cell.gameObject.SetActive(true);
					return cell;
				}
			}
			return null;
		}

		/// <summary>
		/// The cell showing that row, or null when the row is out of view.
		/// </summary>
		public TableViewCell GetCellAtRow(int row)
		{
			TableViewCell cell;
			return m_visibleCells.TryGetValue(row, out cell) ? cell : null;
		}

		private void Update()
		{
			if (m_requiresReload)
			{
				ReloadData();
			}
			else
			{
				Range wanted = RowsInView();
				if (wanted.from != m_visibleRows.from || wanted.count != m_visibleRows.count)
				{
					ShowVisibleRows();
				}
			}
		}

		private ScrollRect ScrollRect
		{
			get { return GetComponent<ScrollRect>(); }
		}

		private float ViewHeight
		{
			get { return Screen.height; }
		}

		private float ScrollableHeight
		{
			get { return Mathf.Max(0f, m_rowTops[m_rowTops.Length - 1] - ViewHeight); }
		}

		private Range RowsInView()
		{
			int rows = m_rowTops.Length - 1;
			float top = scrollY;
			float bottom = top + ViewHeight;
			int first = 0;
			while (first < rows && m_rowTops[first + 1] <= top)
			{
				first++;
			}
			int end = first;
			while (end < rows && m_rowTops[end] < bottom)
			{
				end++;
			}
			return new Range(first, end - first);
		}

		private void ShowVisibleRows()
		{
			Range wanted = RowsInView();
			foreach (int row in m_visibleCells.Keys.ToList())
			{
				if (!wanted.Contains(row))
				{
					Release(m_visibleCells[row]);
					m_visibleCells.Remove(row);
				}
			}
			m_visibleRows = wanted;
			if (wanted.count == 0)
			{
				return;
			}

			RectTransform content = ScrollRect.content;
			for (int row = wanted.from; row <= wanted.Last(); row++)
			{
				TableViewCell cell;
				if (!m_visibleCells.TryGetValue(row, out cell))
				{
					cell = m_dataSource.GetCellForRowInTableView(this, row);
					m_visibleCells[row] = cell;
					cell.transform.SetParent(content, false);
					cell.gameObject.SetActive(true);
					RectTransform rt = cell.GetComponent<RectTransform>();
					rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -m_rowTops[row]);
					rt.sizeDelta = new Vector2(rt.sizeDelta.x, m_rowTops[row + 1] - m_rowTops[row]);
				}
				// Children follow row order, top row first.
				cell.transform.SetAsLastSibling();
			}
		}

		private void Release(TableViewCell cell)
		{
			if (cell == null)
			{
				return;
			}
			cell.gameObject.SetActive(false);
			Stack<TableViewCell> pool;
			if (!m_reusableCells.TryGetValue(cell.reuseIdentifier, out pool))
			{
				pool = new Stack<TableViewCell>();
				m_reusableCells[cell.reuseIdentifier] = pool;
			}
			pool.Push(cell);
		}
	}
}
