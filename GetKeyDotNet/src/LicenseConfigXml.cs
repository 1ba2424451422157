/*
 * Holds four license strings (CPU ID, serial, codeword, support) and stores them as one XML file
 * per product ID in the machine-wide application data folder. Load and Save both get their path
 * from GetLicenseXmlPath, so a product ID always maps to the same file. Save creates the folder
 * when it is absent and writes a Product/panel element with four control children. Load expects
 * that same layout and throws if the file, the panel or any control is missing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;

namespace GetKeyDotNet
{
	public class LicenseConfigXml
	{
		// Cf: https://msdn.microsoft.com/en-us/library/windows/desktop/ee419015(v=vs.85).aspx

		// Program data.

		public static string GetProgramDataPath()
		{
			// CommonApplicationData is the all-users data folder, so every account on the machine
			// resolves to the same path.
			return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		}

		/// <summary>
		/// Relative subfolder placed under the program data path by GetLicenseXmlPath.
		/// </summary>
		private const string FOLDER_PATH    = @"NorleRix\License";
		private const string PANEL_NAME     = "License";

		/// <summary>
		/// For product ID "ABC" the result is the program data path, then FOLDER_PATH, then
		/// "ABC.xml".
		/// </summary>
		public static string GetLicenseXmlPath(string sProductID)
		{
			string sFileName;
			string sProgramDataPath = GetProgramDataPath();
			sFileName               = string.Format(@"{0}.xml", sProductID);
			return Path.Combine(Path.Combine(sProgramDataPath, FOLDER_PATH), sFileName);
		}

		/// <summary>
		/// Fields start empty rather than null, so the getters return empty strings before Load or
		/// any setter runs.
		/// </summary>
		public LicenseConfigXml()
		{
			m_sCpuID    = "";
			m_sSerial   = "";
			m_sCodeword = "";
			m_sSupport  = "";
		}

		//------------------------------------------------------
		// プロパティ

		private string m_sCpuID;
		private string m_sSerial;
		private string m_sCodeword;
		private string m_sSupport;

		public string CpuID
		{
			get { return m_sCpuID; }
			set { m_sCpuID = value; }
		}

		public string Serial
		{
			get { return m_sSerial; }
			set { m_sSerial = value; }
		}

		public string Codeword
		{
			get { return m_sCodeword; }
			set { m_sCodeword = value; }
		}

		public string Support
		{
			get { return m_sSupport; }
			set { m_sSupport = value; }
		}


		//======================================================
		// ディレクトリ作成
		//======================================================

		public static void CreateEveryoneDirectory(string sPath)
		{
			// ContainerInherit and ObjectInherit make this rule apply to subfolders and files
			// later created inside the directory.
			FileSystemAccessRule acr = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl,
			                                                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
			                                                    PropagationFlags.None, AccessControlType.Allow);
			DirectorySecurity ds = new DirectorySecurity();
			ds.AddAccessRule(acr);
			try
			{
				// Callers learn whether this worked by checking if the directory exists
				// afterwards, as Save does.
				Directory.CreateDirectory(sPath, ds);
			}
			catch (Exception err)
			{
			}
		}


		//======================================================
		// ファイルロード
		//======================================================

		//---------------------
		// データ取得

		private string GetControlValue(XmlNode baseNode, string sID)
		{
			// sID is inserted verbatim, so "SERIAL" yields control[@id='SERIAL'][@type='value'].
			// Only the first matching child of baseNode is used.
			string sPath = string.Format(@"control[@id='{0}'][@type='value']", sID);
			XmlNode control = baseNode.SelectSingleNode(sPath);
			if (control == null)
			{
				throw new Exception(string.Format("Not found node '{0}'.", sID));
			}
			return control.InnerText;
		}

		//---------------------
		// ロード

		public void Load(string sProductID)
		{
			// Uses the same path rule as Save, so this reads the file that Save wrote for the same
			// product ID.
			string sFilePath = LicenseConfigXml.GetLicenseXmlPath(sProductID);

			if (System.IO.File.Exists(sFilePath) == false)
			{
				throw new Exception(string.Format("Not found xml file '{0}'.", sFilePath));
			}

			XmlDocument xml = new XmlDocument();
			xml.Load(sFilePath);

			//---------------------------------------

			XmlNode baseNode = xml.SelectSingleNode("/Product/panel");
			// The document root must be Product with a panel child. The attributes that Save
			// writes on these elements are not checked.
			if (baseNode == null)
			{
				throw new Exception(string.Format("Not found base node '{0}'.", sFilePath));
			}

			//---------------------------------------

			m_sCpuID    = GetControlValue(baseNode, "CPUID");
			// Fields are assigned one at a time, so if SERIAL or a later control is missing, the
			// fields assigned before it already hold the new values when the exception propagates.
			m_sSerial   = GetControlValue(baseNode, "SERIAL");
			m_sCodeword = GetControlValue(baseNode, "CODEWORD");
			m_sSupport  = GetControlValue(baseNode, "SUPPORT");
		}


		//======================================================
		// ファイル出力
		//======================================================

		private void AddControlValue(XmlTextWriter xmlWriter, string sID, string sValue)
		{
			// Produces control id="..." type="value" with the value as text, which is the shape
			// GetControlValue looks for.
			xmlWriter.WriteStartElement("control");
			xmlWriter.WriteAttributeString("id"  , sID);
			xmlWriter.WriteAttributeString("type", "value");
			xmlWriter.WriteString(sValue);
			xmlWriter.WriteEndElement();
		}


		public void Save(string sProductID)
		{
			string sFilePath  = LicenseConfigXml.GetLicenseXmlPath(sProductID);
			string sDirectory = System.IO.Path.GetDirectoryName(sFilePath);
			// The second Exists check turns a failed directory creation into an exception here.
			if (System.IO.Directory.Exists(sDirectory) == false)
			{
				CreateEveryoneDirectory(sDirectory);
				if (System.IO.Directory.Exists(sDirectory) == false)
				{
					throw new Exception(string.Format("Create directory error '{0}'.", sDirectory));
				}
			}

			// A UTF8Encoding built with no arguments writes no byte-order mark. Passing
			// append=false to StreamWriter overwrites any existing file.
			UTF8Encoding uenc = new UTF8Encoding();
			using (StreamWriter sw = new StreamWriter(sFilePath, false, uenc))
			using (XmlTextWriter xmlWriter = new XmlTextWriter(sw))
			{
				try
				{
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("Product");
					xmlWriter.WriteAttributeString("name"   , sProductID);
					// Load ignores the version attribute.
					xmlWriter.WriteAttributeString("version", "1");
					xmlWriter.WriteStartElement("panel");
					xmlWriter.WriteAttributeString("id", PANEL_NAME);
					xmlWriter.WriteAttributeString("enabled", "True");

					AddControlValue(xmlWriter, "CPUID"   , m_sCpuID);
					AddControlValue(xmlWriter, "SERIAL"  , m_sSerial);
					AddControlValue(xmlWriter, "CODEWORD", m_sCodeword);
					AddControlValue(xmlWriter, "SUPPORT" , m_sSupport);

					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				catch
				{
				}
				finally
				{
					// WriteEndDocument closes any elements still open, so the document end is
					// written even if writing stopped partway.
					xmlWriter.WriteEndDocument();
				}
			}
		}
	}	// End of class
} // End of namespace
