/*
 * Keeps the widget's settings in fields exposed as properties and saves them as a one-row XML file
 * in a Settings folder under the application base directory. SaveSettings builds a string-typed
 * DataTable once, copies the fields into one row and writes the DataSet without a schema.
 * RetrieveSettings reads that file back into the same DataSet, and getWidgetSettings parses each
 * column into its property, using fallbacks when the text does not parse. The column names written
 * by setWidgetData must match the case labels read by getWidgetSettings. Errors are caught and
 * logged through AppLog, and the public methods report them by returning false.
 */
using System;
using System.Windows;

using System.Data;
using System.IO;
using System.Windows.Forms;


namespace com.alvoto.Copilot
{
    class CopilotSettingsWpf
    {
        /// <summary>
        /// Appended to the base directory to form settingsDir, so it carries its own leading
        /// backslash.
        /// </summary>
        private const string settingsFolder = "\\Settings";
        private const string settingsFileName = "CopilotSettings.xml";

        /// <summary>
        /// These initial values stay in effect until RetrieveSettings finds a file, and they become
        /// the saved values if SaveSettings runs first.
        /// </summary>
        private string copilotExecutable = "ZeroMusicPlayer.exe";
        private string copilotProcessName = "ZeroMusicPlayer";
        private string copilotVersion = "1.0";
        private double copilotDesktopLocationLeft = 200;
        private double copilotDesktopLocationTop = 200;
        /// <summary>
        /// ImageIndex has no column in the settings table, so it is neither loaded nor saved.
        /// </summary>
        private int imageIndex = 0;
        private double scaleFactor = 100.00;
        private double opacity = 1.00;
        private bool isAutoStart = false;
        private bool isHidden = false;
        private bool isDocked = false;
        private bool isAlwaysOnTop = true;
        private string albumSelectionCriteria = "artistYearAlbumList";
        private bool showHelp = false;
        private bool continuePlayDuringSelection = false;
        private string dockingImage = "";

        private const string DATASET_NAME = "CopilotWidget";
        private const string TABLE_NAME = "Widget";
        /// <summary>
        /// Shared by both directions: RetrieveSettings reads the file into it, and SaveSettings
        /// clears its tables and attaches dtSettings before writing.
        /// </summary>
        private DataSet dsWidgets;
        /// <summary>
        /// Built by the first SaveSettings call and reused after that; it stays null on an instance
        /// that only reads.
        /// </summary>
        private DataTable dtSettings;

        private string dirPath = "";
        private string settingsPath = "";
        private string settingsDir = "";

        /// <summary>
        /// Only computes the paths and creates the empty DataSet. It touches no file, so a caller
        /// must call RetrieveSettings to load saved values.
        /// </summary>
        public CopilotSettingsWpf()
        {
            dirPath = AppDomain.CurrentDomain.BaseDirectory;
            settingsDir = dirPath + settingsFolder;
            settingsPath = settingsDir + "\\" + settingsFileName;

            dsWidgets = new DataSet(DATASET_NAME);
        }


