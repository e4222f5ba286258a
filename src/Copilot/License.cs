/*
 * Checks and issues a per-machine license stored as an encrypted XML file,
 * Settings/ZeroLicense.zlf under the application's base directory. Validation decrypts the file
 * through Encrypt, loads it into a DataSet and copies the License table's columns into a
 * LicenseInfo. The license is accepted if its version covers the application's major version and
 * its key matches the computer name. Issuing runs the other way: a DataTable with six non-null
 * columns gets one row, is written to XML and is encrypted to a file. Methods catch their own
 * exceptions and report them, mostly to the error log, returning false, an empty string or nothing
 * instead of throwing.
 */
namespace com.alvoto.Copilot
{
    using System;
    using System.Data;
    using System.IO;
    using com.alvoto.Copilot.ConvertBase64;
    using com.alvoto.Copilot.Encryption;

    /// <summary>
    /// Summary description for License.
    /// </summary>
    internal class License
    {
        // Setting files folder location
        private const String SETTINGSFOLDER = "Settings";
        private const String SETTINGSFILENAME = "ZeroLicense.zlf";

        // table constants
        private const String DATASET_NAME = "Copilot";
        private const String TABLE_NAME = "License";

        // Privates
        private bool CreateNewLicense;
        private string licenseFilePath = "";
        /// <summary>
        /// Receives the decrypted file's tables during validation and the new License table during
        /// creation.
        /// </summary>
        private DataSet dsCopilot;
        /// <summary>
        /// Created lazily by createTableStructure on the first CreateLicenseFile call and kept for
        /// later calls on the same instance.
        /// </summary>
        private DataTable dtSettings;
        /// <summary>
        /// Starts with the LicenseInfo defaults, so a file that lacks a column leaves that default
        /// in place.
        /// </summary>
        private LicenseInfo licenseInfo;
        private bool licenseFileFound = false;

