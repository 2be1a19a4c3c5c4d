using System.Runtime.InteropServices;

// GroupPolicyObject reads this GUID as the extension ID it saves policy with.
[assembly: Guid("6f0d3c1e-8a47-4b2f-9e5d-2c7b91a4f3d8")]