        #region retrieve settings
        /// <summary>
        /// Walks every row and column of the Widget table and copies each known column into its
        /// property. Unknown columns are ignored, and absent ones leave the current value. If there
        /// is more than one row, later rows overwrite earlier ones. Returns false, after logging,
        /// when the table is missing or a value throws; properties assigned before the throw keep
        /// their new values.
        /// </summary>
        private bool getWidgetSettings()
        {
            bool retVal = false;

            try
            {
                bool isSetPropOK = false;
                bool isParsedOK = false;
                double parseDouble = 0;

                // The Tables indexer returns null when the XML held no Widget element, so the loop
                // throws and control reaches the catch.
                foreach (DataRow row in dsWidgets.Tables[TABLE_NAME].Rows)
                {

                    foreach (DataColumn col in dsWidgets.Tables[TABLE_NAME].Columns)
                    {

                        switch (col.ColumnName)
                        {
                            case "FileName":
                                CopilotExecutable = row["FileName"].ToString();
                                break;
                            case "ProcessName":
                                CopilotProcessName = row["ProcessName"].ToString();
                                break;
                            case "Version":
                                CopilotVersion = row["Version"].ToString();
                                break;
                            case "Opacity":
                                parseDouble = 1.0;
                                // TryParse sets its out value to 0 on failure, overwriting the 1.0
                                // assigned above, so the branch below restores the fallback; for
                                // example, the text "abc" ends as 1.0. Parsing uses the current
                                // culture, as does the Convert.ToString call used when saving.
                                isParsedOK = Double.TryParse(row["Opacity"].ToString(), out parseDouble);
                                if (!isParsedOK)
                                {
                                    parseDouble = 1.0;
                                }
                                Opacity = parseDouble;
                                break;
                            case "ScaleFactor":
                                // Same pattern, but the fallback is 1.0 while the field starts at
                                // 100.00, so unparsable text yields 1.0 rather than the initial
                                // value.
                                parseDouble = 1.0;
                                isParsedOK = Double.TryParse(row["ScaleFactor"].ToString(), out parseDouble);
                                if (!isParsedOK)
                                {
                                    parseDouble = 1.0;
                                }
                                ScaleFactor = parseDouble;
                                break;
                            case "DesktopLocationLeft":
                                // An unparsable position falls back to 100.0, while an absent
                                // column keeps the field's initial 200.
                                parseDouble = 100.0;
                                isParsedOK = Double.TryParse(row["DesktopLocationLeft"].ToString(), out parseDouble);
                                if (!isParsedOK)
                                {
                                    parseDouble = 100.0;
                                }
                                copilotDesktopLocationLeft = parseDouble;
                                break;
                            case "DesktopLocationTop":
                                parseDouble = 100.0;
                                isParsedOK = Double.TryParse(row["DesktopLocationTop"].ToString(), out parseDouble);
                                if (!isParsedOK)
                                {
                                    parseDouble = 100.0;
                                }
                                copilotDesktopLocationTop = parseDouble;
                                break;
                                

                            case "AutoStart":
                                isSetPropOK = false;
                                // bool.TryParse accepts "True" and "False" in any case, which are
                                // the forms Convert.ToString(bool) writes; any other text gives
                                // false here.
                                isParsedOK = bool.TryParse(row["AutoStart"].ToString(), out isSetPropOK);
                                if(!isParsedOK)
                                {
                                    isSetPropOK = false;
                                }
                                IsAutoStart = isSetPropOK;
                                break;
                            case "TopMost":
                                isSetPropOK = false;
                                isParsedOK = bool.TryParse(row["TopMost"].ToString(), out isSetPropOK);
                                if (!isParsedOK)
                                {
                                    isSetPropOK = false;
                                }
                                IsAlwaysOnTop = isSetPropOK;
                                break;
                            case "AlbumSelectionCriteria":
                                AlbumSelectionCriteria = row["AlbumSelectionCriteria"].ToString();
                                break;
                            case "ContinuePlayDuringSelection":
                                isSetPropOK = false;
                                isParsedOK = bool.TryParse(row["ContinuePlayDuringSelection"].ToString(), out isSetPropOK);
                                if (!isParsedOK)
                                {
                                    // Unlike the other flags, an unparsable value here turns the
                                    // option on.
                                    isSetPropOK = true;
                                }
                                ContinuePlayDuringSelection = isSetPropOK;
                                break;
                            case "ShowHelpAtStart":
                                isSetPropOK = false;
                                isParsedOK = bool.TryParse(row["ShowHelpAtStart"].ToString(), out isSetPropOK);
                                if (!isParsedOK)
                                {
                                    isSetPropOK = false;
                                }
                                ShowHelpAtStart = isSetPropOK;
                                break;
                            case "IsHidden":
                                // bool.Parse throws on unparsable text, so a bad IsHidden or
                                // IsDocked value ends the whole load with false.
                                IsHidden = bool.Parse(row["IsHidden"].ToString());
                                break;
                            case "IsDocked":
                                IsDocked = bool.Parse(row["IsDocked"].ToString());
                                break;
                            case "DockingImage":
                                DockingImage = row["DockingImage"].ToString();
                                break;

                        }
                    }
                }

                retVal = true;

            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - getWidgetSettings");
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Returns false without touching any property when the file does not exist, so the initial
        /// field values stay in effect. Otherwise it reads the XML into dsWidgets and closes the
        /// stream before the values are parsed.
        /// </summary>
        public bool RetrieveSettings()
        {

            bool retVal = false;

            FileStream fs = null;
            try
            {

                if (File.Exists(settingsPath))
                {

                    fs = new FileStream(settingsPath, FileMode.Open, FileAccess.Read);
                    // Because the file was written without a schema, ReadXml infers the Widget
                    // table and its string columns from the elements.
                    dsWidgets.ReadXml(fs);

                    if (fs != null)
                    {
                        fs.Dispose();
                    }

                    retVal = getWidgetSettings();
                }
                else
                {
                    return retVal;
                }

            }

            catch (Exception err)
            {
                // Covers failures inside ReadXml, where the dispose call in the try block was not
                // reached.
                if (fs != null)
                {
                    fs.Dispose();
                }
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - RetrieveSettings");
                retVal = false;
            }
            return retVal;
        }
        #endregion


        #region save settings
        /// <summary>
        /// Creates the Settings folder if needed, fills dtSettings with one row built from the
        /// current fields and overwrites the file with it. Returns true once the write succeeds.
        /// </summary>
        public bool SaveSettings()
        {
            bool retVal = false;
            FileStream fs = null;
            try
            {

                if (!Directory.Exists(settingsDir))
                {
                    Directory.CreateDirectory(settingsDir);
                }
                // The column layout is built only once per instance; later saves reuse dtSettings
                // and only replace its row.
                if (dtSettings == null)
                {
                    CreateTableStructure();
                }

                retVal = setWidgetData();

                // The DataSet's tables are removed and the settings table attached, so the XML
                // holds just this one row.
                dsWidgets.Tables.Clear();
                // Clearing first is required. Adding a second table named Widget, such as the one
                // loaded by RetrieveSettings, throws DuplicateNameException. On a repeated save,
                // the clear also detaches dtSettings so it can be added again, since a DataTable
                // belongs to only one DataSet.
                dsWidgets.Tables.Add(dtSettings);
                // FileMode.Create truncates an existing file, so no text from a longer earlier
                // file is left behind.
                fs = new FileStream(settingsPath, FileMode.Create, FileAccess.Write);
                // IgnoreSchema writes only the data elements, so reading the file back depends on
                // ReadXml inferring the schema.
                dsWidgets.WriteXml(fs, XmlWriteMode.IgnoreSchema);

                if (fs != null)
                {
                    fs.Dispose();
                }

                retVal = true;

            }
            catch (Exception err)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - SaveSettings");
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Tables.Add throws ArgumentException if the table already belongs to another DataSet.
        /// </summary>
        public void AppendTable(DataSet ds, DataTable dt)
        {
            ds.Tables.Add(dt);
        }

        /// <summary>
        /// Replaces any existing row with a single new row built from the fields. Every column
        /// named here must exist in CreateTableStructure; an unknown name throws, and the method
        /// then returns false after logging.
        /// </summary>
        private bool setWidgetData()
        {
            bool retVal = false;

            try
            {

                dtSettings.Clear();
                DataRow row = dtSettings.NewRow();

                row["FileName"] = Convert.ToString(copilotExecutable);
                row["ProcessName"] = Convert.ToString(copilotProcessName);
                row["Version"] = Convert.ToString(copilotVersion);
                // Doubles are written with the current culture's decimal separator, and
                // getWidgetSettings parses them with the current culture too, so a value such as
                // 0.85 round-trips when both runs use the same culture.
                row["Opacity"] = Convert.ToString(opacity);
                row["ScaleFactor"] = Convert.ToString(scaleFactor);
                row["DesktopLocationLeft"] = Convert.ToString(copilotDesktopLocationLeft);
                row["DesktopLocationTop"] = Convert.ToString(copilotDesktopLocationTop);
                row["TopMost"] = Convert.ToString(isAlwaysOnTop);
                row["AlbumSelectionCriteria"] = Convert.ToString(albumSelectionCriteria);
                row["ShowHelpAtStart"] = Convert.ToString(showHelp);
                row["ContinuePlayDuringSelection"] = Convert.ToString(continuePlayDuringSelection);
                row["IsHidden"] = Convert.ToString(isHidden);
                row["IsDocked"] = Convert.ToString(isDocked);
                // ImageIndex and IsAutoStart are never written.
                row["DockingImage"] = Convert.ToString(dockingImage);

                dtSettings.Rows.Add(row);
  
                retVal = true;

            }
            catch (Exception err)
            {
                retVal = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - setWidgetData");
            }

            return retVal;
        }

        /// <summary>
        /// Adds the fourteen string columns that setWidgetData fills and getWidgetSettings matches
        /// by name. Running this on a table that already has them fails on each duplicate name, and
        /// AddNewColumn logs each failure and continues.
        /// </summary>
        private void CreateTableStructure()
        {
            try
            {

                if (dtSettings == null)
                {
                    dtSettings = new DataTable(TABLE_NAME);
                }

                AddNewColumn(dtSettings, "FileName", "String");
                AddNewColumn(dtSettings, "ProcessName", "String");
                AddNewColumn(dtSettings, "Version", "String");
                AddNewColumn(dtSettings, "Opacity", "String");
                AddNewColumn(dtSettings, "ScaleFactor", "String");
                AddNewColumn(dtSettings, "DesktopLocationLeft", "String");
                AddNewColumn(dtSettings, "DesktopLocationTop", "String");
                AddNewColumn(dtSettings, "AlbumSelectionCriteria", "String");
                AddNewColumn(dtSettings, "TopMost", "String");
                AddNewColumn(dtSettings, "ShowHelpAtStart", "String");
                AddNewColumn(dtSettings, "ContinuePlayDuringSelection", "String");
                AddNewColumn(dtSettings, "IsHidden", "String");
                AddNewColumn(dtSettings, "IsDocked", "String");
                AddNewColumn(dtSettings, "DockingImage", "String");
            }
            catch (Exception err)
            {   
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + "  - CreateTableStructure");
            }
        }

        /// <summary>
        /// Resolves the type by prefixing "System.", so "String" becomes System.String; only types
        /// reachable by that short name resolve. Because AllowDBNull is false, every row must
        /// supply a value for this column before Rows.Add accepts it.
        /// </summary>
        private void AddNewColumn(DataTable table, string columnName, string columnType)
        {
            try
            {
                DataColumn column = new DataColumn(columnName);
                column.AllowDBNull = false;

                string typeName = "System." + columnType;
                column.DataType = System.Type.GetType(typeName);

                table.Columns.Add(column);
            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + " - AddNewColumn");
            }
        }
        #endregion

        #region properties
        public string CopilotExecutable
        {
            get { return copilotExecutable; }
            set { copilotExecutable = value; }
        }

        public string CopilotProcessName
        {
            get { return copilotProcessName; }
            set { copilotProcessName = value; }
        }

        public string CopilotVersion
        {
            get { return copilotVersion; }
            set { copilotVersion = value; }
        }

        /// <summary>
        /// getWidgetSettings writes the location fields directly, so this setter is not called when
        /// loading.
        /// </summary>
        public double CopilotDesktopLocationLeft
        {
            get { return copilotDesktopLocationLeft; }
            set { copilotDesktopLocationLeft = value; }
        }

        public double CopilotDesktopLocationTop
        {
            get { return copilotDesktopLocationTop; }
            set { copilotDesktopLocationTop = value; }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; }
        }

