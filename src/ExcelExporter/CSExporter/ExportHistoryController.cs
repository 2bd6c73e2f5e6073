/*
 * Stores which export file was produced for each sheet of each Excel file and persists this as
 * JSON. The data is a History holding one HistoryItem per Excel file, each with one
 * HistorySheetItem per sheet. The controller loads the JSON on construction, AddHistory updates it
 * in memory, and nothing reaches disk until Save is called. The static helpers convert paths
 * between absolute form and form relative to the application directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

namespace ExcelExporter
{
    public class HistorySheetItem
    {
        public string sheetName;
        public string exportFile;
    }
    public class HistoryItem
    {
        public string excelFile;
        public List<HistorySheetItem> sheetItems = new List<HistorySheetItem>();
    }
    public class History
    {
        public List<HistoryItem> items=new List<HistoryItem>();
    }

    /// <summary>
    /// history_ is never null after construction; the constructor and Load both fall back to an
    /// empty History.
    /// </summary>
    class ExportHistoryController
    {
        History history_;

        public ExportHistoryController():this(AConfigDefine.EXPORT_HISTORY_FILE)
        {
        }

        public ExportHistoryController(string sHistoryFile)
        {
            Load(sHistoryFile);
            // Load leaves history_ untouched when reading fails, which is null at this point,
            // hence the fallback.
            if (history_ == null)
                history_ = new History();
        }
        /// <summary>
        /// Uses Uri.MakeRelativeUri, so the result has forward slashes and is unescaped (%20 back
        /// to a space). Example: base "C:\tools\" and target "C:\data\a.xlsx" give
        /// "../data/a.xlsx". A relative target is returned unchanged, and a path the Uri class
        /// rejects gives an empty string.
        /// </summary>
        internal static string GetRelativePath(string basePath, string targetPath)
        {
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(targetPath))
            {
                return string.Empty;
            }

            if (!Path.IsPathRooted(targetPath))
            {
                return targetPath;
            }

            try
            {
                Uri urib = new Uri(basePath);
                Uri urit = new Uri(targetPath);
                return Uri.UnescapeDataString(urib.MakeRelativeUri(urit).ToString());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only rooted paths that exist on disk are made relative to the application base
        /// directory; other input is returned unchanged.
        /// </summary>
        internal static string GetRelativePath(string sPath)
        {
            if (string.IsNullOrEmpty(sPath))
            {
                return string.Empty;
            }

            if (File.Exists(sPath) || Directory.Exists(sPath))
            {
                if (Path.IsPathRooted(sPath))
                {
                    return GetRelativePath(AppDomain.CurrentDomain.BaseDirectory, sPath);
                }
            }

            return sPath;
        }

        /// <summary>
        /// Expands a relative path against the current directory only when it exists on disk;
        /// anything else is returned unchanged.
        /// </summary>
        internal static string GetFullPath(string sPath)
        {
            if (string.IsNullOrEmpty(sPath))
            {
                return string.Empty;
            }

            if (File.Exists(sPath) || Directory.Exists(sPath))
            {
                if (Path.IsPathRooted(sPath) == false)
                {
                    return Path.GetFullPath(sPath);
                }
            }

            return sPath;
        }

        /// <summary>
        /// Returns the Excel file path of every history entry, expanded by GetFullPath, boxed in an
        /// object array.
        /// </summary>
        internal object[] GetAllFile()
        {
            var result = new System.Collections.ArrayList(history_.items.Count);
            foreach (var item in history_.items)
            {
                result.Add(GetFullPath(item.excelFile));
            }
            return result.ToArray();
        }

        internal bool Load(string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                return false;
            }

            // A missing file or bad JSON is logged and gives false, keeping the previous history_.
            try
            {
                var outputStr = System.IO.File.ReadAllText(sFileName);
                history_ = JsonConvert.DeserializeObject<History>(outputStr);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Log(ELogType.ERROR,ex.Message);
                return false;
            }

            // Deserialising empty text or "null" yields null, which is replaced by an empty
            // History.
            if (history_ == null)
            {
                history_ = new History();
            }

            return true;
        }

        internal bool Save()
        {
            return Save(AConfigDefine.EXPORT_HISTORY_FILE);
        }

        /// <summary>
        /// Overwrites the file with the whole history; write errors are not caught here.
        /// </summary>
        internal bool Save(string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                return false;
            }

            var json= JsonConvert.SerializeObject(history_);
            System.IO.File.WriteAllText(sFileName,json);

            return true;
        }

        /// <summary>
        /// Both lookups use exact string equality; an unknown file or sheet gives an empty string.
        /// </summary>
        public string GetHistory(string excelFile, string sheetName)
        {
            var item=history_.items.Find(i => i.excelFile == excelFile);
            if (item == null)
                return string.Empty;
            var sheetItem = item.sheetItems.Find(i => i.sheetName == sheetName);
            if (sheetItem == null)
                return string.Empty;

            return sheetItem.exportFile;
        }

        /// <summary>
        /// Upserts the sheet's export file name; an empty excelFile or exportName is rejected, but
        /// an empty sheetName is accepted as a key.
        /// </summary>
        internal bool AddHistory(string excelFile, string sheetName, string exportName)
        {
            if (string.IsNullOrEmpty(excelFile) || string.IsNullOrEmpty(exportName))
                return false;
            var item = history_.items.Find(i => i.excelFile == excelFile);
            if (item ==null)
            {
                item = new HistoryItem();
                item.excelFile = excelFile;
                history_.items.Add(item);
            }
            var sheetItem=item.sheetItems.Find(i=>i.sheetName == sheetName);
            if (sheetItem == null)
            {
                sheetItem = new HistorySheetItem();
                sheetItem.sheetName = sheetName;
                sheetItem.exportFile = exportName;
                item.sheetItems.Add(sheetItem);
            }
            else
            {
                sheetItem.exportFile = exportName;
            }
            return true;
        }
    }
}
