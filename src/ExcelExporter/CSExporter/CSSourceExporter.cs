/*
 * Generates C# source for one table: a record class whose public fields follow the table's
 * headers, plus a partial manager class bound to the table's text file. The table name comes from
 * the output file name, so "out/Item.cs" yields ItemRecord and Item, and TableName returns
 * "Item.txt". A second file, ItemExtension.cs, holds the hand-written key function and is created
 * only when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Formator;
using System.IO;

namespace ExcelExporter
{
    public class CSSourceExporter : ExporterBase
    {
        /// <summary>
        /// Maps a header's dataType to the C# field type; "s64" and "int64" both become Int64, and
        /// any other dataType makes the export fail.
        /// </summary>
        static Dictionary<string, string> sShowCodeTypeMap_ = new Dictionary<string, string>
        {
            {"int", "int"},{"s64", "Int64"},{"int64", "Int64"},{ "string"	,"string"},{ "float"	,"float"},{ "double"	,"double"}
        };

        protected override bool ExecuterExport(Table source, string fileName)
        {
            // The file name without directory and extension becomes the class name, so it has to
            // be a valid C# identifier.
            var strName = Path.GetFileNameWithoutExtension(fileName);
            using (StreamWriter outfile = new StreamWriter(fileName, false, AConfigDefine.UTF8_EMITBOM))
            {
                var tf = new TabFormator(0);
                tf.AppendLine("using System;", true);
                tf.AppendLine("using System.Collections.Generic;", true);
                tf.AppendLine("using System.Linq;", true);
                tf.AppendLine("using System.Text;", true);
                tf.AppendLine();
                tf.AppendLine("//", true);
                tf.AppendFormat("//@author: {0}", Environment.UserName).AppendLine();
                tf.AppendFormat("//@time:{0}", DateTime.Now).AppendLine();
                tf.AppendLine("//工具生成，请勿修改！", true);
                tf.AppendLine("//", true);
                tf.AppendLine();
                tf.AppendFormat("public class @nameRecord".Replace("@name",strName)).AppendLine();
                tf.AppendLine("{", true);
                tf.Open();
                for (int i = 0; i < source.headers.Count; i++)
                {
                    var header=source.headers[i];
                    string outputType;
                    // On an unknown dataType the method returns false before the generated text is
                    // written to the file.
                    if (!sShowCodeTypeMap_.TryGetValue(header.dataType, out outputType))
                        return false;
                    tf.AppendFormat("public {0} {1};",outputType, header.exportName).AppendLine();
                }
                tf.Close();
                tf.AppendLine("}", true);
                // Appends the manager class: "@q" becomes a double quote, then "@name" becomes the
                // table name.
                tf.Append(sLoaderFormat.Replace("@q", "\"").Replace("@name", strName), true).AppendLine();
                outfile.WriteLine(tf.ToString());
                outfile.Close();
            }
            var folder=Path.GetDirectoryName(fileName);
            var extFile= Path.Combine(folder, strName + "Extension.cs");
            // The extension file is only written when absent, so a key function edited by hand
            // survives later exports.
            if (!File.Exists(extFile))
            {
                CreateFile(extFile);
                using (StreamWriter outfile = new StreamWriter(extFile, false, AConfigDefine.UTF8_EMITBOM))
                {
                    var tf = new TabFormator(0);
                    tf.Append(@"using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
public partial class @name : TableManager<@nameRecord>
{
    public override int MakeKey(@nameRecord obj)
    {
        return obj;
    }
}".Replace("@name", strName), true);
                    outfile.WriteLine(tf.ToString());
                }
            }
            return true;
        }

        static string sLoaderFormat=@"
public partial class @name : TableManager<@nameRecord>
{
    public static @name Instance;
    public override string TableName()
    {
        return @q@name.txt@q;
    }
}
";

        protected override string GetExtension()
        {
            return ".cs";
        }
    }
}
