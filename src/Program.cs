using System;
using System.IO;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelExporter
{
    public class Program
    {
        public static int Main(string[] args)
        {
            Logger.Instance.LogEvent += (t, format, logArgs) => Console.WriteLine("{0}: {1}", t, string.Format(format, logArgs));

            if (args.Length == 2 && args[0] == "-option")
            {
                GlobalOption.Instance.SaveOption(File.ReadAllText(args[1]));
                return 0;
            }

            var history = new ExportHistoryController();
            if (args.Length == 0)
            {
                foreach (var file in history.GetAllFile())
                    Console.WriteLine(file);
                return 0;
            }
            if (args.Length > 3 || args.Length < 2)
            {
                Console.WriteLine("用法：ExcelExporter [-option <选项.json> | <表格文件> <页签> [导出名]]");
                return 1;
            }

            var workbook = args[0];
            var sheet = args[1];
            var excelFile = ExportHistoryController.GetRelativePath(workbook);
            // Without a third argument the name comes from the history, keyed by the relative
            // workbook path and the sheet; a pair with no stored name gives an empty string, which
            // Export then refuses.
            var exportName = args.Length == 3 ? args[2] : history.GetHistory(excelFile, sheet);
            if (string.IsNullOrEmpty(GlobalOption.Instance.optionJson))
            {
                Logger.Instance.Log(ELogType.ERROR, "没有导出选项，请先用 -option 设置");
                return 1;
            }
            var option = JsonConvert.DeserializeObject<ExportOption>(GlobalOption.Instance.optionJson);

            var app = new Excel.Application();
            var data = ExcelLoader.LoadExcel(workbook, sheet, app);
            // Quit comes before the null check, so Excel is closed even when the sheet could not
            // be read.
            app.Quit();
            if (data == null)
            {
                Logger.Instance.Log(ELogType.ERROR, "读取失败：{0} {1}", workbook, sheet);
                return 1;
            }
            if (!ExporterInterface.Instance.Export(data, option, exportName))
                return 1;

            history.AddHistory(excelFile, sheet, exportName);
            history.Save();
            return 0;
        }
    }
}
