/*
 * Generates a C++ header for one table: a record struct derived from RecordBase, plus a DataLoader
 * subclass with a singleton getInstance and a fileName of "<name>.txt". Records match text columns
 * by name, not by position. initColumnIndices stores each header's 1-based column position in a
 * static array, and from() then reads only the fields whose index is nonzero. A companion .inl
 * file holds the hand-written getKey; the header's loader class includes it, and it is created
 * only when missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Formator;
using System.IO;

namespace ExcelExporter
{
    public class CppSourceExporter : ExporterBase
    {
        /// <summary>
        /// Same dataType mapping as the C# exporter, except that 64-bit integers are emitted as
        /// s64; any dataType not listed fails the export.
        /// </summary>
        static Dictionary<string, string> sShowCodeTypeMap_ = new Dictionary<string, string>
        {
            {"int", "int"},{"s64", "s64"},{"int64", "s64"},{ "string"	,"string"},{ "float"	,"float"},{ "double"	,"double"}
        };
        protected override bool ExecuterExport(Table source, string fileName)
        {
            var strName = Path.GetFileNameWithoutExtension(fileName);
            using (StreamWriter outfile = new StreamWriter(fileName, false, AConfigDefine.UTF8_EMITBOM))
            {
                var tf = new TabFormator(0);
                // The include guard is built from the table name, so "Item" gives Item_h__.
                tf.AppendFormat("#ifndef {0}_h__", strName).AppendLine();
                tf.AppendFormat("#define {0}_h__", strName).AppendLine();
                tf.Append("/*", true).AppendLine();
                tf.AppendFormat("@author: {0}", Environment.UserName).AppendLine();
                tf.AppendFormat("@time:{0}", DateTime.Now).AppendLine();
                tf.AppendLine("*/", true);
                tf.AppendLine();
                tf.AppendLine("#include \"DataLoader.h\"",true);
                tf.AppendLine();
                tf.AppendFormat("struct {0}Record:public RecordBase",strName).AppendLine();
                tf.AppendLine("{", true);
                tf.AppendLine("public:", true);
                tf.Open();
                for (int i = 0; i < source.headers.Count; i++)
                {
                    var header = source.headers[i];
                    string outputType;
                    // An unknown dataType returns false before any generated text reaches the
                    // file.
                    if (!sShowCodeTypeMap_.TryGetValue(header.dataType, out outputType))
                        return false;
                    tf.AppendFormat("{0} {1};", outputType, header.exportName).AppendLine();
                }
                tf.AppendLine();
                tf.Close();
                tf.AppendLine("public:", true);
                tf.Open();
                tf.AppendLine("static int* getColumnIndices()", true);
                tf.AppendLine("{", true);
                tf.Open();
                // "{{" is the format escape for a literal brace; with three headers this line and
                // the loop below emit "static int columnIndices[3]={0,0,0};".
                tf.AppendFormat("static int columnIndices[{0}]={{",source.headers.Count);
                for (int i = 0; i < source.headers.Count; i++)
                {
                    tf.Append("0", false);
                    if(i!=source.headers.Count-1)
                        tf.Append(",", false);
                }
                tf.AppendLine("};", false);
                tf.AppendLine("return columnIndices;", true);
                tf.Close();
                tf.AppendLine("}", true);
                tf.AppendLine("static void initColumnIndices(const std::vector<string>& columns)", true);
                tf.AppendLine("{", true);
                tf.Open();
                tf.AppendLine("for (int i = 0; i < columns.size(); ++i)", true);
                tf.AppendLine("{", true);
                tf.Open();
                tf.AppendLine("auto& column = columns[i];", true);
                tf.AppendLine("int* indices = getColumnIndices();", true);
                // Emits an if/else-if chain that compares the column name against each header's
                // exportName. The match stores i + 1, so 0 keeps meaning the column is absent.
                for (int i = 0; i < source.headers.Count; i++)
                {
                    var header=source.headers[i];
                    if(i>0)
                        tf.Append("else ", true);
                    tf.AppendFormat("if (column == \"{0}\")", i == 0, header.exportName).AppendLine();
                    tf.Open();
                    tf.AppendFormat("indices[{0}] = i + 1;", true, i).AppendLine();
                    tf.Close();
                }
                tf.Close();
                tf.AppendLine("}", true);
                tf.Close();
                tf.AppendLine("}", true);
                // from() reads only fields whose column was found and subtracts 1 to get back to
                // the 0-based value index. Example: headers id,name and file columns "name","id"
                // give indices {2,1}, so id reads values[1] and name reads values[0].
                tf.AppendLine("void from(const std::vector<string>& values)", true);
                tf.AppendLine("{", true);
                tf.AppendLine("int* indices = getColumnIndices();", true);
                tf.Open();
                for (int i = 0; i < source.headers.Count; i++)
                {
                    var header=source.headers[i];
                    tf.AppendFormat("if (indices[{0}] > 0)", true, i).AppendLine();
                    tf.Open();
                    tf.AppendFormat("Basic::StringHelper::setValue(values[indices[{0}] - 1].c_str(), &{1});",i,header.exportName).AppendLine();
                    tf.Close();
                }
                tf.Close();
                tf.AppendLine("}", true);
                tf.Close();
                tf.AppendLine("};", true);


                tf.Close();
                tf.Append(sLoaderFormat.Replace("@q", "\"").Replace("@name", strName), true).AppendLine();
                tf.Close();
                tf.Append("#endif // {@name}_h__".Replace("@name",strName), true);
                outfile.WriteLine(tf.ToString());
                outfile.Close();
            }
            // The .inl sits beside the header under the same name, because sLoaderFormat includes
            // "<name>.inl" inside the loader class body.
            fileName=Path.ChangeExtension(fileName,".inl");
            // Only created when absent, so an edited getKey is kept across exports.
            if(!File.Exists(fileName))
            {
                CreateFile(fileName);
                using(StreamWriter outfile=new StreamWriter(fileName,false,AConfigDefine.UTF8_EMITBOM))
                {
                    var tf = new TabFormator(0);
                    tf.Append(
@"virtual int getKey(RecordBase* base) override
{
    auto record=(@nameRecord*)base;
    return record->;
}
                    ".Replace("@name", strName), true);
                    outfile.WriteLine(tf.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// The .inl is included inside the class, so its getKey becomes a member of the loader.
        /// </summary>
        static string sLoaderFormat = @"
class @name :public DataLoader<@nameRecord>
{
public:
    static @name* getInstance()
    {
        static @name t;
        return &t;
    }
    virtual const char* fileName() override
    {
        return @q@name.txt@q;
    }
#include @q@name.inl@q
};
";
        protected override string GetExtension()
        {
            return ".h";
        }
    }
}
