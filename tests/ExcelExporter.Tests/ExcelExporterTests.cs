/*
 * Integration tests that run the exporter on the Items.xlsx workbook placed beside the test
 * assembly. Each test gets a fresh temporary folder as its current directory, so relative outputs
 * such as out/Items.txt land there. Every Logger message is captured as 'TYPE: text' so tests can
 * assert on it. The tests cover sheet loading, the text, C# and C++ exporters, terminal handling,
 * refused input, export history, the remembered global option and the Main command line. Dispose
 * unhooks the logger, restores the folder and deletes the temporary one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

// Logger, the current folder and GlobalOption are shared by all tests
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelExporter.Tests
{
    public class ExcelExporterTests : IDisposable
    {
        static readonly string Workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Items.xlsx");
        readonly string oldDir_ = Environment.CurrentDirectory;
        readonly string dir_ = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly List<string> log_ = new List<string>();

        public ExcelExporterTests()
        {
            Directory.CreateDirectory(dir_);
            Environment.CurrentDirectory = dir_;
            Logger.Instance.LogEvent += OnLog;
        }

        public void Dispose()
        {
            Logger.Instance.LogEvent -= OnLog;
            Environment.CurrentDirectory = oldDir_;
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// Formats each message the same way as Main's console handler, so the same 'ERROR: ...'
        /// text can be matched here.
        /// </summary>
        void OnLog(ELogType t, string format, params object[] args)
        {
            log_.Add(t + ": " + string.Format(format, args));
        }

        /// <summary>
        /// Each call opens a new Application and returns a fresh array, so a test can change cells
        /// without affecting the next load.
        /// </summary>
        static object[,] LoadItems()
        {
            return ExcelLoader.LoadExcel(Workbook, "Items", new Excel.Application());
        }

        /// <summary>
        /// Each terminal is named after its exporter and writes to the relative folder out.
        /// </summary>
        static ExportOption Option(params string[] exporters)
        {
            var option = new ExportOption();
            foreach (var exporter in exporters)
                option.terminals.Add(new TerminalOption { name = exporter, directory = "out", exporter = exporter });
            return option;
        }

        /// <summary>
        /// Ends every line, including the last, with the platform line ending.
        /// </summary>
        static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        [Fact]
        public void TextExporterWritesExportNamesThenOneLineEachRow()
        {
            Assert.True(ExporterInterface.Instance.Export(LoadItems(), Option("TextExporter"), "Items"));

            // Rows 1 and 3 (display names and types) are not written. The first line holds the
            // export names, followed by one line per item; the empty cell gives an empty field.
            var table = Lines("id\tname\tprice", "1\tSword\t1.5", "2\t\t3", "3\tLong\\nBow\t12");
            Assert.Equal(table, File.ReadAllText("out/Items.txt"));
            // A first byte of 'i' shows that no byte-order mark is written before the header.
            Assert.Equal((byte)'i', File.ReadAllBytes("out/Items.txt")[0]);

            // an empty display name is no reason to stop
            var data = LoadItems();
            data[1, 2] = null;
            // Deleting the old file first proves that the second export wrote a new one.
            File.Delete("out/Items.txt");
            Assert.True(ExporterInterface.Instance.Export(data, Option("TextExporter"), "Items"));
            Assert.Equal(table, File.ReadAllText("out/Items.txt"));
        }

        [Fact]
        public void CSSourceExporterWritesRecordAndKeepsExtension()
        {
            Assert.True(ExporterInterface.Instance.Export(LoadItems(), Option("CSSourceExporter"), "Items"));
            Assert.Contains("public override int MakeKey(ItemsRecord obj)", File.ReadAllText("out/ItemsExtension.cs"));
            // The first export created ItemsExtension.cs. After overwriting it with '// mine', a
            // second export must regenerate Items.cs but leave this file as it is.
            File.WriteAllText("out/ItemsExtension.cs", "// mine");
            ExporterInterface.Instance.Export(LoadItems(), Option("CSSourceExporter"), "Items");

            var source = File.ReadAllText("out/Items.cs");
            // The record's fields follow the export-name row in column order, with the C# types
            // int, string and float.
            Assert.Contains(Lines("public class ItemsRecord", "{", "\tpublic int id;", "\tpublic string name;", "\tpublic float price;", "}"), source);
            Assert.Contains("public partial class Items : TableManager<ItemsRecord>", source);
            // The generated manager names the text file written for the same export name.
            Assert.Contains("return \"Items.txt\";", source);
            Assert.Equal("// mine", File.ReadAllText("out/ItemsExtension.cs"));
        }

        [Fact]
        public void CppSourceExporterWritesHeaderAndKeepsInl()
        {
            Assert.True(ExporterInterface.Instance.Export(LoadItems(), Option("CppSourceExporter"), "Items"));
            // The .inl file from the first export is kept on the second export, just like the C#
            // extension file.
            File.WriteAllText("out/Items.inl", "// mine");
            ExporterInterface.Instance.Export(LoadItems(), Option("CppSourceExporter"), "Items");

            var header = File.ReadAllText("out/Items.h");
            Assert.Contains(Lines("struct ItemsRecord:public RecordBase", "{", "public:", "\tint id;", "\tstring name;", "\tfloat price;"), header);
            // The array has one zero per column; the matching branch for price, index 2, stores i
            // + 1.
            Assert.Contains("static int columnIndices[3]={0,0,0};", header);
            Assert.Contains(Lines("\t\t\telse if (column == \"price\")", "\t\t\t\tindices[2] = i + 1;"), header);
            Assert.Contains("class Items :public DataLoader<ItemsRecord>", header);
            Assert.Contains("#include \"Items.inl\"", header);
            Assert.Equal("// mine", File.ReadAllText("out/Items.inl"));
        }

        [Fact]
        public void ExportRunsEveryTerminalIntoItsFolder()
        {
            // 'Nope' matches no exporter and is only logged. 'textexporter' in lower case still
            // reaches TextExporter, and the overall result stays true.
            var option = Option("Nope", "textexporter");
            // This nested folder does not exist yet, so the export must create the whole path.
            option.terminals[1].directory = "out/table/txt";

            Assert.True(ExporterInterface.Instance.Export(LoadItems(), option, "Items"));

            Assert.Contains("ERROR: 导出器：Nope不存在", log_);
            Assert.True(File.Exists("out/table/txt/Items.txt"));

            // a column without a type fails the code terminals and the export, not the other terminals
            var data = LoadItems();
            data[3, 2] = null;
            Assert.False(ExporterInterface.Instance.Export(data, Option("CSSourceExporter", "CppSourceExporter", "TextExporter"), "Items"));
            // One failure line comes from each code exporter, while the text terminal still writes
            // its file.
            Assert.Equal(2, log_.FindAll(line => line == "ERROR: out/Items导出失败！").Count);
            Assert.True(File.Exists("out/Items.txt"));
        }

        [Fact]
        public void ExportRefusesShortTablesEmptyNamesAndReadOnlyFiles()
        {
            // A 2x1 array with 1-based bounds, the same shape LoadExcel gives, but below the
            // three-row minimum.
            var twoRows = (object[,])Array.CreateInstance(typeof(object), new[] { 2, 1 }, new[] { 1, 1 });
            Assert.False(ExporterInterface.Instance.Export(twoRows, Option("TextExporter"), "Items"));
            Assert.Contains("ERROR: 表格少于3行", log_);

            // An empty export name makes Export return false and log its own error.
            Assert.False(ExporterInterface.Instance.Export(LoadItems(), Option("TextExporter"), ""));
            Assert.Contains("ERROR: 文件名为空???", log_);

            Directory.CreateDirectory("out");
            File.WriteAllText("out/Items.txt", "old");
            // Against a read-only file the export logs a read-only message and leaves 'old' in
            // place; its return value is not checked.
            File.SetAttributes("out/Items.txt", FileAttributes.ReadOnly);
            ExporterInterface.Instance.Export(LoadItems(), Option("TextExporter"), "Items");
            Assert.Equal("old", File.ReadAllText("out/Items.txt"));
            Assert.Contains(log_, line => line.Contains("是只读的"));
        }

        [Fact]
        public void LoadExcelGivesOneBasedCellsOrNull()
        {
            var data = LoadItems();

            Assert.Equal(1, data.GetLowerBound(0));
            Assert.Equal(1, data.GetLowerBound(1));
            // Six rows by three columns: three header rows and three items.
            Assert.Equal(new[] { 6, 3 }, new[] { data.GetLength(0), data.GetLength(1) });
            Assert.Equal("编号", data[1, 1]);
            Assert.Equal(1.5, data[4, 3]);
            Assert.Null(data[5, 2]);
            // An unknown sheet and a missing file both give null instead of throwing.
            Assert.Null(ExcelLoader.LoadExcel(Workbook, "Nope", new Excel.Application()));
            Assert.Null(ExcelLoader.LoadExcel("missing.xlsx", "Items", new Excel.Application()));
        }

        [Fact]
        public void ExportHistoryIsSavedUpdatedAndReloaded()
        {
            var history = new ExportHistoryController("history.json");
            history.AddHistory("a.xlsx", "Sheet1", "One");
            // A second add for the same workbook and sheet replaces the stored name.
            history.AddHistory("a.xlsx", "Sheet1", "Two");
            history.AddHistory("b.xlsx", "Sheet2", "Three");
            // An empty name is refused with false and not stored, so reading it back gives an
            // empty string.
            Assert.False(history.AddHistory("b.xlsx", "Sheet3", ""));
            history.Save("history.json");

            var reloaded = new ExportHistoryController("history.json");
            Assert.Equal("Two", reloaded.GetHistory("a.xlsx", "Sheet1"));
            Assert.Equal("Three", reloaded.GetHistory("b.xlsx", "Sheet2"));
            Assert.Equal("", reloaded.GetHistory("b.xlsx", "Sheet3"));
            // Each workbook appears once, a.xlsx then b.xlsx, even though a.xlsx was added twice.
            Assert.Equal(new object[] { "a.xlsx", "b.xlsx" }, reloaded.GetAllFile());
        }

        [Fact]
        public void GlobalOptionIsRememberedForTheWorkingFolder()
        {
            // A GlobalOption created in the temporary folder sees the saved JSON; one created
            // after switching back to the original folder does not.
            GlobalOption.Instance.SaveOption("{\"terminals\":[]}");

            Assert.Equal("{\"terminals\":[]}", new GlobalOption().optionJson);
            Environment.CurrentDirectory = oldDir_;
            Assert.NotEqual("{\"terminals\":[]}", new GlobalOption().optionJson);
        }

        [Fact]
        public void MainSetsOptionExportsRemembersNameAndListsWorkbooks()
        {
            // Main works with relative paths, so the workbook is first copied into the temporary
            // folder.
            File.Copy(Workbook, "Items.xlsx");
            File.WriteAllText("option.json", "{\"terminals\":[{\"name\":\"table\",\"directory\":\"out/txt\",\"exporter\":\"TextExporter\"},"
                + "{\"name\":\"client\",\"directory\":\"out/cs\",\"exporter\":\"CSSourceExporter\"},"
                + "{\"name\":\"server\",\"directory\":\"out/cpp\",\"exporter\":\"CppSourceExporter\"}]}");
            var console = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(console);
            try
            {
                Assert.Equal(0, Program.Main(new[] { "-option", "option.json" }));
                // The explicit name is used for all three terminals, and each success is printed
                // through the console handler.
                Assert.Equal(0, Program.Main(new[] { "Items.xlsx", "Items", "Items" }));
                Assert.True(File.Exists("out/txt/Items.txt") && File.Exists("out/cs/Items.cs") && File.Exists("out/cpp/Items.h"));
                Assert.Contains("INFO: 成功导出：out/cpp/Items.h", console.ToString());

                Directory.Delete("out", true);
                // The output was removed, so this run without a name must reuse 'Items' from the
                // history saved by the previous run.
                Assert.Equal(0, Program.Main(new[] { "Items.xlsx", "Items" }));
                Assert.True(File.Exists("out/txt/Items.txt"));
                // An unknown sheet makes loading fail, so Main returns 1.
                Assert.Equal(1, Program.Main(new[] { "Items.xlsx", "Nope" }));

                // Clearing the captured output leaves only the listing for the next check.
                console.GetStringBuilder().Length = 0;
                Assert.Equal(0, Program.Main(new string[0]));
                // Although the entry was recorded from the relative path, it is listed as a full
                // path inside the temporary folder.
                Assert.Equal(Lines(Path.Combine(dir_, "Items.xlsx")), console.ToString());
            }
            finally
            {
                // Console output is restored even when an assertion fails, so later tests print
                // normally.
                Console.SetOut(oldOut);
            }
        }
    }
}
