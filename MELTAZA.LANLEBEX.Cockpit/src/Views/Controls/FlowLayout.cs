/*
 * Lays out child views in a grid with a fixed number of equal-width columns, filling each row left
 * to right before starting the next. Changing FlowColumnCount rebuilds the column definitions.
 * Adding a child places it in the cell after the last one and adds an auto-height row when a new
 * row begins. Removing a child moves every remaining child back into consecutive cells and trims
 * one trailing row if it is no longer needed.
 */
using System;

using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    /// <summary>
    /// A layout for placing Views in Rows of n number of columns, called flow columns.
    /// </summary>
    public class FlowLayout : Grid
    {
        private const int DEFAULT_FLOW_COLUMN_COUNT = 3;
        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create("FlowColumnCount", typeof(Int32), typeof(FlowLayout), DEFAULT_FLOW_COLUMN_COUNT);
        /// <summary>
        /// Gets or sets how many columns are generated which Views are then place in.
        /// Controls how many Views are in each row.
        /// </summary>
        public Int32 FlowColumnCount
        {
            get { return (Int32)GetValue(FlowColumnCountProperty); }
            set { SetValue(FlowColumnCountProperty, value); }
        }

        public FlowLayout()
            : base()
        {
            GenerateColumns();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == FlowColumnCountProperty.PropertyName)
            {
                GenerateColumns();
            }
        }

        private void GenerateColumns()
        {
            // Columns are rebuilt only when the count differs, and children keep the row and
            // column they already have.
            if (FlowColumnCount != ColumnDefinitions.Count)
            {
                ColumnDefinitions.Clear();
                for (int i = 0; i < FlowColumnCount; i++)
                {
                    ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
                }
            }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // The base call has already counted the new child. With 3 columns, the 4th child gives
            // row 1 and column 1, so row becomes 2, giving cell (1, 0). The 3rd child gives column
            // 0, which becomes 3, giving cell (0, 2).
            int row = Children.Count / FlowColumnCount;
            int column = Children.Count % FlowColumnCount;
            if (column == 0)
            {
                column = FlowColumnCount;
            }
            else
            {
                row++;
            }
            int rowIndex = row - 1;
            // Each new child moves forward by at most one row, so adding one row is enough.
            if (row > RowDefinitions.Count)
            {
                RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }
            SetRow(child, rowIndex);
            SetColumn(child, column - 1);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            // Repack the remaining children so no gap is left behind.
            for (int i = 0; i < Children.Count; i++)
            {
                SetRow(Children[i], i / FlowColumnCount);
                SetColumn(Children[i], i % FlowColumnCount);
            }
            // This rounds up, so 4 children in 3 columns need 2 rows.
            int row = Children.Count / FlowColumnCount;
            if (Children.Count % FlowColumnCount != 0)
            {
                row++;
            }
            if (row < RowDefinitions.Count)
            {
                // At most one row is dropped, which matches removing a single child.
                RowDefinitions.RemoveAt(RowDefinitions.Count - 1);
            }
        }
    }
}
