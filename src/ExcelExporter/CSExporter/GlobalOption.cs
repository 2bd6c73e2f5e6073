/*
 * Keeps one option string in a temp file whose name is the hash code of a key built from the
 * current working directory. The singleton reloads it on construction, and SaveOption replaces it.
 */
using System;
using System.IO;

namespace ExcelExporter
{
    public class GlobalOption
    {
        private static GlobalOption mInstance;
        public static GlobalOption Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GlobalOption();
                }
                return mInstance;
            }
        }
        public GlobalOption()
        {
            ReloadOption();
        }

        public string optionJson;

        public void SaveOption(string dir)
        {
            // The file name depends on the working directory, so each working directory has its
            // own saved option.
            var tempFile = Path.Combine(Path.GetTempPath(), GetKey().GetHashCode().ToString());
            optionJson = dir;
            File.WriteAllText(tempFile,optionJson);
        }

        public void ReloadOption()
        {
            var tempFile = Path.Combine(Path.GetTempPath(), GetKey().GetHashCode().ToString());
            // When no file exists, optionJson keeps its current value.
            if (File.Exists(tempFile))
                optionJson=File.ReadAllText(tempFile);
        }

        

        public string GetKey()
        {
            return "ExcelExporter__" + Environment.CurrentDirectory;
        }
    }
}
