/*
 * Opens the named workbook read-only in the given Excel instance, finds the worksheet with an
 * exactly matching name and returns the cell data that AExcelConfig builds from it. A missing
 * sheet, a sheet that yields no config, or any exception gives null.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Security.Cryptography;

namespace ExcelExporter {
    public class ExcelLoader {

        public static System.Object[,] LoadExcel(string fileName, string sheetName, Excel.Application app) {
            try {
                // Missing.Value leaves each optional interop argument at Excel's default.
                object missing = System.Reflection.Missing.Value;


                // The third argument opens read-only; the seventh skips the read-only
                // recommendation prompt.
                Excel.Workbook xBook = app.Workbooks.Open(ExportHistoryController.GetFullPath(fileName), missing, true, missing, missing, missing, true, missing, missing, false, missing, missing, missing, missing);
                
                if (xBook != null) {
                    foreach (Excel.Worksheet excelSheet in xBook.Worksheets) {
                        // C# string equality is case-sensitive, so "Sheet1" won't match "sheet1".
                        if (excelSheet.Name == sheetName) {
                            AExcelConfig excelConfig = AExcelConfig.LoadExcelConfig (excelSheet, null);
                            if (excelConfig != null) {
                                return excelConfig.data;
                            }  
                        }
                    }
                }
            } catch (Exception e) {
                // Only the message is printed, so callers can't tell a failure from a missing
                // sheet.
                Console.WriteLine (e.Message);
            }
            return null;
        }

    }
}
