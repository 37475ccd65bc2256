/*
 * Backs a two-column, read-only result grid with a DataTable. The constructor adds Index,
 * Attribute and Value columns and adds one row per ResultRow in array order. It then styles the
 * given DataGridView, adds grid columns for Attribute and Value only, and binds the grid to the
 * table. Subclasses write values by key through SetValue, which finds the key's position in the
 * rows array and changes that row's Value cell. The sizing helpers let the owner align several
 * tables to one attribute width.
 */
using BelnoRo.Core;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Pairs a row key with the label shown in the Attribute column.
    /// </summary>
    internal struct ResultRow<T>
    {
        public ResultRow(T row, string name) : this()
        {
            Row = row;
            Name = name;
        }

        public T Row { get; private set; }
        public string Name { get; private set; }
    }

    internal abstract class ResultDataTable<T> : DataTable, IResultDataTable
    {
        /// <summary>
        /// Fixed room reserved for the Value column when SetAppropriateSize computes the grid
        /// width.
        /// </summary>
        private const int MinimumValueColumnWidth = 180;

        private const string ResultTableColumnIndex = "Index";
        private const string ResultTableColumnAttribute = "Attribute";
        private const string ResultTableColumnValue = "Value";

        protected const string ResetValue = "-";

        private DataGridViewTextBoxColumn _attributeColumn;
        private DataGridViewTextBoxColumn _valueColumn;
        private DataGridView _dataGridView;
        private ResultRow<T>[] _rows;

        public ResultDataTable(string tableName, ResultRow<T>[] rows, DataGridView dataGridView)
            : base(tableName)
        {
            Columns.Add(ResultTableColumnIndex, typeof(int));
            Columns.Add(ResultTableColumnAttribute, typeof(string));
            Columns.Add(ResultTableColumnValue, typeof(string));

            InitializeRows(rows);
            InitializeDataGridView(dataGridView);
            Bind();
        }

        private void InitializeRows(ResultRow<T>[] rows)
        {
            _rows = rows;
            foreach (var row in _rows)
            {
                AddRow(row.Row, row.Name);
            }
        }

        private void AddRow(T row, string name)
        {
            // The placeholder stays until ResetData or SetValue replaces it.
            Rows.Add(row, name, "Not initialized by ResultCleared");
        }
        
        private void InitializeDataGridView(DataGridView dataGridView)
        {
            _dataGridView = dataGridView;
            SetDataGridViewDefaults();
            AddAttributeColumn();
            AddValueColumn();
        }

        private void SetDataGridViewDefaults()
        {
            // Without this, the bound grid would also generate a column for Index; only the two
            // columns added below are shown.
            _dataGridView.AutoGenerateColumns = false;
            // A disabled grid takes no selection or editing input.
            _dataGridView.Enabled = false;
            _dataGridView.GridColor = JalmetecColors.Blue;
            _dataGridView.ColumnHeadersDefaultCellStyle.BackColor = JalmetecColors.LightOrange0;
            _dataGridView.DefaultCellStyle.SelectionBackColor = JalmetecColors.LightOrange2;
            _dataGridView.DefaultCellStyle.BackColor = JalmetecColors.LightOrange2;
        }

        private void AddAttributeColumn()
        {
            _attributeColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = ResultTableColumnAttribute,
                ValueType = typeof(string),
                ReadOnly = true,
                Resizable = DataGridViewTriState.False,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            _dataGridView.Columns.Add(_attributeColumn);
        }

        private void AddValueColumn()
        {
            // Fill makes this column take whatever width the attribute column leaves.
            _valueColumn = new DataGridViewTextBoxColumn
            {
                DataPropertyName = ResultTableColumnValue,
                ValueType = typeof(string),
                ReadOnly = true,
                Resizable = DataGridViewTriState.False,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            };
            _dataGridView.Columns.Add(_valueColumn);
        }

        private void Bind()
        {
            _dataGridView.DataSource = this;
        }

        /// <summary>
        /// Width the attribute column needs: the larger of the column's own preferred width and the
        /// widest cell's. DefaultIfEmpty yields 0 when the grid has no rows.
        /// </summary>
        public int GetBiggestColumnSize()
        {
            // Mono answers GetPreferredWidth with a few pixels; the widest cell's preferred width is
            // what Windows answers.
            return Math.Max(_attributeColumn.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCellsExceptHeader, true),
                _dataGridView.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[_attributeColumn.Index].PreferredSize.Width).DefaultIfEmpty().Max());
        }

        /// <summary>
        /// Gives the attribute column the shared width and sizes the grid around it; for example,
        /// 150 px yields a grid 150 + 180 + 4 = 334 px wide.
        /// </summary>
        public void SetAppropriateSize(int width)
        {
            _attributeColumn.Width = width;
            // A border around the whole, as well as excessive space at both sides accounts for at least 4 pixels.
            _dataGridView.Width = width + MinimumValueColumnWidth + 4;
            // Needs at least one grid row to read a row height; for example, 4 rows of 22 px give
            // 4 × 22 + 1 = 89 px.
            _dataGridView.Height = _rows.Length * _dataGridView.Rows[0].Height + 1;
        }
        
        protected void SetValue(T column, string value)
        {
            var index = GetResultRow(column);
            SetValue(index, value);
        }

        /// <summary>
        /// Sets every row's Value cell to "-", replacing placeholders and old results alike.
        /// </summary>
        public void ResetData()
        {
            for (var row = 0; row < Rows.Count; row++)
            {
                SetValue(row, ResetValue);
            }
        }

        private void SetValue(int column, string value)
        {
            Rows[column][ResultTableColumnValue] = value;
        }

        /// <summary>
        /// Linear search by Equals over the rows array, so the index is the key's position in that
        /// array, which is also the table row it was added as. With duplicate keys the first wins,
        /// and an unknown key throws.
        /// </summary>
        private int GetResultRow(T row)
        {
            for (var index = 0; index < _rows.Length; index++)
            {
                if (_rows[index].Row.Equals(row))
                {
                    return index;
                }
            }

            throw new Exception(Core.Utils.Format("Can't find item with index {0}", row));
        }
    }
}
