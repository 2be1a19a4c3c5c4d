namespace RemoteLibrary
{
    /// <summary>
    /// Sections of a Group Policy object, numbered as the Group Policy API numbers them.
    /// </summary>
    public enum GroupPolicySection
    {
        Root = 0,
        User = 1,
        Machine = 2
    }
}
