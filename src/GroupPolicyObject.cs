/*
 * Wraps the Group Policy object COM interface to open the local or a remote machine's policy
 * object, read and write registry-based policy values in it, and save it. The public static
 * SetPolicySetting and GetPolicySetting split a HIVE\path!valueName string with GetParsingData.
 * They then construct a local ComputerGroupPolicyObject on a dedicated STA thread, take the root
 * registry key for the section and do the work, with the set path also calling Save. An exception
 * raised on that thread is captured and rethrown to the caller. The class also keeps a static
 * table of GPOMember entries, which is loaded once from an XML file or seeded from parallel
 * arrays.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using System.Text;
using System.Collections.Generic;

namespace RemoteLibrary
{
    public abstract class GroupPolicyObject
    {

        /// <summary>
        /// Used as the capacity of the buffer that GetPathTo passes to GetFileSysPath.
        /// </summary>
        protected const int MaxLength = 1024;
        /// <summary>
        /// The base constructor assigns this before a derived constructor body runs, so the Open
        /// calls in ComputerGroupPolicyObject can rely on it. Delete sets it to null, after which
        /// any call on the object throws NullReferenceException.
        /// </summary>
        protected IGroupPolicyObject Instance;
        /// <summary>
        /// Passed unchanged as the third argument of both Save calls.
        /// </summary>
        private static readonly Guid gpoId = new Guid("{35378EAC-683F-11D2-A89A-00C04FBBCFA2}");
        /// <summary>
        /// Comes from the executing assembly's GuidAttribute. Without that attribute, GetAttribute
        /// returns null and reading Value fails in the type initializer, which makes every use of
        /// the type throw TypeInitializationException.
        /// </summary>
        private static readonly Guid extensionId = new Guid(GetAttribute<GuidAttribute>(Assembly.GetExecutingAssembly()).Value);

        /// <summary>
        /// GroupPolicySection에 대한 경로를 가져옵니다.
        /// </summary>
        /// <param name="section">보고자 하는 영역</param>
        /// <returns>section에 대한 경로</returns>
        public abstract string GetPathTo(GroupPolicySection section);

        /// <summary>
        /// Returns the first matching attribute, searching inherited ones too, or null when there
        /// is none.
        /// </summary>
        private static T GetAttribute<T>(ICustomAttributeProvider value) where T : Attribute
        {
            object[] attributes = value.GetCustomAttributes(typeof(T), true);
            return attributes.Length > 0 ? (T)attributes[0] : default(T);
        }

        /// <summary>
        /// Because the constructor is internal, only types in this assembly can derive from the
        /// class.
        /// </summary>
        internal GroupPolicyObject()
        {
            Instance = GetInstance();
        }

        /// <summary>
        /// The first call passes true to save the machine section and the second passes false to
        /// save the user section. Each call must return 0. If the machine save fails, the user save
        /// is never attempted.
        /// </summary>
        public void Save()
        {
            if (Instance.Save(true, true, gpoId, extensionId) != 0)
            {
                throw new Exception("GPT.ini file update failed");
            }

            if (Instance.Save(false, true, gpoId, extensionId) != 0)
            {
                throw new Exception("GPT file update failed");
            }
        }

        /// <summary>
        /// The object is unusable after a successful delete, because Instance is cleared.
        /// </summary>
        public void Delete()
        {
            if (Instance.Delete() != 0)
            {
                throw new Exception("Failed to delete an object from the repository");
            }

            Instance = null;
        }

        /// <summary>
        /// GroupPolicySection에 대한 Group Policy object you options을 가지고 RegistryKey를 가져옵니다.
        /// </summary>
        /// <param name="section">가져 오려면 그룹 정책 섹션</param>
        /// <returns>RegistryKey에 대한 그룹 정책</returns>
        public RegistryKey GetRootRegistryKey(GroupPolicySection section)
        {
            IntPtr key;
            // The section enum value is passed straight to the API as a uint. Any non-zero result
            // is reported as an exception naming the section.
            if (Instance.GetRegistryKey((uint)section, out key) != 0)
            {
                throw new Exception(String.Format("Failed to load information GroupPolicySection.{0}", Enum.GetName(typeof(GroupPolicySection), section)));
            }

            // ownsHandle is true, so disposing the returned RegistryKey closes the policy registry
            // handle. The callers in this class dispose it with using.
            return RegistryKey.FromHandle(new Microsoft.Win32.SafeHandles.SafeRegistryHandle(key, true), RegistryView.Default);
        }

        /// <summary>
        /// Creates the COM instance that every other member calls through. The constructor calls it
        /// once per object.
        /// </summary>
        protected static IGroupPolicyObject GetInstance()
        {
            return new IGroupPolicyObject();
        }
    }
    /// <summary>
    /// Converts two options into the flag word that the Open calls expect. For example, (true,
    /// false) gives 1, (true, true) gives 3, and (false, false) gives 0.
    /// </summary>
    public class GroupPolicyObjectSettings
    {
        /// <summary>
        /// Option of whether the load registry information immediately.
        /// </summary>
        public readonly bool LoadRegistryInformation = true;

        /// <summary>
        /// readonly의 경우 변경된 데이터로 GroupPolicyObject를 저장하면 예외가 반환됩니다.
        /// </summary>
        public readonly bool Readonly = false;

        /// <summary>
        /// These are bit values combined with OR in ToFlags, so both options can be set together.
        /// </summary>
        private const uint gpoOpenLoadRegistry = 1;
        private const uint gpoOpenReadonly = 2;

        /// <summary>
        /// 그룹 정책 개체 옵션에 대한 옵션을 생성 할 수있는 기회 제공.
        /// </summary>
        /// <param name="loadRegistryInfo">등록 정보를로드하려면 긍정적 인지 여부</param>
        /// <param name="readOnly">정책이 변경되었습니다면, 해당 컴퓨터 그룹 정책 개체가 개체를 저장하는 경우 Exception을 TRUE를 반환됩니다.  객체 예외가 발생되지 않습니다.</param>
        public GroupPolicyObjectSettings(bool loadRegistryInfo = true, bool readOnly = false)
        {
            LoadRegistryInformation = loadRegistryInfo;
            Readonly = readOnly;
        }

        /// <summary>
        /// Converts property values to flag value.
        /// </summary>
        /// <returns></returns>
        internal uint ToFlags()
        {
            uint flags = 0;

            if (LoadRegistryInformation)
            {
                flags |= gpoOpenLoadRegistry;
            }

            if (Readonly)
            {
                flags |= gpoOpenReadonly;
            }

            return flags;
        }
    }
    /// <summary>
    /// The concrete policy object for a machine. IsLocal records which constructor opened it.
    /// </summary>
    public class ComputerGroupPolicyObject : GroupPolicyObject
    {
        public readonly bool IsLocal;
        /// <summary>
        /// A null options argument means load registry information and stay writable. Any non-zero
        /// result from OpenLocalMachineGPO aborts construction with an exception.
        /// </summary>
        public ComputerGroupPolicyObject(GroupPolicyObjectSettings options = null)
        {
            options = options ?? new GroupPolicyObjectSettings(true, false);

            if (Instance.OpenLocalMachineGPO(options.ToFlags()) != 0)
            {
                throw new Exception("You can write Open failed local computer Group Policy Object");
            }

            IsLocal = true;
        }
        /// <summary>
        /// Used to update and delete the group object are not delivered to the computer remotely.
        /// Not create.
        /// </summary>
        /// <param name="computerName">Remote computer name to open</param>
        /// <param name="options">Group Policy object options</param>
        public ComputerGroupPolicyObject(string computerName, GroupPolicyObjectSettings options = null)
        {
            // Uses the same defaults as the local constructor, but opens the policy object of the
            // named computer. A failure message includes the computer name.
            options = options ?? new GroupPolicyObjectSettings(true, false);

            if (Instance.OpenRemoteMachineGPO(computerName, options.ToFlags()) != 0)
            {
                throw new Exception(String.Format("Group Policy object to open on computers remotely Open failure.{0}", computerName));
            }

            IsLocal = false;
        }

        /// <summary>
        /// 컴퓨터 그룹 정책 개체에 그룹 정책 레지스트리 항목을 설정합니다.
        /// </summary> 
        /// <param name="registryInformation">GPO 레지스트리에서 경로 목록 정의 기호 '!' 세로넷</param> 
        /// <param name="settingValue">GPO 레지스트리에서 경로 목록 정의 기호 '!' 세로넷(null의 경우 삭제)</param> 
        /// <param name ="registryValueKind">GPO 레지스트리에서 경로 목록 정의 기호 '!' 세로넷</param> 
        public static void SetPolicySetting(string registryInformation, string settingValue, RegistryValueKind registryValueKind)
        {
            // WinAPI를 호출 하려면 STA 조정해야합니다.
            GroupPolicySection section;
            string valueName;
            // For example, HKLM\Software\Policies\X!Y gives the Machine section, subKeyPath
            // Software\Policies\X and valueName Y.
            string subKeyPath = GetParsingData(registryInformation, out valueName, out section);

            Exception error = null;
            // The lambda writes to the captured variable error. Join completes before error is
            // read, so the caller sees the worker's result.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    // Each call opens a fresh local-machine policy object with default options, so
                    // this method always targets the local computer.
                    var policyObject = new ComputerGroupPolicyObject();
                    using (var root = policyObject.GetRootRegistryKey(section))
                    {
                        if (settingValue != null)
                        {
                            // CreateSubKey also creates any missing intermediate keys, so writing
                            // to a new policy path needs no prior setup.
                            using (var key = root.CreateSubKey(subKeyPath))
                            {
                                key.SetValue(valueName, settingValue, registryValueKind);
                            }
                        }
                        else
                        {
                            // A null settingValue deletes the value; a missing key or value means
                            // nothing to delete.
                            using (var key = root.OpenSubKey(subKeyPath, true))
                            {
                                if (key != null)
                                {
                                    // With false as the second argument, a value that does not
                                    // exist is ignored instead of throwing.
                                    key.DeleteValue(valueName, false);
                                }
                            }
                        }
                    }
                    // Save runs after both branches, even a delete that found nothing, and each
                    // save writes both the machine and the user section.
                    policyObject.Save();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });

            // The apartment state must be set before Start. Changing it after the thread has
            // started is not allowed.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
            {
                // The exception object from the worker thread is thrown here, so the caller sees
                // its type and message.
                throw error;
            }
        }
        /// <summary>
        /// 컴퓨터 그룹 정책 개체에 그룹 정책 레지스트리 항목을 제공합니다.
        /// 결과가 null의 경우 해당 값이 null입니다.
        /// </summary> 
        /// <param name="registryInformation">GPO 레지스트리에서 경로 목록 정의 기호 '!' 세로넷</param> 

        public static object GetPolicySetting(string registryInformation)
        {
            // WinAPI를 호출 하려면 STA 조정해야합니다.
            GroupPolicySection section;
            string valueName;
            // The same parsing rules as SetPolicySetting apply, so a malformed string throws
            // before any thread is created.
            string subKeyPath = GetParsingData(registryInformation, out valueName, out section);

            object value = null;
            Exception error = null;
            // As in SetPolicySetting, an exception on this thread is captured and rethrown here.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    var policyObject = new ComputerGroupPolicyObject();
                    using (var root = policyObject.GetRootRegistryKey(section))
                    {
                        using (var key = root.OpenSubKey(subKeyPath, true))
                        {
                            // A missing key gives null here. GetValue also returns null for a
                            // missing value, so callers cannot tell the two cases apart.
                            if (key == null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = key.GetValue(valueName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });

            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (error != null)
            {
                throw error;
            }

            return value;
        }

        /// <summary>
        /// Splits on '!' and uses the text before the first backslash as the hive. Only
        /// HKEY_LOCAL_MACHINE or HKLM, in any case, selects Machine, and every other hive, such as
        /// HKCU\Software\A!B, selects User. Text after a second '!' is ignored. A string with no
        /// '!' throws IndexOutOfRangeException, and one with no backslash throws
        /// ArgumentOutOfRangeException from Substring.
        /// </summary>
        private static string GetParsingData(string registryInformation, out string valueName, out GroupPolicySection section)
        {
            string[] registryTemp = registryInformation.Split('!');

            string subKeyPath = registryTemp[0];
            string hive = subKeyPath.Substring(0, subKeyPath.IndexOf('\\'));
            subKeyPath = subKeyPath.Substring(subKeyPath.IndexOf('\\') + 1);
            valueName = registryTemp[1];

            if (hive.Equals("HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase) ||
                hive.Equals("HKLM", StringComparison.OrdinalIgnoreCase))
            {
                section = GroupPolicySection.Machine;
            }
            else
            {
                section = GroupPolicySection.User;
            }

            return subKeyPath;
        }

        /// <summary>
        /// GroupPolicySection에 대한 경로를 가져옵니다.
        /// </summary>
        /// <param name="section">보고자 하는 영역</param>/// <returns>section에 대한 폴더의 경로를 나타내는 문자열 값</returns>
        public override string GetPathTo(GroupPolicySection section)
        {
           
            var sb = new StringBuilder(MaxLength);
            

            // The capacity passed here matches the StringBuilder size, so the API is told how much
            // room it may fill.
            if (Instance.GetFileSysPath((uint)section, sb, MaxLength) != 0)
            {
                throw new Exception(String.Format("Failed to obtain path information of GroupPolicySection.{0}", Enum.GetName(typeof(GroupPolicySection), section)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Runs its body at most once per process, guarded by gpoTableLoaded. If GPOSaved.xml under
        /// LogFile.DirPath loads, it becomes the table. Otherwise, the table is built from the
        /// parallel arrays and written to that file.
        /// </summary>
        public static void InitiallizeGPOTable()
        {
            if (!gpoTableLoaded)
            {
                Dictionary<string, GPOMember> dicMemberLoaded = FileRW.ReadFromXmlFileEx(LogFile.DirPath + "\\GPOSaved.xml");
                // Clears the existing dictionary's contents before either branch fills or replaces
                // it.
                dicMember.Clear();// 기존 선언된 배열 초기화 & 메모리 배열 초기화 
                if (dicMemberLoaded == null)
                {
                    // The loop length comes from sCPIDs, and entry i in every other array belongs
                    // to the same ID. Each array must therefore be at least as long as sCPIDs.
                    for (int i = 0; i < sCPIDs.Length; i++)
                    {
                        var gpoMember = new GPOMember();
                        gpoMember.RegistryHive = HKeys[i];


                        // The path is chosen by the operating system's bitness, not the process's,
                        // so a 32-bit process on 64-bit Windows gets sPath64bit.
                        if (Environment.Is64BitOperatingSystem)
                            gpoMember.RegistryPath = sPath64bit[i];
                        else
                            gpoMember.RegistryPath = sPath32bit[i];


                        gpoMember.ValueName = sNames[i];
                        gpoMember.ValueType = sTypes[i];
                        gpoMember.EnabledValue = sEnabled[i];
                        gpoMember.DisabledValue = sDisabled[i];

                        // A repeated ID keeps its first definition, and later duplicates are
                        // skipped.
                        if (!dicMember.ContainsKey(sCPIDs[i]))
                            dicMember.Add(sCPIDs[i], gpoMember);
                    };
                    // A failed write is only logged, and the table is still marked loaded, so
                    // later calls neither retry the write nor rebuild the table.
                    FileRW.WriteToXmlFileEx(LogFile.DirPath + "\\GPOSaved.xml", dicMember, false);
                }
                else // XML 파일 내용 List 값으로 Load
                {
                    // The field is replaced by a new dictionary. Code that kept a reference to the
                    // old dictionary still holds the one that was just cleared.
                    dicMember = dicMemberLoaded;
                }
                gpoTableLoaded = true;
            }
        }
        public static string[] sGroupMembers = { "Userconfig_Control Panel_CP_NoViewOnDrive",
                                                "Userconfig_System_RestrictDrives",
                                                "Userconfig_Windows Explorer_NoFind"};
        /// <summary>
        /// These are the keys of dicMember. Index i here lines up with index i in HKeys, the two
        /// path arrays, sNames, sTypes, sEnabled and sDisabled.
        /// </summary>
        static string[] sCPIDs = { "fff",
                                        "Drive_Maps.allow_unc_drive_paths",
                                        "Devices.allow_unc_drive_paths"};
        /// <summary>
        /// Stored on GPOMember as plain text. Nothing here uses it to pick a registry section.
        /// </summary>
        static string[] HKeys = {"HKLM",
                                      "HKLM",
                                      "Users",};
        static string[] sPath32bit = { @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer",
                                   @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer" ,
                                   @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer"};
        static string[] sPath64bit = { @"Software\Policies\Microsoft\Windows\Control Panel\Desktop",
                                @"Software\Policies\Microsoft\Windows\Control Panel\Desktop",
                                @"Software\Policies\Microsoft\Windows\Control Panel\Desktop"};

        static string[] sNames = { "XXXNoViewOnDrive",
                                   "XXXRestrictDrives" ,
                                   "XXXNoFind"};

        /// <summary>
        /// The type and the enabled and disabled values are kept as strings and are not converted
        /// or checked when the table is built.
        /// </summary>
        static string[] sTypes = { @"REG_DWORD",
                                   @"REG_DWORD" ,
                                   @"REG_DWORD"};

        static string[] sEnabled = { @"00000000",
                                @"00000000",
                                @"00000000"};

        static string[] sDisabled = { @"ffffffff",
                                 @"ffffffff",
                                 @"ffffffff"};
        /// <summary>
        /// Public, static and mutable. InitiallizeGPOTable replaces it completely whenever the XML
        /// file loads.
        /// </summary>
        public static Dictionary<string, GPOMember> dicMember = new Dictionary<string, GPOMember>();
        private static bool gpoTableLoaded = false;

    }
    /// <summary>
    /// A property bag of strings. Its public parameterless constructor and read-write properties
    /// are what let XmlSerializer round-trip it inside Entry.
    /// </summary>
    public class GPOMember
    {

        private string _RegistryHive;
        public string RegistryHive
        { 
            get { return this._RegistryHive; } 
            set { this._RegistryHive = value; } 
        }

        private string _RegistryPath;
        public string RegistryPath
        {
            get { return this._RegistryPath; }
            set { this._RegistryPath = value; }
        }

        private string _ValueName;
        public string ValueName
        {
            get { return this._ValueName; }
            set { this._ValueName = value; }
        }

        private string _ValueType;
        public string ValueType
        {
            get { return this._ValueType; }
            set { this._ValueType = value; }
        }

        private string _EnabledValue;
        public string EnabledValue
        {
            get { return this._EnabledValue; }
            set { this._EnabledValue = value; }
        }
        private string _DisabledValue;
        public string DisabledValue
        {
            get { return this._DisabledValue; }
            set { this._DisabledValue = value; }
        }

    }


}
