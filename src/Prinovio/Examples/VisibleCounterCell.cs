/*
 * A table cell that shows its row label and counts, in its second text field, how many times it
 * has been reported visible since this instance was created.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinovio.Examples
{
	public class VisibleCounterCell : TableViewCell
	{
		public Text m_rowNumberText;
		public Text m_visibleCountText;

		private int m_numTimesBecameVisible = 0;


		public void SetRowNumber(int rowNumber)
		{
			m_rowNumberText.text = "Row " + rowNumber.ToString();
		}


		public void NotifyBecameVisible()
		{
			m_numTimesBecameVisible++;
			m_visibleCountText.text = "# rows this cell showed : " + m_numTimesBecameVisible.ToString();
		}
	}
}
