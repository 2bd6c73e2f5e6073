/*
 * Defines the parsed table model (header rows plus a data grid) and the base export pipeline.
 * Export appends the subclass's extension, prepares a fresh empty file with CreateFile, then hands
 * the table to the subclass's ExecuterExport. Success is logged only when both steps succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ExcelExporter
{
    public class TableHeader
    {
        public string showName;
        public string exportName;
        public string dataType;
    }

    public class Table
    {
        public List<TableHeader> headers = new List<TableHeader>();
        /// <summary>
        /// Data rows only, indexed from 0 as [row, column]; header rows are kept in headers.
        /// </summary>
        public object[,] datas;
    }

    public class ExporterBase
    {
        /// <summary>
        /// fileName carries no extension; for example "out/Item" with TextExporter becomes
        /// "out/Item.txt".
        /// </summary>
        public bool Export(Table source, string fileName)
        {
            var outfile = fileName+GetExtension();
            if (CreateFile(outfile))
            {
                if (ExecuterExport(source, outfile))
                {
                    Logger.Instance.Log(ELogType.INFO, "成功导出：{0}", outfile);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The base implementation exports nothing, so a subclass that does not override it always
        /// fails.
        /// </summary>
        protected virtual bool ExecuterExport(Table source, string fileName)
        {
            return false;
        }

        protected virtual string GetExtension()
        {
            return string.Empty;
        }

        /// <summary>
        /// check file path is legal, if file exists, delete file, then create file.
        /// </summary>
        /// <param name="sFileName">full path file name</param>
        /// <returns>if success return true, else return false.</returns>
        protected bool CreateFile(string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
            {
                Logger.Instance.Log(ELogType.ERROR, "创建文件失败, 文件名为空");
                return false;
            }

            try
            {
                if (File.Exists(sFileName))
                {
                    // A read-only file is refused rather than deleted, and the method returns
                    // false without touching it.
                    if (FileAttributes.ReadOnly == (File.GetAttributes(sFileName) & FileAttributes.ReadOnly))
                    {
                        Logger.Instance.Log(ELogType.ERROR, "文件:{0} 是只读的, 请先从 Perforce 版本库 checkout.", sFileName);
                        return false;
                    }

                    File.Delete(sFileName);
                }

                using (FileStream newFile = File.Create(sFileName))
                {
                    newFile.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Any IO error (bad path, no permission, file in use) is logged with the full
                // exception text and gives false.
                Logger.Instance.Log(ELogType.ERROR, "创建文件失败, 文件:{0}, 错误:{1}", sFileName, ex.ToString());
                return false;
            }

            return true;
        }
    }
}
