using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml.Serialization;
using System.Management;
using System.Collections;
using System.Collections.Generic;

namespace FlexLMNET
{
	/// <summary>
    /// This class implements a container for license data,
    /// which is serialized to an xml file.
    /// The serialized data is de-serialized when the settings are initiated,
    /// so that stored activation licenses can be restored.
	/// </summary>
	[Serializable]
	public class LicenseSettings
	{
        /// <summary>
        /// The .xml file that contains LicenseSettings, is expected at this path ...
        /// </summary>
		private static readonly string LS_Path = "\\Northwind Labs\\Common";
        /// <summary>
        /// ... with this filename.
        /// </summary>
        private static readonly string LS_Filename = "\\northwind_license.xml";

        /// <summary>
        /// The license is enclosed with begin- and end-identifiers.
        /// </summary>
		private static readonly string LS_StartLicense = "START_LICENSE\n";
		private static readonly string LS_EndLicense = "\nEND_LICENSE";
        /// <summary>
        /// If there is no license data present this default string is used.
        /// </summary>
        private static readonly string LS_Undefined = "";
        /// <summary>
        /// In case no ServerUrl is present in file, use this.
        /// </summary>
		private static readonly string LS_ServerUrl = "http://activate.northwind.example:80/gtlws/soap/Fulfill";

        /// <summary>
        /// The LicenseSettings file currently used...
        /// </summary>
        public string LS_Xmlpath;
        /// <summary>
        /// ... and the contents of such a file.
        /// </summary>
        public string ServerUrl = LS_ServerUrl;
        public string License = LS_Undefined;


