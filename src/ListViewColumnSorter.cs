using System;
using System.Collections;
using System.Windows.Forms;

namespace ECULogger
{
    /// <summary>
    /// Compares list view items by one column.
    /// </summary>
    class ListViewColumnSorter : IComparer
    {
        public int Compare(object x, object y) { throw new NotImplementedException("issue 3"); }
    }
}
