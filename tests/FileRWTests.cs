using System.Collections.Generic;
using System.IO;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class FileRWTests
    {
        [Fact]
        public void ConfigFileKeepsTheFirstValuesEncrypted()
        {
            // ConfigFile works under the current directory's Config folder, and that directory is
            // process-wide, so the finally block puts it back.
            string oldDirectory = Directory.GetCurrentDirectory();
            string dir = TempFolder.Create();
            Directory.SetCurrentDirectory(dir);
            try
            {
                // The Korean password checks that non-ASCII text survives the encryption.
                string name = "server", port = "9000", ftp = "/share", user = "kim", password = "비밀번호";
                FileRW.ConfigFile("conn.cfg", ref name, ref port, ref ftp, ref user, ref password);
                string path = Path.Combine(dir, "Config", "conn.cfg");
                string stored = File.ReadAllText(path);
                Assert.DoesNotContain("server", stored);
                // No commas means the fields are not stored as a plain comma-separated list.
                Assert.DoesNotContain(",", stored);

                // Once the file exists, its values win: the ref arguments are overwritten and the
                // file stays byte for byte the same.
                name = "other"; port = "1"; ftp = "/"; user = "lee"; password = "x";
                FileRW.ConfigFile("conn.cfg", ref name, ref port, ref ftp, ref user, ref password);
                Assert.Equal(new[] { "server", "9000", "/share", "kim", "비밀번호" }, new[] { name, port, ftp, user, password });
                Assert.Equal(stored, File.ReadAllText(path));

                // A plain comma-separated file is read as it is, then rewritten in encrypted form.
                File.WriteAllText(path, "a,b,c,d,e,");
                FileRW.ConfigFile("conn.cfg", ref name, ref port, ref ftp, ref user, ref password);
                Assert.Equal(new[] { "a", "b", "c", "d", "e" }, new[] { name, port, ftp, user, password });
                Assert.DoesNotContain(",", File.ReadAllText(path));
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDirectory);
            }
        }

        [Fact]
        public void FileWriteThenFileReadGivesTheTextBack()
        {
            string path = Path.Combine(TempFolder.Create(), "text.txt");
            // Reading a file that does not exist gives null rather than throwing.
            Assert.Null(FileRW.FileRead(path));

            FileRW.FileWrite(path, "첫 줄\nsecond");
            // Each line is written with its own newline, so the text comes back with a trailing
            // "\n".
            Assert.Equal("첫 줄\nsecond\n", FileRW.FileRead(path));
        }

        [Fact]
        public void DeleteFileOrFolderRemovesAFolderWithAllItHoldsAndAFile()
        {
            string root = TempFolder.Create();
            string folder = Path.Combine(root, "폴더");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
            string file = Path.Combine(root, "single.txt");
            File.WriteAllText(file, "c");
            string kept = Path.Combine(root, "kept.txt");
            // kept.txt shows that deleting the folder and file does not reach their siblings.
            File.WriteAllText(kept, "d");

            FileRW.DeleteFileOrFolder(folder);
            FileRW.DeleteFileOrFolder(file);
            // A path that does not exist must pass without an exception.
            FileRW.DeleteFileOrFolder(Path.Combine(root, "missing"));

            Assert.False(Directory.Exists(folder));
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(kept));
        }

        [Fact]
        public void XmlFileKeepsTheEntriesAndABadFileGivesNull()
        {
            LogFile.DirPath = TempFolder.Create();
            string path = Path.Combine(LogFile.DirPath, "members.xml");
            var members = new Dictionary<string, GPOMember>
            {
                { "one", new GPOMember { RegistryHive = "HKLM", RegistryPath = @"Software\X", ValueName = "NoFind", ValueType = "REG_DWORD", EnabledValue = "1", DisabledValue = "0" } },
                { "two", new GPOMember { RegistryHive = "Users", ValueName = "NoDrives" } },
            };
            FileRW.WriteToXmlFileEx(path, members);

            var read = FileRW.ReadFromXmlFileEx(path);
            // Keys come back in the order they were written.
            Assert.Equal(new[] { "one", "two" }, read.Keys);
            Assert.Equal(@"Software\X", read["one"].RegistryPath);
            Assert.Equal("0", read["one"].DisabledValue);
            Assert.Equal("NoDrives", read["two"].ValueName);

            File.WriteAllText(path, "not xml");
            Assert.Null(FileRW.ReadFromXmlFileEx(path));
            // The bad file logs exactly one line under DirPath's Log folder.
            Assert.Single(File.ReadAllLines(Path.Combine(LogFile.DirPath, "Log", "ErrorLog.txt")));
        }

        [Fact]
        public void GpoTableStartsWithTheDefaultsAndIsSaved()
        {
            LogFile.DirPath = TempFolder.Create();
            // Besides filling dicMember, this saves the table as GPOSaved.xml under DirPath.
            ComputerGroupPolicyObject.InitiallizeGPOTable();

            var ids = new[] { "fff", "Drive_Maps.allow_unc_drive_paths", "Devices.allow_unc_drive_paths" };
            Assert.Equal(ids, ComputerGroupPolicyObject.dicMember.Keys);
            Assert.Equal("XXXNoFind", ComputerGroupPolicyObject.dicMember[ids[2]].ValueName);
            Assert.Equal(ids, FileRW.ReadFromXmlFileEx(Path.Combine(LogFile.DirPath, "GPOSaved.xml")).Keys);
        }
    }
}
