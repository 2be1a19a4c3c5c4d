using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RemoteLibrary
{
    /// <summary>
    /// Windows' Group Policy COM interface. COM calls by vtable slot, so every method stands in
    /// the interface's order, also those this library does not call; each returns its HRESULT.
    /// </summary>
    [ComImport, Guid("EA502723-A23D-11d1-A7D3-0000F87571E3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [CoClass(typeof(GroupPolicyObjectClass))]
    public interface IGroupPolicyObject
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value, so a failing call gives a nonzero
        /// code instead of throwing and each caller has to check it.
        /// </summary>
        [PreserveSig]
        uint New([MarshalAs(UnmanagedType.LPWStr)] string domainName, [MarshalAs(UnmanagedType.LPWStr)] string displayName, uint flags);

        [PreserveSig]
        uint OpenDSGPO([MarshalAs(UnmanagedType.LPWStr)] string path, uint flags);

        [PreserveSig]
        uint OpenLocalMachineGPO(uint flags);

        [PreserveSig]
        uint OpenRemoteMachineGPO([MarshalAs(UnmanagedType.LPWStr)] string computerName, uint flags);

        /// <summary>
        /// LPStruct passes each Guid by pointer, which is how the native method takes its GUID
        /// arguments.
        /// </summary>
        [PreserveSig]
        uint Save([MarshalAs(UnmanagedType.Bool)] bool machine, [MarshalAs(UnmanagedType.Bool)] bool add, [MarshalAs(UnmanagedType.LPStruct)] Guid extension, [MarshalAs(UnmanagedType.LPStruct)] Guid app);

        [PreserveSig]
        uint Delete();

        /// <summary>
        /// The StringBuilder needs a capacity of at least maxLength characters, because native code
        /// writes up to that many into it.
        /// </summary>
        [PreserveSig]
        uint GetName([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxLength);

        [PreserveSig]
        uint GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxLength);

        [PreserveSig]
        uint SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string name);

        [PreserveSig]
        uint GetPath([MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);

        [PreserveSig]
        uint GetDSPath(uint section, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);

        [PreserveSig]
        uint GetFileSysPath(uint section, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);

        /// <summary>
        /// key is a native registry handle for the chosen section, and the caller owns it.
        /// </summary>
        [PreserveSig]
        uint GetRegistryKey(uint section, out IntPtr key);

        [PreserveSig]
        uint GetOptions(out uint options);

        [PreserveSig]
        uint SetOptions(uint options, uint mask);

        [PreserveSig]
        uint GetType(out uint gpoType);

        [PreserveSig]
        uint GetMachineName([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxLength);

        [PreserveSig]
        uint GetPropertySheetPages(out IntPtr pages, out uint pageCount);
    }

    /// <summary>
    /// The Group Policy COM class that `new IGroupPolicyObject()` creates.
    /// </summary>
    [ComImport, Guid("EA502722-A23D-11d1-A7D3-0000F87571E3")]
    public class GroupPolicyObjectClass
    {
    }
}
