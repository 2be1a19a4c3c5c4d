/*
 * Provides file helpers. ConfigFile keeps a five-field comma-separated record in a Config folder
 * under the current directory and passes it through REGISTRY.EncryptDecrypt, using FileRead and
 * FileWrite for plain UTF-8 text. DeleteFileOrFolder sends a path to the recycle bin through the
 * shell file operation. WriteToXmlFileEx and ReadFromXmlFileEx persist a string-to-GPOMember
 * dictionary by way of the private Write and Read methods, which convert it to and from a list of
 * Entry pairs, because XmlSerializer cannot serialize a dictionary directly.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RemoteLibrary
{
    public class FileRW
    {
        private const int FO_DELETE = 3;                //FOに削除を示させる定数
        private const int FOF_ALLOWUNDO = 64;           //Undoの許可を示す定数
        private const int FOF_NOCONFIRMATION = 16;      //確認ダイアログを表示しない定数

        /// <summary>
        /// The ref parameters serve as both defaults and outputs. If the Config directory is
        /// missing, it is created and the passed values are written. If the directory exists and
        /// the file exists too, the values are replaced by the file's fields. In either
        /// existing-directory case, the file is then rewritten from the current values.
        /// </summary>
        public static void ConfigFile(string sFileName, ref string fileName, ref string IntroducerPort, ref string ftpPath, ref string userID, ref string password)
        {
            string dirPath = Directory.GetCurrentDirectory();
            dirPath = dirPath + "\\Config";
            string filePath = dirPath + "\\" + sFileName;


            if (!Directory.Exists(dirPath))
            {
                // A newly created directory cannot hold the file, so nothing is read and the
                // caller's values become the stored record.
                Directory.CreateDirectory(dirPath);

                // 文字列を作ります
                string fileData = fileName + "," + IntroducerPort + "," + ftpPath + "," + userID + "," + password + ",";

                FileWrite(filePath, REGISTRY.EncryptDecrypt(fileData));
            }
            else
            {
                if (File.Exists(filePath))
                {
                    // 文字列を元の文字列に戻します
                    string readData = FileRW.FileRead(filePath);
                    // Split()メソッドは区切り文字で区切られた部分文字列を配列に格納して返します
                    if (!readData.Split(',').Length.Equals(6))
                    {
                        // Five values plus the trailing comma give six pieces, so text that
                        // already splits into six is used as it is. Anything else is first run
                        // through EncryptDecrypt.
                        readData = REGISTRY.EncryptDecrypt(readData);
                    }
                    // Only indexes 0 to 4 are read, and the piece after the last comma is ignored.
                    // Data that splits into fewer than five pieces throws
                    // IndexOutOfRangeException.
                    var fields = readData.Split(',');
                    fileName = fields[0];
                    IntroducerPort = fields[1];
                    ftpPath = fields[2];
                    userID = fields[3];
                    password = fields[4];
                }

                // 文字列を作ります

                string fileDataW = fileName + "," + IntroducerPort + "," + ftpPath + "," + userID + "," + password + ",";

                // The record is always written back through EncryptDecrypt, so a file found in the
                // plain six-field form is replaced by the converted form.
                FileWrite(filePath, REGISTRY.EncryptDecrypt(fileDataW));
            }
        }

        /// <summary>
        /// FileWrite
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="strData"></param>
        public static void FileWrite(string filePath, string strData)
        {
            //ファイル書込み時の処理
            FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            // FileMode.Create truncates an existing file. A StreamWriter given Encoding.UTF8
            // writes a byte-order mark at the start.
            StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);

            writer.Write(strData);
            writer.Close();
            stream.Close();
        }
        /// <summary>
        /// Rebuilds the file line by line with AppendLine, so every line, including the last one,
        /// ends in Environment.NewLine. For example, a file holding just a,b comes back as a,b
        /// followed by a newline. A missing file returns null.
        /// </summary>
        public static string FileRead(string filePath)
        {
            //ファイル読込み時の処理
            if (new System.IO.FileInfo(filePath).Exists)
            {
                FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                StreamReader reader = new StreamReader(stream, Encoding.UTF8);

                //　StringBuilderの新しいインスタンスのクラスを初期化
                StringBuilder builder = new StringBuilder(1000);

                //　StringReaderを行った後に、そのバッファを追加し、戻す
                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();
                    builder.AppendLine(line);

                }

                //　文字列に連結されているバッファを変換
                string strData = builder.ToString();

                reader.Close();
                stream.Close();

                return strData;
            }
            else
            {
                Console.WriteLine("そのファイルは存在しません");
                return null;
            }
        }

        /// <summary>
        /// pFrom must end in two null characters. The explicit \0 plus the terminator added in
        /// marshalling provide them. FOF_ALLOWUNDO moves the item to the recycle bin, and
        /// FOF_NOCONFIRMATION suppresses the prompt. The code returned by SHFileOperation is
        /// discarded.
        /// </summary>
        public static void DeleteFileOrFolder(string path)
        {
            WinAPI.SHFILEOPSTRUCT shf = new WinAPI.SHFILEOPSTRUCT();
            shf.wFunc = FO_DELETE;
            shf.pFrom = path + "\0";
            shf.fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION;
            WinAPI.SHFileOperation(ref shf);
        }
        /// <summary>
        /// Dictionary to XML 
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="dicToWrite"></param>
        /// <param name="append"></param>
        public static void WriteToXmlFileEx(string filePath, Dictionary<string, GPOMember> dicToWrite, bool append = false)
        {
            // Any I/O or serialization error is logged by its message only, and the method returns
            // normally.
            try
            {
                using (TextWriter writer = new StreamWriter(filePath, append))
                {
                    FileRW.Write(writer, dicToWrite);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Logger.Write(ex.Message);
            }
        }

        /// <summary>
        /// XML to Dictionary
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Dictionary<string, GPOMember> ReadFromXmlFileEx(string filePath)
        {
            // Any failure, including a missing or malformed file, returns null.
            // InitiallizeGPOTable treats that null as the signal to build and save the default
            // table.
            try
            {
                Dictionary<string, GPOMember> gPOMember = new Dictionary<string, GPOMember>();
                using (TextReader reader = new StreamReader(filePath))
                {
                     FileRW.Read(reader, gPOMember);
                }
                return gPOMember;
            }
            catch (Exception ex)
            {
                ErrorLog.Logger.Write(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Each value is cast to GPOMember, so a dictionary holding any other value type throws
        /// InvalidCastException before anything is serialized.
        /// </summary>
        private static void Write(TextWriter writer, IDictionary dic)
        {
            List<Entry> entries = new List<Entry>(dic.Count);
            foreach (var key in dic.Keys)
            {
                entries.Add(new Entry(key, (GPOMember)dic[key]));
            }

            XmlSerializer serializer = new XmlSerializer(typeof(List<Entry>));
            serializer.Serialize(writer, entries);
        }
        private static void Read(TextReader reader, IDictionary dic)
        {
            // The target is emptied first, so it ends up holding only the file's entries. If the
            // file has a duplicate key, the indexer assignment keeps the later entry.
            dic.Clear();
            XmlSerializer deserializer = new XmlSerializer(typeof(List<Entry>));
            List<Entry> entries = (List<Entry>)deserializer.Deserialize(reader);

            foreach (var entry in entries)
            {
                dic[entry.Key] = entry.Value;
            }
        }
    }
    /// <summary>
    /// XmlSerializer needs public fields or properties and a public parameterless constructor,
    /// which is why this pair type exists alongside the dictionary.
    /// </summary>
    public class Entry
    {
        public object Key;
        public GPOMember Value;

        public Entry() { }

        public Entry(object key, GPOMember value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
