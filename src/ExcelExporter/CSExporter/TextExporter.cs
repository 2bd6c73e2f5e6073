using System;
using System.Linq;
using System.Text;
using System.IO;

namespace ExcelExporter
{
    /// <summary>
    /// Writes the table as delimited text: one line of export names, then one line per data row.
    /// </summary>
    public class TextExporter:ExporterBase
    {
        protected override bool ExecuterExport(Table source, string fileName)
        {
            using (StreamWriter outfile = new StreamWriter(fileName, false, AConfigDefine.UTF8_EMITBOM))
            {
                var sb = new StringBuilder();
                for (int i = 0; i < source.headers.Count; i++)
                {
                    if (i > 0)
                        sb.Append(AConfigDefine.SPLIT_STRING);
                    sb.Append(source.headers[i].exportName);
                }
                outfile.WriteLine(sb.ToString());
                var nRows = source.datas.GetLength(0);	//row
                // Columns are counted from headers, which matches the data grid's width as
                // ParseTable builds it.
                var nCols = source.headers.Count;	//col
                for (int r = 0; r < nRows; ++r)
                {
                    sb.Length = 0;
                    for (int c = 0; c < nCols; ++c)
                    {
                        object value = source.datas[r, c];
                        if (c > 0)
                            sb.Append(AConfigDefine.SPLIT_STRING);
                        // A null cell becomes an empty field. Newlines are written as the two
                        // characters \n so each record stays on one line; with a tab separator,
                        // say, 1 and "a\nb" become 1, a tab, then a\nb.
                        if (value != null)
                            sb.Append(value.ToString().Replace("\n", "\\n"));
                    }
                    outfile.WriteLine(sb.ToString());
                }
                outfile.Close();
            }
            return true;
        }

        protected override string GetExtension()
        {
            return ".txt";
        }
    }
}
