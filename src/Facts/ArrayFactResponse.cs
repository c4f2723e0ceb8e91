/*
 * Turns a JSON payload holding column metadata and a list of rows into a two-dimensional array of
 * typed cell values for an array formula. The constructor only stores the text. Deserialize must
 * run before RowsObject or RowsCount, because it reads the columns, appends a synthetic sequence
 * column and builds the sorted row list that both properties read. Rows are sorted by their
 * sequence value, and RowsObject drops that column again while converting every other cell by its
 * declared column type.
 */
using RalvoNor.Addin.Excel.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class ArrayFactResponse
    {
        internal ColumnsMetadata ColumnsData { get; set; }
        private string SourceJson { get; }
        private List<List<string>> OrderedRows { get; set; }

        /// <summary>
        /// Rebuilt on every read: each access reorders the columns and converts every cell again.
        /// Example: columns name (seq 0, String) and price (seq 1, Double) plus the added sequence
        /// column turn a stored row ["3","A","1.5"] into the cells "A" and 1.5.
        /// </summary>
        public object[,] RowsObject

        {
            get
            {
                var rowCount = OrderedRows.Count;
                var columnCount = this.ColumnsData.Count - 1; // -1 as we remove the sequence #
                // Rows hold their values in col_seq order, so the column types are read in the same
                // order.
                var orderedColumns = this.ColumnsData.Columns.OrderBy(c => c.ColumnSequence).ToList();

                object[,] rowsObject = new object[rowCount, columnCount];

                for (var row = 0; row < rowCount; row++)
                {
                    for (var col = 0; col < columnCount; col++)
                    {
                        // The sequence value and its column sit at index 0, so value col + 1 is
                        // cell col.
                        rowsObject[row, col] = ConvertValue(OrderedRows[row][col + 1], orderedColumns[col + 1].ColumnType);
                    }
                }
                return rowsObject;
            }
        }

        public int RowsCount { get { return OrderedRows.Count; } }

        internal ArrayFactResponse(string sourceJson)
        {
            this.SourceJson = sourceJson;
        }

        internal ArrayFactResponse Deserialize()
        {
            this.ColumnsData = JsonConvert.DeserializeObject<ColumnsMetadata>(SourceJson);
            this.AddSequenceColumnToMetadata();

            CreateOrderedRowsList();
            return this;
        }

        /// <summary>
        /// Reads each entry of the payload's rows array by column name, including the added
        /// sequence column. Each row must therefore carry a sequence field that parses as an
        /// integer, or this method throws.
        /// </summary>
        private void CreateOrderedRowsList()
        {
            // Count includes the added sequence column, so a count of one means the payload
            // declared no columns of its own.
            if (ColumnsData.Count <= 1)
            {
                throw new Exception("Missing data for array-formula");
            }

            dynamic payload = JsonConvert.DeserializeObject(SourceJson);
            var unOrderedRows = new List<List<string>>();

            foreach (dynamic row in payload["rows"])
            {
                var rowValue = new List<string>();
                // OrderBy is stable, and the sequence column is appended last, so it lands at
                // index 0 only when every declared col_seq is above -1.
                foreach (ColumnTypeData col in this.ColumnsData.Columns.OrderBy(c => c.ColumnSequence))
                {
                    rowValue.Add(row[col.ColumnName].ToString()); // assign by column name, order by column sequence
                }
                unOrderedRows.Add(rowValue);
            }

            OrderedRows = unOrderedRows.OrderBy(ro => int.Parse(ro[0])).ToList(); // sequence is always first column
        }

        private object ConvertValue(string valueToConvert, FactResponseTypeEnum typeToConvertTo)
        {
            if(String.IsNullOrWhiteSpace(valueToConvert))
            {
                return valueToConvert;
            }

            try
            {
                switch (typeToConvertTo)
                {
                    case FactResponseTypeEnum.String:
                        return valueToConvert;
                    case FactResponseTypeEnum.Double:
                    case FactResponseTypeEnum.Dollarvalue:
                    case FactResponseTypeEnum.Price:
                    case FactResponseTypeEnum.Percent:
                    case FactResponseTypeEnum.Score:
                    case FactResponseTypeEnum.Shares:
                        return Double.Parse(valueToConvert);
                    case FactResponseTypeEnum.Date:
                        DateTime convertedDate;
                        // Dates must match yyyy-MM-dd exactly. A mismatch does not throw; it puts
                        // a readable text in the cell, while parse failures of the numeric types
                        // fall through to the resource message in the catch.
                        if (valueToConvert != "" && DateTime.TryParseExact(valueToConvert, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out convertedDate))
                        {
                            return convertedDate;
                        }
                        return "Empty or badly formatted date: " + valueToConvert;
                    default:
                        return valueToConvert;
                }
            }
            catch(Exception e)
            {
                return Resources.HyperlinkFactResponseUnableToConvertMessage;
            }
        }

        private void AddSequenceColumnToMetadata()
        {
            if (ColumnsData == null) { throw new NullReferenceException("No ColumnsData set"); }

            // A ColumnSequence of -1 sorts this column ahead of the declared ones. Its Double type
            // is never used, because RowsObject starts converting at index 1.
            ColumnsData.Columns.Add(new ColumnTypeData() { ColumnName = "sequence", ColumnType = FactResponseTypeEnum.Double, ColumnSequence = -1 });
        }

        internal class ColumnsMetadata
        {
            public List<ColumnTypeData> Columns { get; set; }

            public int Count
            {
                get { return Columns.Count; }
            }
        }

        internal class ColumnTypeData
        {
            [JsonProperty("col_name")]
            public string ColumnName { get; set; }

            [JsonProperty("col_type")]
            public FactResponseTypeEnum ColumnType { get; set; }

            [JsonProperty("col_seq")]
            public int ColumnSequence { get; set; }
        }
    }
}