        #region LicenseFile Constructors
        public License()
        {
            try
            {
                this.dsCopilot = new DataSet(License.DATASET_NAME);
                this.licenseInfo = new LicenseInfo();
                this.licenseFilePath = this.getSettingsPath();

                // Existence is checked only once, here. LicenseFileFound does not change if the
                // file is created or removed later.
                this.licenseFileFound = File.Exists(this.licenseFilePath);

            }
            catch(Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:License");
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Returns true only when the file can be decrypted and read and checkValidLicense accepts
        /// it. A missing file gives false with no log entry, because retrieveLicenseData checks for
        /// the file before doing anything else.
        /// </summary>
        public bool ValidateLicenseFile(int appMajorVersion)
        {
            bool retVal = false;
            try
            {
                if (this.retrieveLicenseData(this.licenseFilePath))
                {
                    retVal = this.checkValidLicense(appMajorVersion);
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:ValidateLicenseFile");
            }
            return retVal;
        }
        #endregion

        #region Read/Write File Properties
        public string LicenseFileName
        {
            get { return License.SETTINGSFILENAME; }
        }

        public string LicenseFilePath
        {
            get { return this.licenseFilePath; }
        }

        public bool LicenseFileFound
        {
            get { return this.licenseFileFound; }
        }
        #endregion

        #region Reads LicenseInfo values from the dataset
        /// <summary>
        /// Copies each known column of the License table into licenseInfo, row by row, so with
        /// several rows the last row's values are the ones kept. Columns with other names are
        /// ignored. A missing License table, for which the Tables indexer gives null, or a value
        /// that int.Parse or long.Parse rejects raises an exception that is logged, and the method
        /// returns false.
        /// </summary>
        private bool getLicenseData()
        {
            bool valSaved = false;
            try
            {
                foreach (DataRow row in this.dsCopilot.Tables[TABLE_NAME].Rows)
                {
                    foreach (DataColumn c in this.dsCopilot.Tables[TABLE_NAME].Columns)
                    {
                        switch (c.ColumnName)
                        {
                            case "LicenseKey":
                                this.licenseInfo.LicenseKey = row["LicenseKey"].ToString();
                                break;
                            case "LicenseType":
                                this.licenseInfo.LicenseType = row["LicenseType"].ToString();
                                break;
                            case "LicenseVersion":
                                this.licenseInfo.LicenseVersion = int.Parse(row["LicenseVersion"].ToString());
                                break;
                            case "LicenseValidUntil":
                                this.licenseInfo.LicenseIssuedOn = long.Parse( row["LicenseValidUntil"].ToString() );
                                break;
                            case "IssuedBy":
                                this.licenseInfo.LicenseBy = row["IssuedBy"].ToString();
                                break;
                            case "IssuedOnDate":
                                this.licenseInfo.LicenseIssuedOn = long.Parse(row["IssuedOnDate"].ToString());
                                break;
                        }
                    }
                    
                }
                valSaved = true;
            }
            catch (Exception ex)
            {

                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - License:getLicenseData");

                valSaved = false;
            }
            return valSaved;
        }
        #endregion

        #region Reads the LicenseData from the license file
        private bool retrieveLicenseData(String filePath)
        {
            bool retVal = false;
            MemoryStream memStreamDeCrypt = null;
            Encrypt RDC;
            try
            {
                if (false == System.IO.File.Exists(filePath))
                {
                    return false;
                }

                RDC = new Encrypt();

                // The returned stream is read as DataSet XML, the form CreateLicenseFile writes
                // before encryption.
                memStreamDeCrypt = RDC.DecryptFile(filePath, true);

                this.dsCopilot.ReadXml(memStreamDeCrypt);

                // The stream is released here on success. The catch block releases it when
                // decryption or ReadXml fails.
                if (memStreamDeCrypt != null)
                {
                    memStreamDeCrypt.Dispose();
                }


                retVal = this.getLicenseData();
            }
            catch (Exception ex)
            {
                if (memStreamDeCrypt != null)
                {
                    memStreamDeCrypt.Dispose();
                }

                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + "  - License:retrieveLicenseData");
                retVal = false;
            }
            return retVal;
        }
        #endregion

        #region get the physical location of the settings folder Settings and the setting filename
        /// <summary>
        /// Builds &lt;base directory&gt;/Settings/ZeroLicense.zlf, adding a separator only where
        /// one is missing. For example, a base directory of C:\App\ gives
        /// C:\App\Settings\ZeroLicense.zlf. On an exception the path is empty, and File.Exists then
        /// reports no file in both the constructor and retrieveLicenseData.
        /// </summary>
        private string getSettingsPath()
        {
            string fileDir = "";
            string artSep;
            artSep = Path.DirectorySeparatorChar.ToString();
            try
            {
                string appDir;
                string setDir;

                artSep = System.IO.Path.DirectorySeparatorChar.ToString();
                appDir = AppDomain.CurrentDomain.BaseDirectory;

                if (!appDir.EndsWith(artSep))
                {
                    appDir = appDir + artSep;
                }

                setDir = appDir + License.SETTINGSFOLDER;

                if (!setDir.EndsWith(artSep))
                {
                    setDir = setDir + artSep;
                }

                fileDir = setDir + License.SETTINGSFILENAME;
            }
            catch (Exception ex)
            {
                fileDir = "";
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:getSettingsPath");
            }

            return fileDir;
        }
        #endregion

        #region Check for valid License file
        /// <summary>
        /// Accepts a license version of 0 for any application version, or any version at least the
        /// application's major version: a version 3 license passes for major version 2 or 3 but not
        /// for 4. The key must then equal the computer name, compared after ToUpper so case does
        /// not matter. The LicenseInfo default of -1 fails for every application version of 0 or
        /// above.
        /// </summary>
        private bool checkValidLicense(int appMajorVersion)
        {
            bool retVal = false;
            try
            {
                string lKey = this.licenseInfo.LicenseKey;
                string cKey = this.getComputerName();
                int lVersion = this.licenseInfo.LicenseVersion;

                if (lVersion == 0 || lVersion >= appMajorVersion)
                {
                    if (lKey.ToUpper() == cKey.ToUpper()) retVal = true;
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:checkValidLicense");
            }
            return retVal;
        }
        #endregion

        #region User Computer Name
        /// <summary>
        /// This machine name is what license keys are compared with, and what
        /// EncodePurchaseOrderKey and WriteLicenseRequest encode.
        /// </summary>
        private string getComputerName()
        {
            string returnValue = string.Empty;
            try
            {
                returnValue = System.Environment.MachineName;
            }
            catch (Exception ex)
            {
                returnValue = string.Empty;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:getComputerName");
            }
            return returnValue;
        }
        #endregion

        #region User Name
        private string getUserName()
        {
            string returnValue = string.Empty;
            try
            {
                returnValue = System.Environment.UserName;
            }
            catch (Exception ex)
            {
                returnValue = string.Empty;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:getUserName");
            }
            return returnValue;
        }
        #endregion

        #region Encode Purchase ID
        /// <summary>
        /// Produces a text token holding the machine name after CodingBase64 conversion, placed
        /// between fixed {{X{{ and }}X}} markers. An empty string is returned if the conversion
        /// throws.
        /// </summary>
        public string EncodePurchaseOrderKey()
        {
            string returnValue = string.Empty;
            try
            {
                // Encode the License key
                string licenseKey = this.getComputerName();
                CodingBase64 cb = new CodingBase64();

                licenseKey = cb.ConvertStringToBase64String(licenseKey);

                returnValue = "/n{{X{{" + licenseKey + "}}X}}";
            }
            catch (Exception ex)
            {
                returnValue = string.Empty;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:EncodeComputerName");
            }
            return returnValue;
        }
        #endregion

        #region Creates a license file based on the license key
        /// <summary>
        /// Writes a license for licenseKey and licenseVersion as ZeroLicense.zlf inside fileDir.
        /// The value returned is the encryption result, which replaces the setLicenseData result,
        /// so a failed row insert alone does not change what is returned.
        /// </summary>
        public bool CreateLicenseFile(string fileDir, string licenseKey, int licenseVersion)
        {
            bool returnValue = false;
            string artSep;
            string fileNameDir;
            MemoryStream stream;
            Encrypt emStream;

            try
            {
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileDir)))
                {
                    // CreateDirectory also creates any missing parent folders of fileDir.
                    System.IO.Directory.CreateDirectory(fileDir);
                }

                artSep = System.IO.Path.DirectorySeparatorChar.ToString();

                if (!fileDir.EndsWith(artSep))
                {
                    fileDir = fileDir + artSep;
                }

                fileNameDir = fileDir + License.SETTINGSFILENAME;

                if (this.dtSettings == null)
                {
                    this.createTableStructure();
                }

                returnValue = this.setLicenseData(licenseKey, licenseVersion);

                this.dsCopilot.Clear();
                this.dsCopilot.Tables.Add(dtSettings);
                stream = new MemoryStream();
                try
                {
                    // IgnoreSchema writes only data elements. ReadXml during validation therefore
                    // infers the columns, with every value coming back as a string, which is why
                    // getLicenseData parses the numeric fields.
                    dsCopilot.WriteXml(stream, XmlWriteMode.IgnoreSchema);

                    emStream = new Encrypt();
                    // The finally block disposes the MemoryStream whether or not encryption
                    // succeeds.
                    returnValue = emStream.EncryptMemoryStreamToFile(fileNameDir, stream, true);
                }
                finally
                {
                    if (stream != null)
                    {
                        ((IDisposable)stream).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                returnValue = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:CreateLicenseFile");
            }

            return returnValue;
        }
        #endregion

        #region Creates a table structure for the dataset when setting values are contained in the settings file
        /// <summary>
        /// Adds the six License columns with their CLR types. Each column is non-null, so
        /// setLicenseData must fill all of them before the row can be added.
        /// </summary>
        private void createTableStructure()
        {
            try
            {
                if (this.dtSettings == null)
                {
                    this.dtSettings = new DataTable(License.TABLE_NAME);
                }
                #region Table Structure
                // License key
                this.addNewColumn(this.dtSettings, "LicenseKey", "String");
                
                // License type (Trial/Full)
                this.addNewColumn(this.dtSettings, "LicenseType", "String");

                // License Version
                this.addNewColumn(this.dtSettings, "LicenseVersion", "Int32");

                // License expiry date
                this.addNewColumn(this.dtSettings, "LicenseValidUntil", "Int64");

                // License issued by
                this.addNewColumn(this.dtSettings, "IssuedBy", "String");

                // License issued on
                this.addNewColumn(this.dtSettings, "IssuedOnDate", "Int64");
                #endregion
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - License:createTableStructure");
            }

        }
        #endregion

        #region Add a new column to the datatable cntaining the settings values
        private void addNewColumn(DataTable table, string columnName, string columnType)
        {
            try
            {
                DataColumn column = new DataColumn(columnName);
                column.AllowDBNull = false;
                string cType = "System." + columnType;
                // The short type name becomes a full one for Type.GetType; for example, "Int64"
                // becomes System.Int64.
                column.DataType = Type.GetType(cType);

                table.Columns.Add(column);
            }
            catch (Exception ex)
            {
            AppLog log = new AppLog();
            log.writeToErrorLog(ex.Message + " - License:addNewColumn");
            }
        }
        #endregion

        #region Sets the setting values into a dataset and returns the value if saved successfully
        /// <summary>
        /// Builds the single row of a new license: a fixed "full" type, a fixed issuer name, the
        /// caller's key and version, and two times stored as DateTime.ToBinary Int64 values. The
        /// issue time is now and the expiry is 365 days later, and DateTime.FromBinary turns either
        /// value back into a DateTime.
        /// </summary>
        private bool setLicenseData(String licenseKey, int licenseVersion)
        {
            bool valSaved = false;
            try
            {
                DataRow row = dtSettings.NewRow();
                
                row["LicenseKey"] = licenseKey;
                row["LicenseType"] = "full";
                row["LicenseVersion"] = licenseVersion;
                row["LicenseValidUntil"] = DateTime.Now.Add(TimeSpan.FromDays(365)).ToBinary();
                row["IssuedBy"] = "ALVOTO";
                row["IssuedOnDate"] = DateTime.Now.ToBinary();

                dtSettings.Rows.Add(row);

                valSaved = true;
            }
            catch (Exception ex)
            {
                valSaved = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - setLicenseData");
            }
            return valSaved;
        }
        #endregion

        /// <summary>
        /// Writes LicenseRequest.rzlf to the base directory. The string "MachineName =
        /// &lt;name&gt;:UserName = &lt;user&gt;" is converted by CodingBase64 to a base-64 string
        /// and back into a MemoryStream, then encrypted to the file. Failures go to the console,
        /// not to the error log.
        /// </summary>
        public void WriteLicenseRequest()
        {
            try
            {
                string artSep = System.IO.Path.DirectorySeparatorChar.ToString();

                string appDir = System.AppDomain.CurrentDomain.BaseDirectory;

                if (!appDir.EndsWith(artSep))
                {
                    appDir = appDir + artSep;
                }

                string fileDir = appDir +"LicenseRequest.rzlf";
                string lData = "MachineName = " + getComputerName() + ":UserName = " + getUserName();
                CodingBase64 cb64 = new CodingBase64();
                lData = cb64.ConvertStringToBase64String(lData);

                MemoryStream stream = new MemoryStream();
                stream = cb64.ConvertBase64ToMemoryStream(lData);

                Encrypt emStream = new Encrypt();

                emStream.EncryptMemoryStreamToFile(fileDir, stream, true);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

    }
}
