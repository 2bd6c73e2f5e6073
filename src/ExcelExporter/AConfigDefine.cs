using System.Text;

namespace ExcelExporter
{
    public enum ELogType
    {
        INFO,
        ERROR,
    }

    public static class AConfigDefine
    {
        // no BOM: the generated C++/C# loaders match the first column name exactly
        public static readonly Encoding UTF8_EMITBOM = new UTF8Encoding(false);
        /// <summary>
        /// Column separator of exported text tables; the tests expect one tab between cells.
        /// </summary>
        public const string SPLIT_STRING = "\t";
        public const string EXPORT_HISTORY_FILE = "ExportHistory.json";
    }
}
