/*
 * Parses a raw 2D cell array into a Table and exports it through each configured terminal. At
 * construction, every ExporterBase subclass in this assembly is collected by reflection. A
 * terminal's exporter string picks one of these by class name, case-insensitively, and a fresh
 * instance is created per export. Each terminal writes into its own directory under the same
 * relative file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ExcelExporter
{
    public class TerminalOption
    {
        public string name;
        public string directory;
        public string exporter;
    }
    public class ExportOption
    {
        public List<TerminalOption> terminals = new List<TerminalOption>();
    }


    public class ExporterInterface
    {
        private static ExporterInterface sInstance;
        public static ExporterInterface Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new ExporterInterface();
                }
                return sInstance;
            }
        }

        public List<Type> Exporters { get; private set; }

        /// <summary>
        /// IsSubclassOf excludes ExporterBase itself but includes indirect subclasses.
        /// </summary>
        public ExporterInterface()
        {
            Exporters = new List<Type>();
            var asm=typeof(ExporterInterface).Assembly;
            foreach(var type in asm.GetTypes())
            {
                if (type.IsSubclassOf(typeof(ExporterBase)))
                {
                    Exporters.Add(type);
                }
            }
        }

        protected ExportOption option_;
        protected object[,] datas_;
        protected string file_;

        public bool Export(object[,] data, ExportOption option,string fileNameWithoutExtension)
        {
            datas_ = data;
            option_ = option;
            file_ = fileNameWithoutExtension;
            // The fields are assigned before this check, so they hold the arguments even when the
            // call fails.
            if (string.IsNullOrEmpty(fileNameWithoutExtension))
            {
                Logger.Instance.Log(ELogType.ERROR, "文件名为空???");
                return false;
            }

            var source = ParseTable(data);
            if (source == null)
                return false;

            var ret = true;
            // &= does not short-circuit, so every terminal is exported even after one fails, and
            // the result is false if any failed.
            foreach (var terminal in option.terminals)
            {
                ret &= ExportItem(source, terminal.exporter, terminal.directory);
            }
            return ret;
        }

        /// <summary>
        /// An unknown exporter name is logged but still returns true, so it does not fail the
        /// overall export.
        /// </summary>
        private bool ExportItem(Table source, string exporterName, string directory)
        {
            var exporter = GetExporter(exporterName);
            if (exporter != null)
            {
                // file_ may contain subfolders; directory "out" with file_ "cfg/Item" gives
                // "out/cfg/Item", so "out/cfg" is created when missing.
                var fileName = Path.Combine(directory, file_);
                var folder = Path.GetDirectoryName(fileName);
                if(!Directory.Exists(folder))
                {
                    try
                    {
                        Directory.CreateDirectory(folder);
                    }
                    catch(Exception e)
                    {
                        Logger.Instance.Log(ELogType.ERROR, e.Message);
                        return false;
                    }
                }

                if (!exporter.Export(source, fileName))
                {
                    Logger.Instance.Log(ELogType.ERROR, "{0}导出失败！", fileName);
                    return false;
                }
            }
            else
            {
                Logger.Instance.Log(ELogType.ERROR, "导出器：{0}不存在", exporterName);
            }
            return true;
        }

        ExporterBase GetExporter(string name)
        {
            foreach(var item in  Exporters)
            {
                if (item.Name.ToLower() == name.ToLower())
                {
                    return (ExporterBase)Activator.CreateInstance(item);
                }
            }
            return null;
        }

        /// <summary>
        /// Indexes the array from 1 in both dimensions, so data must be a 1-based array. Rows 1 to
        /// 3 hold the show name, the export name and the data type of each column; later rows are
        /// data.
        /// </summary>
        private Table ParseTable(object[,] data)
        {
            int nRows = data.GetLength(0);	//row
            int nCols = data.GetLength(1);	//col
            if (nRows < 3)
            {
                Logger.Instance.Log(ELogType.ERROR, "表格少于3行");
                return null;
            }

            var table = new Table();
            for (int c = 1; c <= nCols; ++c)
            {
                var header = new TableHeader();
                header.showName = Convert.ToString(data[1, c]);
                header.exportName = Convert.ToString(data[2, c]);
                header.dataType = Convert.ToString(data[3, c]);
                table.headers.Add(header);
            }

            // Data rows 4..nRows move to a 0-based grid. Example: nRows 5 and nCols 2 give
            // datas[2,2], with data[4,1] going to datas[0,0] and data[5,2] to datas[1,1]. Exactly
            // 3 rows gives an empty grid.
            table.datas=new object[nRows-3,nCols];
            for (int c = 1; c <= nCols; ++c)
            {
                for (int r = 3 + 1; r <= nRows; ++r)
                {
                    table.datas[r-3-1, c - 1] = data[r, c];
                }
            }
            return table;
        }
    }
}
