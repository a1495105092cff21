/*
 * Every visible child is measured without limits, and the largest width and largest height found
 * become one cell size shared by all. GetLayoutData derives the columns from the available width
 * and the rows from the visible count. OnMeasure requests exactly that grid, and LayoutChildren
 * fills it row by row, left to right, in Children order. Hidden children take no cell.
 */
using System;
using Xamarin.Forms;

namespace Eldadex
{
    /// <summary>
    /// Lays its visible children out in rows of equal cells, as many to a row as the width holds.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        LayoutData GetLayoutData(double width, double height)
        {
            int visibleChildCount = 0;
            Size cellSize = new Size();
            foreach (View child in Children)
            {
                if (!child.IsVisible)
                    continue;
                visibleChildCount++;
                SizeRequest request = child.Measure(double.PositiveInfinity, double.PositiveInfinity);
                cellSize = new Size(Math.Max(cellSize.Width, request.Request.Width), Math.Max(cellSize.Height, request.Request.Height));
            }
            if (visibleChildCount == 0)
                return new LayoutData();
            // Infinite width, or cells with no width, put every child in one row; otherwise as
            // many whole cells as fit, at least one: width 300 with 70-wide cells gives (int)4.28
            // = 4.
            int columns = double.IsPositiveInfinity(width) || cellSize.Width <= 0 ? visibleChildCount : Math.Max(1, (int)(width / cellSize.Width));
            columns = Math.Min(columns, visibleChildCount);
            // Ceiling division: 5 children in 4 columns give (5 + 3) / 4 = 2 rows.
            int rows = (visibleChildCount + columns - 1) / columns;
            return new LayoutData(visibleChildCount, cellSize, rows, columns);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            LayoutData layoutData = GetLayoutData(widthConstraint, heightConstraint);
            return new SizeRequest(new Size(layoutData.CellSize.Width * layoutData.Columns, layoutData.CellSize.Height * layoutData.Rows));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            LayoutData layoutData = GetLayoutData(width, height);
            if (layoutData.VisibleChildCount == 0)
                return;
            int index = 0;
            foreach (View child in Children)
            {
                if (!child.IsVisible)
                    continue;
                // index counts visible children only; with 4 columns the sixth visible child
                // (index 5) lands in column 1 of row 1.
                double left = x + index % layoutData.Columns * layoutData.CellSize.Width;
                double top = y + index / layoutData.Columns * layoutData.CellSize.Height;
                LayoutChildIntoBoundingRegion(child, new Rectangle(left, top, layoutData.CellSize.Width, layoutData.CellSize.Height));
                index++;
            }
        }
    }
}