        public double ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        public double Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        /// <summary>
        /// Loaded when an AutoStart column is present but never saved, so a value set here lasts
        /// only for the current instance.
        /// </summary>
        public bool IsAutoStart
        {
            get { return isAutoStart; }
            set { isAutoStart = value; }
        }

        public bool IsAlwaysOnTop
        {
            get { return isAlwaysOnTop; }
            set { isAlwaysOnTop = value; }
        }

        public string AlbumSelectionCriteria
        {
            get { return albumSelectionCriteria; }
            set { albumSelectionCriteria = value; }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set { isHidden = value; }
        }

        public bool IsDocked
        {
            get { return isDocked; }
            set { isDocked = value; }
        }

        public string DockingImage
        {
            get { return dockingImage; }
            set { dockingImage = value; }
        }

        /// <summary>
        /// The application base directory exactly as the runtime reports it.
        /// </summary>
        public string ExecutableDirectory
        {
            get { return dirPath; }
            
        }

        /// <summary>
        /// Full path of the XML file, fixed when the object is constructed.
        /// </summary>
        public string SettingsPath
        {
            get { return settingsPath; }
        }

        public string SettingsDirectory
        {
            get { return settingsDir; }
        }

        public bool ShowHelpAtStart
        {
            get { return showHelp; }
            set { showHelp = value; }
        }

        public bool ContinuePlayDuringSelection
        {
            get { return continuePlayDuringSelection; }
            set { continuePlayDuringSelection = value; }
        }

        #endregion



    }
}
