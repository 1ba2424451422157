/*
 * Keeps one product's license fields (codeword, CPU ID, serial, support) and moves them between a
 * profile section named "HyperGEAR" and a LicenseConfigXml store. Load reads every field from the
 * profile through WindowsProfile and turns to the XML store only when no codeword is found. Save
 * writes the current fields to the profile and then to the XML store.
 */
using System;
using System.Management;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace GetKeyDotNet
{
	public class LicenseConfig
	{

		private string m_sProductID;
		private string m_sCpuID;
		private string m_sSerial;
		private string m_sCodeword;
		private string m_sSupport;

		private LicenseConfigXml m_licenseConfigXml;

		private const string SECTIONNAME = "HyperGEAR";

		public LicenseConfig(string sProductID)
		{

			m_sProductID = sProductID;
			m_sCpuID = "";
			m_sSerial = "";
			m_sCodeword = "";
			m_sSupport = "";
            m_licenseConfigXml = new LicenseConfigXml();
		}

		public string CpuID
		{
			get
			{
				return m_sCpuID;
			}
			set
			{
				m_sCpuID = value;
			}
		}


		public string Serial
		{
			get
			{
				return m_sSerial;
			}
			set
			{
				m_sSerial = value;
			}
		}


		public string Codeword
		{
			get
			{
				return m_sCodeword;
			}
			set
			{
				m_sCodeword = value;
			}
		}


		public string Support
		{
			get
			{
				return m_sSupport;
			}
			set
			{
				m_sSupport = value;
			}
		}


		public void Load()
		{

			// Key names are the product ID plus a suffix, so product "AB" reads "ABCPUID",
			// "ABSERIAL" and "ABSUPPORT", while the codeword sits under "AB" itself.
			string sCpuKey = string.Format("{0}CPUID", m_sProductID);
			string sSerialKey = string.Format("{0}SERIAL", m_sProductID);
			string sSupportKey = string.Format("{0}SUPPORT", m_sProductID);

			m_sCodeword = WindowsProfile.GetValue(SECTIONNAME, m_sProductID, "");
			m_sCpuID = WindowsProfile.GetValue(SECTIONNAME, sCpuKey, "");
			m_sSerial = WindowsProfile.GetValue(SECTIONNAME, sSerialKey, "");
            m_sSupport = WindowsProfile.GetValue(SECTIONNAME, sSupportKey, "");
			

			// An empty codeword sends Load to the XML store, whose values replace all four fields,
			// including any found in the profile.
			if (string.IsNullOrEmpty(m_sCodeword))
			{

				try
				{
					m_licenseConfigXml.Load(m_sProductID);

					m_sCodeword = m_licenseConfigXml.Codeword;
					m_sCpuID = m_licenseConfigXml.CpuID;
					m_sSerial = m_licenseConfigXml.Serial;
                    m_sSupport = m_licenseConfigXml.Support;
				}
				catch (Exception ex)
				{
                    // Any exception is recorded and cleared, so Load returns normally with
                    // whatever values were set before the failure.
                    ProjectData.SetProjectError(ex);
					ProjectData.ClearProjectError();
				}
			}
		}




		public void Save()
		{

            string sIDKey = string.Format("{0}ID", m_sProductID);
			string sCpuKey = string.Format("{0}CPUID", m_sProductID);
			string sSerialKey = string.Format("{0}SERIAL", m_sProductID);
			string sSupportKey = string.Format("{0}SUPPORT", m_sProductID);

            WindowsProfile.SetValue(SECTIONNAME, m_sProductID, m_sCodeword, true);
			// Save writes a fixed value under the product ID plus "ID". Load does not read this
			// key.
			WindowsProfile.SetValue(SECTIONNAME, sIDKey, "2", true);
			WindowsProfile.SetValue(SECTIONNAME, sCpuKey, m_sCpuID, true);

			// Empty serial or support values are not written, so values stored earlier stay in the
			// profile.
			if (!string.IsNullOrEmpty(m_sSerial))
			{
				WindowsProfile.SetValue(SECTIONNAME, sSerialKey, m_sSerial, true);
			}

			if (!string.IsNullOrEmpty(m_sSupport))
			{
				WindowsProfile.SetValue(SECTIONNAME, sSupportKey, m_sSupport, true);
			}

			// The XML store gets all four fields, empty ones included.
			m_licenseConfigXml.CpuID = m_sCpuID;
			m_licenseConfigXml.Serial = m_sSerial;
			m_licenseConfigXml.Codeword = m_sCodeword;
			m_licenseConfigXml.Support = m_sSupport;
			m_licenseConfigXml.Save(m_sProductID);
		} 
    }
}
