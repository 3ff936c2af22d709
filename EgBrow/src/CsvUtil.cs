using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace EgBrow
{
    class CsvUtil
    {
        /// <summary>
        ///  Write CSV
        /// </summary>
        /// <param name="fileNamePrefix">Prefix of the output file name.</param>
        /// <param name="data">All lines.　First line is header.</param>
        public static string WriteCsv(string fileNamePrefix, List<List<string>> data)
        {
            try
            {
                // The name is relative, so the file lands in the current working directory. The
                // timestamp has one-second resolution, and a second export with the same prefix in
                // the same second overwrites the first file.
                string fileName = fileNamePrefix + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";

                // Encoding.UTF8 writes a byte order mark. That lets spreadsheet programs detect
                // the encoding of non-ASCII names.
                using (System.IO.StreamWriter sw= new StreamWriter(fileName, false, System.Text.Encoding.UTF8))
                { 
                    foreach (var line in data)
                    {
                        foreach (var item in line)
                        {
                            // Each field is wrapped in double quotes, with its own quotes doubled,
                            // and followed by a comma, so every line ends with a trailing comma. A
                            // null field writes as an empty quoted field.
                            sw.Write("\"" + item?.Replace("\"", "\"\"") + "\",");
                        }
                        sw.Write(sw.NewLine);
                    }
                }

                MessageBox.Show("CSVファイルを出力しました。" + "\n" + fileName, "CSV出力");
                return fileName;
            }
            catch (Exception e)
            {
                // A failure is reported to the user and signalled by an empty return string
                // instead of an exception.
                MessageBox.Show("CSVファイル出力に失敗しました。" + "\n\n[エラー情報]\n" + e, "CSV出力",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }
        }
    }
}