        /// <summary>
        /// Copy license file into the LicenseSettings xml file
        /// </summary>
        /// <param name="filePath">path of license file</param>
        /// <returns>-1 if problem occurs</returns>
        public int CopyLicenseFromFile(string filePath)
        {
            int success = 0;
            TextReader textReader = null;
            try
            {
                string LineBuffer;
                // For a missing file, reading Length throws, so the result is -1 before anything
                // is read.
                FileInfo fi = new FileInfo(filePath);
                // The builder starts with the start marker and reserves room for the file plus
                // both markers. A 100-byte file gives 100 + 14 + 12 = 126. The capacity is only a
                // hint, so a longer text still fits.
                StringBuilder licenseText = new StringBuilder(LS_StartLicense, 0,
                    LS_StartLicense.Length, (int)fi.Length + LS_StartLicense.Length + LS_EndLicense.Length);
                
                textReader = new StreamReader(filePath);

                while ((LineBuffer = textReader.ReadLine()) != null)
                {
                    licenseText.Append(LineBuffer);
                    licenseText.Append("\n");
                }
                // Each line read above already ends in "\n", so the end marker's leading newline
                // is dropped. The result then ends in "\nEND_LICENSE", the same form
                // MergeRawLicense builds.
                licenseText.Append(LS_EndLicense.Substring(1));
                License = licenseText.ToString();

                // A failed write is logged inside the call but does not change the result here,
                // and License keeps the new text.
                WriteLicenseIntoLicenFile();
            }
            catch
            {
                success = -1;   // Couldn't read the file...
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// Merge a raw activation into the license, leaving out lines already there,
        /// and write LicenseSettings data into Xml-file
        /// </summary>
        /// <param name="rawLicense">raw activation text</param>
        /// <returns>count of FEATURE and INCREMENT records, -1 if problem occurs</returns>
        public int MergeRawLicense(string rawLicense)
        {
            List<string> lines = new List<string>();
            int count = 0;
            // Stored lines come first, so they keep their order and new lines go after them. "\r"
            // is removed so that CRLF input compares equal to the "\n"-only stored lines.
            foreach (string line in (License + "\n" + rawLicense.Replace("\r", "")).Split('\n'))
            {
                // Duplicates are matched on the untrimmed line, so a copy that differs only in
                // leading or trailing spaces is kept. The markers are compared trimmed because
                // Split has already removed their "\n".
                if (line.Trim().Length == 0 || lines.Contains(line) ||
                    line == LS_StartLicense.Trim() || line == LS_EndLicense.Trim())
                {
                    continue;
                }
                lines.Add(line);
                // This counts every distinct FEATURE or INCREMENT line in the merged license, the
                // stored ones included, not only the newly added ones.
                if (line.StartsWith("FEATURE") || line.StartsWith("INCREMENT"))
                {
                    count++;
                }
            }

            // The previous text is kept so that License in memory still matches the file if the
            // write fails.
            string oldLicense = License;
            // With no remaining lines this gives "START_LICENSE\n\nEND_LICENSE".
            License = LS_StartLicense + String.Join("\n", lines.ToArray()) + LS_EndLicense;
            if (WriteLicenseIntoLicenFile() != 0)
            {
                License = oldLicense;
                return -1;
            }
            return count;
        }

        /// <summary>
        /// Write LicenseSettings data into Xml-file
        /// </summary>
        /// <returns>-1 if problem occurs</returns>
        public int WriteLicenseIntoLicenFile()
        {
            FlexLMNETWrapper.LogEvent("In WriteLicenseIntoLicenFile, enter");
            FlexLMNETWrapper.LogEvent("The license file is at " + LS_Xmlpath);


            // Is the license file missing (indicative of an new install)?
            bool b_FileMissing = false;
            // Whether the file exists has to be checked before the StreamWriter creates it, since
            // afterwards it always exists. If FileInfo throws, b_FileMissing stays false and the
            // access rules are left unchanged.
            try
            {
                FileInfo fi = new FileInfo(LS_Xmlpath);
                if (!fi.Exists)
                {
                    b_FileMissing = true;
                }
            }
            catch (Exception e)
            {
                FlexLMNETWrapper.LogEvent("  Failed to access license file, exception thrown:\r\n" + e.Message);
            }

            TextWriter textWriter = null;
            int retval = 0;
            try
            {
                textWriter = new StreamWriter(LS_Xmlpath);
                XmlSerializer xs = new XmlSerializer(typeof(LicenseSettings));
                xs.Serialize(textWriter, this);
                FlexLMNETWrapper.LogEvent("Succuessfully update the license file");
            }
            catch (Exception e)
            {
                FlexLMNETWrapper.LogEvent("  Failed to write license file, exception thrown:\r\n" + e.Message);
                retval = -1;
            }
            finally
            {
                if (textWriter != null)
                {
                    // The writer is closed before the access rules are changed, because
                    // ModifyAccessPriveleges reopens the file for ReadWrite. The rules are applied
                    // whenever the writer was created, even if serialization then failed.
                    textWriter.Close();

                    // If first writing, reset its access priveleges to full access, rather than the 
                    // very limited read-only priveleges for a particular user that it normally has.
                    if (b_FileMissing)
                        ModifyAccessPriveleges();
                }
            }
            FlexLMNETWrapper.LogEvent("In WriteLicenseIntoLicenFile, exit");
            return retval;
        }

		/// <summary>
		/// Check for existing LicenseSettings xml file. 
		/// Create it, if non-existent. Try to read the data within.
        /// </summary>
        /// <returns>False if failure occurs, true otherwise </returns>
		public bool InitiateSettings()
		{
			LS_Xmlpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			LS_Xmlpath += LS_Path;
            // Create directory, if not existent
            DirectoryInfo di = new DirectoryInfo(LS_Xmlpath);
            if (!di.Exists)
            {
                try
                {
                    di.Create();
                    FlexLMNETWrapper.LogEvent("In LicenseSettings, Creating license settings directory...");
                }
                catch (Exception)
                {
                    return false;
                }
            }

            FlexLMNETWrapper.LogEvent("in LicenseSettings, enter");
            // The directory path is built first so it can be created, and only then is the file
            // name added. Both parts start with a backslash.
            LS_Xmlpath += LS_Filename;
			FlexLMNETWrapper.LogEvent("The license file is at " + LS_Xmlpath);

            FileInfo fi;
            try
            {
                fi = new FileInfo(LS_Xmlpath);
            }
            catch (Exception e)
			{
				FlexLMNETWrapper.LogEvent("InitiateSettings - license file from previous installation not found\n");
                FlexLMNETWrapper.LogEvent("Exception " + e.Message);
                FlexLMNETWrapper.LogEvent("in LicenseSettings, exit");
                return false;

			}
			if (fi.Exists)
			{
				FlexLMNETWrapper.LogEvent("in LicenseSettings, read the existing license from " + LS_Xmlpath);
				Read();
			}
			else
				FlexLMNETWrapper.LogEvent("in LicenseSettings, no existing license file found.");

            // This always writes after loading, so a first run creates the file with defaults and
            // open access rights, and an existing file is rewritten with the values ValidateData
            // has checked.
            WriteLicenseIntoLicenFile();

			FlexLMNETWrapper.LogEvent("in LicenseSettings, exit");
            return true;
        }


        /// <summary>
        /// Edit the file's BuiltinUsersSid and WorldSid to give competely open file access rights
        /// </summary>
        void ModifyAccessPriveleges()
        {
            try
            {
                FileSecurity fs;
                // The stream is opened only to fetch the current ACL, and it is released before
                // the changed ACL is written back.
                using (FileStream fStream = new FileStream(LS_Xmlpath, FileMode.Open, FileAccess.ReadWrite))
                {
                    fs = fStream.GetAccessControl();
                }
                // Add modding the BuiltinUsersSid's priveleges to give absolute file access
                try
                {
                    // Each group is handled in its own try, so a failed SID translation for one
                    // still lets the other rule be applied.
                    SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    IdentityReference usersreference = usersSid.Translate(typeof(NTAccount));
                    FileSystemAccessRule usersRule = new FileSystemAccessRule(usersreference, FileSystemRights.FullControl, AccessControlType.Allow);
                    fs.AddAccessRule(usersRule);
                }
                catch (Exception e)
                {
                    FlexLMNETWrapper.LogEvent(" Setting license file access mode for BuiltinUsersSid, exception thrown:\r\n" + e.Message);
                }

                 // Add modding the WorldSid's priveleges to give absolute file access
                try
                {
                    SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    IdentityReference worldReference = worldSid.Translate(typeof(NTAccount));
                    FileSystemAccessRule worldRule = new FileSystemAccessRule(worldReference, FileSystemRights.FullControl, AccessControlType.Allow);
                    fs.AddAccessRule(worldRule);
                }
                catch (Exception e)
                {
                    FlexLMNETWrapper.LogEvent(" Setting license file access mode for WorldSid, exception thrown:\r\n" + e.Message);
                }


                // Reset the file's security settings to these new priveleges
                File.SetAccessControl(LS_Xmlpath, fs);
            }
            catch (Exception e)
            {
                FlexLMNETWrapper.LogEvent(" Setting license file access mode, exception thrown:\r\n" + e.Message);
            }
        }
        /// <summary>
        /// Restore default values
        /// </summary>
        void ValidateData()
		{
            // After Read, License is never null.
            if (null == License)
            {
                License = LS_Undefined;
            }
			
			// ServerUrl must be Uri
            try
            {
                // A relative, malformed or null ServerUrl throws here, so after Read ServerUrl is
                // always an absolute URI.
                Uri uriTest = new Uri(ServerUrl);
            }
            catch
            {
                ServerUrl = LS_ServerUrl;
            }
        }


		/// <summary>
		/// Try to read stored data and feed it into LicenseSettings elements.
		/// </summary>
		/// <returns>Success status of operation</returns>
		public int Read()
		{
			TextReader textReader = null;
			int success = 0;
			try
			{
				textReader = new StreamReader(LS_Xmlpath);
				XmlSerializer xs = new XmlSerializer(typeof(LicenseSettings));
				// LS_Xmlpath is serialized too, but only ServerUrl and License are copied, so the
				// path stored in the file is ignored and the computed one is kept.
				LicenseSettings newLs = (LicenseSettings)xs.Deserialize(textReader);
				
				ServerUrl = newLs.ServerUrl;
				License = newLs.License;

			}
			catch (Exception)
			{
				success = -1;
			}
			finally
			{
				// even if errors occured, valid data cannot be guarranteed.
				ValidateData();
				if (textReader != null)
				{
					textReader.Close();
				}
			}

			return success;
		}



        /// <summary>
        /// Read Hardware-ID
        /// </summary>
        /// <param name="Disk">Drive letter to check, e.g. "C"</param>
        /// <returns>Serial number of the physical drive holding the given logical drive</returns>
        public static string GetSerialNumber(string Disk)
        {
            // A null Disk makes ToUpper throw, so "" is returned.
            string defaultSN = "";
            try
            {
                // Get a list of all physical serial numbers, that are present in the system.
                string lookfor = "\"" + Disk.ToUpper() + ":\"";

                // A missing SerialNumber or a repeated Tag throws here. Either way it ends in the
                // catch, which returns the first serial found so far, or "".
                ManagementClass mc = new ManagementClass("root\\cimv2", "Win32_PhysicalMedia", null);
                Hashtable ht = new Hashtable();
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    //save off the serial number
                    string sn = mo.GetPropertyValue("SerialNumber").ToString().Trim();
                    // If the logical drive is never matched, the first medium's serial is
                    // returned, or "" when there is none.
                    if (0 == defaultSN.Length) // default to first serial number
                        defaultSN = sn;
                    //drop the \\.\PHYSICALDRIVE# from the tag to get the number
                    string tag = mo.GetPropertyValue("Tag").ToString().Trim("\\.".ToCharArray());

                    // The Tag "\\.\PHYSICALDRIVE0" is stored as "PHYSICALDRIVE0", because
                    // backslashes and dots are trimmed from both ends.
                    ht.Add(tag, sn); //creates HashTable for Tag--> Serial#
                }

                //Now we need to find which physical drive the logical drive is on
                //Select * through wmi from Win32_LogicalDiskToPartition
                string wmiQuery = "SELECT * FROM Win32_LogicalDiskToPartition";
                ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher(new SelectQuery(wmiQuery));
                foreach (ManagementObject mobjPartition in searchProcedure.Get())
                {
                    // Dependent is the logical disk object path, which holds DeviceID="C:". This
                    // is why the quoted form of the drive letter is searched for.
                    string logicalDisk = mobjPartition.GetPropertyValue("Dependent").ToString();
                    string partition = mobjPartition.GetPropertyValue("Antecedent").ToString();
                    //if the reference contains our logical drive, find the respective physicaldrive
                    if (logicalDisk.IndexOf(lookfor) != -1)
                    {
                        //now find the drive that contains our partition
                        //select * from wmi Win32_DiskDriveToDiskPartition
                        wmiQuery = "SELECT * FROM Win32_DiskDriveToDiskPartition";
                        ManagementObjectSearcher searcherPart = new ManagementObjectSearcher(new SelectQuery(wmiQuery));
                        foreach (ManagementObject mobjDrive in searcherPart.Get())
                        {
                            string physicalDrive = mobjDrive.GetPropertyValue("Antecedent").ToString();
                            // The partition path from the first query must equal this Dependent
                            // exactly for the drive to match.
                            if (mobjDrive.GetPropertyValue("Dependent").ToString() == partition)
                            {
                                //if this is the partition that we use, check the hashtable for its serial number
                                foreach (string key in ht.Keys)
                                {
                                    if (physicalDrive.IndexOf(key) != -1)
                                        return ht[key].ToString();
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                FlexLMNETWrapper.LogEvent("Failed to get serial number, exception thrown:\r\n" + e.Message);
            }


            // Return a default serial number, if none found...
            return defaultSN;
        }
 	
	}
}
