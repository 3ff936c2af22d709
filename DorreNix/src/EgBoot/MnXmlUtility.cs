/*
 * Reads and writes objects as XML files with XmlSerializer. LoadFromFile reports every failure as
 * null: a missing file, a read error or a deserialize error. SaveToFile lets exceptions reach the
 * caller.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;


namespace EgBoot
{
    public class MnXmlUtility
    {
        /// <summary>
        /// 機能:
        ///   対象ファイルからインスタンスを生成する
        /// 引数:
        ///   filePath:ファイルパス
        /// 戻り値:
        ///   thisクラスのインスタンス（失敗時はnull。nullチェック必要）
        /// </summary>
        public static T LoadFromFile<T>(string filePath) where T : class
        {
            T loadInstance = default(T);

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // ファイル存在チェック
            try
            {
                // A missing file is thrown and caught at once, so the caller gets null rather than
                // an exception.
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException();
                }
            }
            catch (FileNotFoundException)
            {
                return default(T);
            }

            // デシリアライズ
            try
            {
                // The file is opened read-only, and the using block closes the stream even when
                // deserialization throws.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    loadInstance = serializer.Deserialize(fs) as T;
                }
            }
            catch (Exception)
            {
                return default(T);
            }

            return loadInstance;
        }

        /// <summary>
        /// 機能：
        ///   対象インスタンスをファイルにXMLとして出力する
        /// 引数:
        ///   filePath:ファイルパス
        ///   obj:インスタンス
        /// 戻り値:
        /// </summary>
        public static void SaveToFile(string filePath, Object obj, Type type)
        {
            // Any exception from creating the serializer, opening the file or writing is rethrown
            // unchanged to the caller.
            try
            {
                XmlSerializer serializer = new XmlSerializer(type);
                // Passing false overwrites an existing file instead of appending. Encoding.UTF8
                // writes UTF-8 with a byte order mark.
                using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    serializer.Serialize(sw, obj);
                    sw.Flush();
                }
            }
            catch (Exception)
            {
                // エラーをそのまま投げることにする
                throw;
            }
        }
    }
}
