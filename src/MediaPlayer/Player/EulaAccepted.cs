/*
 * Records and checks acceptance of the licence agreement as a small marker file in a Settings
 * folder beside the application. CreateEulaAcceptedFile writes the machine name, encrypted and
 * stored as base64 text through Encrypt.EncryptMemoryStreamToFile. CheckEulaAccepted reads it back
 * with DecryptFile and accepts only when the decrypted text starts with the current machine name.
 * Both methods use the filePath that the constructor sets once, and each failure is logged and
 * reported as false.
 */
namespace com.alvoto.MediaPlayer.Player
{
    using System;
    using System.IO;

    using com.alvoto.Copilot.ConvertBase64;
    using com.alvoto.Copilot.Encryption;

    /// <summary>
    /// Class for handling writing and checking the eula accepted file
    /// </summary>
    class EulaAccepted
    {
        #region constructors and destructors

        public EulaAccepted()
        {
            try
            {
                // The path is worked out once here and shared by both public methods; if building
                // it fails, filePath stays an empty string.
                filePath = getSettingsPath();
            }
            catch (Exception ex)
            {
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EulaAccepted:EulaAccepted");
            }

        }

        #endregion constructors and destructors

        #region Private Variables

        const string SETTINGSFOLDER = "Settings";

        const string SETTINGSFILENAME = "EulaAccepted.dat";

        private string filePath = "";

        #endregion Private Variables

        #region Methods


        /// <summary>
        /// Gets the path to the settings file
        /// </summary>
        private string getSettingsPath()
        {
            string settingsPath = "";
            try
            {
                char slashChar = Path.DirectorySeparatorChar;
                string sepChar = slashChar.ToString();

                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // The separator is added only when it is missing, so a base directory of "C:\App"
                // or "C:\App\" both give "C:\App\Settings\EulaAccepted.dat".
                if (!baseDirectory.EndsWith(sepChar))
                {
                    baseDirectory += sepChar;
                }

                string settingsFolder = baseDirectory + SETTINGSFOLDER;
                if (!settingsFolder.EndsWith(sepChar))
                {
                    settingsFolder += sepChar;
                }
                settingsPath = settingsFolder + SETTINGSFILENAME;


            }
            catch (Exception ex)
            {
                settingsPath = "";
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EulaAccepted:getSettingsPath");
            }
            return settingsPath;
        }


        /// <summary>
        /// Check if Eula Accepted File exists then open it, decrypt it and check
        /// it starts with the computer name.  Return false if it doesn't match.
        /// </summary>
        public bool CheckEulaAccepted()
        {
            bool bEulaAccepted = false;
            MemoryStream mem = null;
            try
            {
                // An empty filePath also ends here, since File.Exists returns false for an empty
                // path.
                if (!File.Exists(filePath))
                {
                    //return if missing
                    return false;
                }

                Encrypt ec = new Encrypt();

                // Passing true matches the base64 text that CreateEulaAcceptedFile writes; on a
                // decode or decrypt error DecryptFile logs it and returns null.
                mem = ec.DecryptFile(filePath, true);

                // A null stream makes MemoryStreamToString log the error and return an empty
                // string.
                string strEula = ec.MemoryStreamToString(mem);

                string computerNameString = getComputerName();
                
                // Only the start of the decrypted text is compared, so a file written on a machine
                // named "OFFICE" fails on a machine named "LAB", and the user is asked again.
                if (strEula.StartsWith(computerNameString ))
                {
                    bEulaAccepted = true;
                }
            }
            catch (Exception ex)
            {
                if (mem != null) { mem.Dispose(); }
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + "  - EulaAccepted:retrieveLicenseData");
                bEulaAccepted = false;
            }
            return bEulaAccepted;
        }


        /// <summary>
        /// Returns the name of the computer
        /// </summary>
        /// <returns></returns>
        private string getComputerName()
        {
            string computerName = string.Empty;
            try
            {
                computerName = Environment.MachineName;
            }
            catch (Exception ex)
            {
                computerName = string.Empty;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EulaAccepted:getComputerName");
            }
            return computerName;
        }

        /// <summary>
        /// Encrypt message with license data so prevent hacking - which is unlikely!
        /// </summary>
        public bool CreateEulaAcceptedFile()
        {
            bool bCreated = false;
            try
            {
                
                string computerName = getComputerName();
                
                // get string into byte[]
                char[] chars = computerName.ToCharArray();

                // One byte is stored per character, so the array has as many bytes as the name has
                // characters; Convert.ToByte takes each character's numeric code.
                byte[] msg = new byte[computerName.Length];

                for (int i = 0; i < chars.Length; i++)
                {
                    msg[i] = Convert.ToByte(chars[i]);
                }

                // put byte stream into memory stream
                using (MemoryStream memStream = new MemoryStream(msg))
                {

                    // encrypt the file and save to destination
                    Encrypt ec = new Encrypt();
                    // encrypt with base64 encoding
                    bCreated = ec.EncryptMemoryStreamToFile(filePath, memStream, true);
                }

            }
            catch (Exception ex)
            {
                bCreated = false;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EulaAccepted:CreateLicenseFile");
            }
            return bCreated;
        }


        #endregion Methods
    }
}
