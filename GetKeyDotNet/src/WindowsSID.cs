using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Principal;

namespace GetKeyDotNet
{
	public class WindowsSID
	{
    // BOOL LookupAccountName(
    //   LPCTSTR lpSystemName,  // pointer to string for system name
    //   LPCTSTR lpAccountName, // pointer to string for account name
    //   PSID Sid,              // pointer to security identifier
    //   LPDWORD cbSid,         // pointer to size of security identifier
    //   LPTSTR ReferencedDomainName,  // pointer to string for referenced domain
    //   LPDWORD cchReferencedDomainName,  // pointer to size of domain string
    //   PSID_NAME_USE peUse    // pointer to SID type
    // );
    [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool LookupAccountName(
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpSystemName,
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpAccountName,
		IntPtr Sid,
        ref uint cbSid,
        StringBuilder ReferencedDomainName,
        ref uint cbReferencedDomainName,
		ref IntPtr peUse
    );

    // BOOL ConvertSidToStringSid(
    //   PSID Sid,               // binary SID
    //   LPTSTR *StringSid   // string SID
    // );
    [DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
    private static extern bool ConvertSidToStringSid(
		IntPtr Sid,
		ref IntPtr StringSid
    );

		public static string GetSID(string sAccountName)
		{
			int iErrorNo;
			uint SidDataLength = 256;
			IntPtr pSidData = System.Runtime.InteropServices.Marshal.AllocHGlobal ((int)SidDataLength);
			IntPtr peUse = System.IntPtr.Zero;
			StringBuilder ReferencedDomainNamelData= new StringBuilder(256);
			uint ReferencedDomainNamelDataLen= (uint)ReferencedDomainNamelData.Capacity;

			string sSystemName = null;
			if (LookupAccountName(ref sSystemName, ref sAccountName, pSidData
				, ref SidDataLength, ReferencedDomainNamelData,
				ref ReferencedDomainNamelDataLen, ref peUse) == false)
			{
				iErrorNo = Marshal.GetLastWin32Error();
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pSidData);
				throw new Exception(string.Format("LookupAccountName error={0}", iErrorNo));
			}

			IntPtr pSid = IntPtr.Zero;
			if (ConvertSidToStringSid(pSidData, ref pSid) == false)
			{
				iErrorNo = Marshal.GetLastWin32Error();
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pSidData);
				throw new Exception(string.Format("ConvertSidToStringSid error={0}", iErrorNo));
			}

			string sSid = Marshal.PtrToStringAuto(pSid);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pSid);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pSidData);
			return sSid;
		}
	}
}
