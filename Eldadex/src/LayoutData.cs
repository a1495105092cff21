/*
 * Carries the results of a grid layout pass as one value: how many children are visible, each
 * cell's size, and the row and column counts.
 */
using Xamarin.Forms;

namespace Eldadex
{
    internal struct LayoutData { public int VisibleChildCount { get; private set; } public Size CellSize { get; private set; } public int Rows { get; private set; } public int Columns { get; private set; }
        /// <summary>
        /// Chaining to this() zero-fills the struct first, so the auto-property setters may be
        /// called in the constructor.
        /// </summary>
        public LayoutData(int visibleChildCount, Size cellSize, int rows, int columns) : this()
        {
            this.VisibleChildCount = visibleChildCount;
            this.CellSize = cellSize;
            this.Rows = rows;
            this.Columns=columns;
            
        }
    }
}
