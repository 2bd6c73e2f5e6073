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
                    // A one-cell sheet still gives an array here, unlike Excel, where Value2 of
                    // one cell is a plain value.
                    var cells = Array.CreateInstance(typeof(object), new[] { reader.RowCount, reader.FieldCount }, new[] { 1, 1 });
                    for (int r = 1; reader.Read(); ++r)
                    {
                        for (int c = 0; c < reader.FieldCount; ++c)
                        {
                            var value = reader.GetValue(c);
                            cells.SetValue(value is DateTime ? ((DateTime)value).ToOADate() : value, r, c + 1);
                        }
                    }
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
