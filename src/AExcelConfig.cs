using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelExporter
{
    public class AExcelConfig
    {
        public object[,] data;

        /// <summary>
        /// reads the cells of range, or of the sheet's used range when range is null.
        /// </summary>
        /// <returns>null when the cells are no 2-D array.</returns>
        public static AExcelConfig LoadExcelConfig(Excel.Worksheet sheet, Excel.Range range)
        {
            // A one-cell range has a plain value as Value2 in Excel, not an array, so it loads as
            // null.
            var data = (range ?? sheet.UsedRange).Value2 as object[,];
            if (data == null)
                return null;

            var config = new AExcelConfig();
            config.data = data;
            return config;
        }
    }
}
