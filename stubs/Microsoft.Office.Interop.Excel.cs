// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program that does not run here and its interop
// package is not served. Only what the project calls; Workbooks.Open reads the real .xlsx/.xls file through
// ExcelDataReader and gives each sheet's cells as Excel's Value2 does: a 1-based object[rows, cols],
// empty cells null, numbers as double.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string fileName, params object[] options)
        {
            var workbook = new Workbook();
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var rows = new List<object[]>();
                    int cols = 0;
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int c = 0; c < row.Length; ++c)
                        {
                            var value = reader.GetValue(c);
                            row[c] = value is DateTime ? ((DateTime)value).ToOADate() : value;
                        }
                        rows.Add(row);
                        cols = Math.Max(cols, row.Length);
                    }

                    var cells = Array.CreateInstance(typeof(object), new[] { rows.Count, cols }, new[] { 1, 1 });
                    for (int r = 0; r < rows.Count; ++r)
                        for (int c = 0; c < rows[r].Length; ++c)
                            cells.SetValue(rows[r][c], r + 1, c + 1);
                    workbook.Worksheets.Add(new Worksheet { Name = reader.Name, UsedRange = new Range { Value2 = cells } });
                } while (reader.NextResult());
            }
            return workbook;
        }
    }

    public class Workbook
    {
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public Range UsedRange { get; set; }
    }

    public class Range
    {
        public object Value2 { get; set; }
    }
}
