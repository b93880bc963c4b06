using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace ECULogger
{
    /// <summary>
    /// Compares list view items by one column.
    /// </summary>
    class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Index of the column (sub item) compared.
        /// </summary>
        public int SortColumn { get; set; }

        /// <summary>
        /// Ascending or Descending; None compares every item as equal.
        /// </summary>
        public SortOrder Order { get; set; } = SortOrder.None;

        /// <summary>
        /// A click on a column header: ascending by that column, or descending when that column
        /// is already ascending.
        /// </summary>
        public void ClickColumn(int column)
        {
            if (column == SortColumn && Order == SortOrder.Ascending)
            {
                Order = SortOrder.Descending;
            }
            else
            {
                SortColumn = column;
                Order = SortOrder.Ascending;
            }
        }

        /// <summary>
        /// Texts that start with a number ("12", "1.5 Hz") compare by that number when both do,
        /// any other texts compare alphabetically, ignoring case.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None)
                return 0;

            string textx = ColumnText((ListViewItem)x);
            string texty = ColumnText((ListViewItem)y);
            double numberx, numbery;
            int result;
            if (LeadingNumber(textx, out numberx) && LeadingNumber(texty, out numbery))
                result = numberx.CompareTo(numbery);
            else
                result = String.Compare(textx, texty, StringComparison.CurrentCultureIgnoreCase);

            return (Order == SortOrder.Descending) ? -result : result;
        }

        private string ColumnText(ListViewItem item)
        {
            return (SortColumn < item.SubItems.Count) ? item.SubItems[SortColumn].Text : string.Empty;
        }

        // the number before a unit, e.g. 1.5 in "1.5 Hz" (the lists format it in the current culture)
        private static bool LeadingNumber(string text, out double number)
        {
            return double.TryParse(text.Split(' ')[0], NumberStyles.Float, CultureInfo.CurrentCulture, out number);
        }
    }
}
