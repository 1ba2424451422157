using System;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace GetKeyDotNet
{
	/// <summary>
	/// Static wrappers over the kernel32 profile API: the non-private calls use win.ini, the
	/// private ones use a named ini file.
	/// </summary>
	public class WindowsProfile
	{
		/// <summary>
		/// ANSI entry points convert through the system code page, so characters outside it do not
		/// survive a write and read back.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetProfileStringA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern uint GetProfileString([MarshalAs(UnmanagedType.LPStr)] string lpszSection,
		                                         [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
		                                         [MarshalAs(UnmanagedType.LPStr)] string lpDefault,
		                                         [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedString,
		                                         uint nSize);
		[DllImport("kernel32", EntryPoint = "WriteProfileStringA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern uint WriteProfileString([MarshalAs(UnmanagedType.LPStr)] string lpszSection,
		                                         [MarshalAs(UnmanagedType.LPStr)] string lpszKeyName,
		                                         [MarshalAs(UnmanagedType.LPStr)] string lpszString);
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileStringA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern uint WritePrivateProfileString([MarshalAs(UnmanagedType.LPStr)] string lpszSection,
		                                        [MarshalAs(UnmanagedType.LPStr)] string lpszKeyName,
		                                        [MarshalAs(UnmanagedType.LPStr)] string lpszString,
		                                        [MarshalAs(UnmanagedType.LPStr)] string lpszFileName);
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileStringA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern uint GetPrivateProfileString([MarshalAs(UnmanagedType.LPStr)] string lpszSection,
		                                      [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
		                                      [MarshalAs(UnmanagedType.LPStr)] string lpDefault,
		                                      [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedString,
		                                      uint nSize,
		                                      [MarshalAs(UnmanagedType.LPStr)] string lpFileName);
		/// <summary>
		/// Computed on the first SetValue that asks for the virtual store; empty means not yet
		/// computed.
		/// </summary>
		private static string VirtualProfile = "";

		// Return the string value of specific key in existing section. Windows vista
		// and other platform will read from virtual store, inside %LocalAppData%\VirtualStore folder.
		public static string GetValue(string sSection, string sKey, string sDefault)
		{
			// Values longer than the size passed to the API come back truncated rather than
			// failing.
			StringBuilder stringBuilder = new StringBuilder(2048);
			// One less than the capacity is passed so the terminating null the API writes stays
			// inside the buffer.
			uint num = GetProfileString(sSection, sKey, sDefault, stringBuilder, unchecked((uint)(stringBuilder.Capacity - 1)));
			if (num < (0u))
			{
				return null;
			}
			return stringBuilder.ToString();
		}

		// Writes a string value to a specific key in existing or new section. If necessary, the system creates
		// the section and the key. The specified value is copied to the profile key.
		// It would be stored in real file system. When WriteAlsoToVirtualStore is set to True, the
		// value also written to s virtual store so that it available immediately when the GetValue is being called.
		public static void SetValue(string sSection, string sKey, string sValue, bool WriteAlsoToVirtualStore = false)
		{
			WriteProfileString(sSection, sKey, sValue);
			if (WriteAlsoToVirtualStore)
			{
				if (VirtualProfile.Length==0)
				{
					// Resolves to <LocalApplicationData>\VirtualStore\Windows\win.ini, the
					// per-user copy that redirected reads of win.ini see.
					VirtualProfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VirtualStore\\Windows\\win.ini");
				}
				WritePrivateProfileString(sSection, sKey, sValue , VirtualProfile);
			}
		}

		// Return the string value of specific key in existing section. Windows vista
		// and other platform will read from virtual store, inside %LocalAppData%\VirtualStore folder.
		public static string GetPrivateValue(string sFileName, string sSection, string sKey, string sDefault)
		{
			StringBuilder stringBuilder = new StringBuilder(2048);
			// sFileName is passed unchanged; a bare name without a path is resolved by the API
			// against the Windows directory.
			uint num = GetPrivateProfileString(sSection, sKey, sDefault, stringBuilder, unchecked((uint)(stringBuilder.Capacity - 1)), sFileName);
			if (num < (0u))
			{
				return null;
			}
			return stringBuilder.ToString();
		}
	}
}
