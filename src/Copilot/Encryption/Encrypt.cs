using System; 
using System.Linq; 
using System.Text; 
using System.Security.Cryptography;
using System.IO;
using com.alvoto.Copilot.ConvertBase64;
using System.Windows.Forms;

namespace com.alvoto.Copilot.Encryption 
{
    /// <summary>
    /// Handles encryption and decryption
    /// </summary>
    class Encrypt
    {
        
        /// <summary>
        /// Files enum - used in Presentataions Folder Info - do not change
        /// </summary>
        public const int INVALID_PRES_FILE =0;        
        public const int ENCRYPTED_PRES_FILE =1;        
        public const int PRES_FILE = 2;


        public const string ENCRYPT_STRING =":p%0)G=";

        /// <summary>
        /// Thirty-two bytes, so RijndaelManaged runs with a 256-bit key. Anything written by this
        /// class can only be read back with these same key and iv bytes.
        /// </summary>
        private byte[] key;

        private byte[] iv;

        private Encoding encoding = Encoding.UTF8;
        

        /// <summary>
        /// Constructor
        /// </summary>
        public Encrypt()
        {
            //initialise key and iv
            key = new byte[]
            {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 
            };

            // Sixteen bytes, to match the default 128-bit block size. CreateEncryptor and
            // CreateDecryptor throw for an iv of any other length.
            iv = new byte[] 
            { 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 
            };
            
        }

        #region Methods

        /// <summary>
        /// Decrypt file and return MemoryStream containing raw data
        /// </summary>
        public MemoryStream DecryptFile(string srcFile, bool isBase64Coded)
        {
            MemoryStream result = null;

            try
            {
                
                // reads file into a memory stream
                MemoryStream memoryStream = null;
                // The flag must match how the file was written. Base64 text needs true, and raw
                // ciphertext from WriteMemoryStreamToFile needs false.
                if (isBase64Coded)
                {
                    memoryStream = CodingBase64.DecodeBase64FileToStream(srcFile);
                }
                else
                {
                    memoryStream = ReadFileToMemoryStream(srcFile);
                }

                if (memoryStream == null)
                {
                    return null;
                }

                result = new MemoryStream();

                // The default settings are CBC mode with PKCS7 padding, the same as every
                // encryptor in this class, so output from any encrypt method here decrypts with
                // this one.
                RijndaelManaged rijndael = new RijndaelManaged();
                ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                CryptoStream cs = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

                // Padding is checked when the final block is read, so a corrupted file or a
                // different key throws here and the method returns null.
                cs.CopyTo(result);
                // Rewound so the caller reads the plaintext from the start.
                result.Position = 0;
            }
            catch (Exception ex)
            {
                // Discards any partly filled stream, so callers only need a null check.
                result = null;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - DecryptFile");
            }
            return result;
        }

        /// <summary>
        /// Converts memory stream to string (useful for reading unencrypted data)
        /// </summary>
        public string MemoryStreamToString(MemoryStream ms)
        {
            string bytesToString = "";
            try
            {
                // Disposing the reader also disposes ms, so the stream cannot be reused
                // afterwards. A null stream throws inside the try and yields an empty string, the
                // same result as empty content.
                using (StreamReader sr = new StreamReader(ms))
                {
                    bytesToString = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - MemoryStreamToString");
            }
            return bytesToString;
        }

      
        /// <summary>
        /// Decrypts base64 string and converts to memory stream
        /// </summary>
        public MemoryStream DecryptBase64String(String inputString)
        {
            MemoryStream msData = null;
            try
            {

                RijndaelManaged rij = new RijndaelManaged();

                msData = new MemoryStream();
                // Invalid base64 throws FormatException, which the catch turns into a null result.
                byte[] input = Convert.FromBase64String(inputString);

                using (ICryptoTransform decryptor = rij.CreateDecryptor(key, iv))
                {
                    // leaveOpen is true so that disposing the CryptoStream does not close msData,
                    // which is rewound and returned below.
                    using (CryptoStream cs = new CryptoStream(msData, decryptor, CryptoStreamMode.Write, true))
                    {
                        cs.Write(input, 0, input.Length);
                        // Writes the last block and strips the padding. Invalid padding throws
                        // here.
                        cs.FlushFinalBlock();
                    }
                }
                msData.Position = 0;
            }
            catch (Exception ex)
            {
                msData = null;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - DecryptBase64String");
            }
            return msData;
        }

        /// <summary>
        /// Encrypts file and returns base 64 encoded string
        /// include line breaks so that it can be written to a text file 
        /// line breaks prevent text reading off the page
        /// </summary>
        public string EncryptFileToBase64String(string srcFile)
        {
            string base64Data = "";
            try
            {
                MemoryStream ms = EncryptFileToMemorySteam(srcFile);
                if (ms == null)
                {
                    return(base64Data);
                }

                // rebuild the file into base 64 string into an encrypted string
                base64Data = Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
            }
            catch (Exception ex)
            {
                base64Data = "";
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EncryptFileToBase64String");
            }
            return base64Data;
        }

        /// <summary>
        /// Encrypts memory data and converts to base 64 string
        /// include line breaks so that it can be written to a text file 
        /// line breaks prevent text reading off the page
        /// </summary>
        public string EncryptMemoryStreamToBase64String(MemoryStream data)
        {
            string base64Data = "";
            try
            {
                RijndaelManaged rij = new RijndaelManaged();

                using (ICryptoTransform encryptor = rij.CreateEncryptor(key, iv))
                {
                    // create a isolated memory storage and store the transformed data into the memory storage
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // create a cryptostream using the memory stream and the transform that we need
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            // Rewinds so that the whole stream is encrypted, wherever the caller
                            // left its position.
                            data.Position = 0;
                            
                            // 2K buffer
                            int kread = 2048;
                            byte[] buffer = new byte[kread];

                            // kread starts at 2048, so the loop runs at least once. It ends when
                            // Read returns 0, and that last zero-length Write adds nothing.
                            while (kread > 0)
                            {
                                kread = data.Read(buffer, 0, buffer.Length);

                                // everything read from the data stream is written to the CryptoStream which, in turn
                                // encrypts it and writes it to the underlying stream (the memorystream)
                                cs.Write(buffer, 0, kread);
                            }
                            // Must run before ms.ToArray, otherwise the padded last block is
                            // missing. PKCS7 always pads: 10 input bytes give 16 bytes of
                            // ciphertext, 16 give 32, and 16 bytes become 24 base64 characters.
                            cs.FlushFinalBlock();

                            // convert the encrypted memory stream to base 64
                            base64Data = Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                base64Data = "";
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EncryptMemoryStreamToBase64String");
            }
            return base64Data;

        }

        /// <summary>
        /// Returns a memory stream for encrypting a raw file 
        /// </summary>
        public MemoryStream EncryptFileToMemorySteam(string srcFile)
        {
            MemoryStream resultStream = null;
            try
            {
                // create the MemoryStream containing the encrypted data
                resultStream = new MemoryStream();

                // A missing or locked file throws here and the method returns null.
                using (FileStream fs = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                {
                    RijndaelManaged rij = new RijndaelManaged();
                    ICryptoTransform encryptor = rij.CreateEncryptor(key, iv);

                    // read the unencrypted file into an encrypted memory stream
                    CryptoStream cs = new CryptoStream(resultStream, encryptor, CryptoStreamMode.Write);

                    int kread = 2048;
                    byte[] buffer = new byte[kread];

                    while (kread > 0)
                    {
                        kread = fs.Read(buffer, 0, buffer.Length);

                        // everything read by the file stream is written to the CryptoStream which, in turn
                        // encrypts it and writes it to the underlying stream (the memorystream)
                        cs.Write(buffer, 0, kread);
                    }
                    // Leaves resultStream positioned at its end, so callers take ToArray or rewind
                    // before reading. An empty file still yields one 16-byte padding block.
                    cs.FlushFinalBlock();
                }
            }
            catch (Exception ex)
            {
                resultStream = null;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EncryptFileToMemorySteam");
            }
            return resultStream;
        }

        /// <summary>
        /// Encrypt a File - use Base64 to prevent the text displaying in text editor
        /// </summary>
        public bool EncryptFile(string srcFile, string destFile, bool convertOutputToBase64)
        {
            bool bSuccess = false;
            
            try
            {
                
                // create a new Rijndael Object
                RijndaelManaged crypto = new RijndaelManaged();

                MemoryStream ms = EncryptFileToMemorySteam(srcFile);

                bSuccess = false;

                // Null means the read or the encryption failed and was already logged.
                if (ms == null)
                {
                    return false;
                }
                
                // convert the clear text to Base64, which we can write to a text file and avoid info being visible in text editor
                if (convertOutputToBase64)
                {
                    // Write Memory Stream contents to a Base64 String and save to file
                    bSuccess = CodingBase64.EncodeMemoryStreamToBase64File(destFile, ms);
                }
                else
                {
                    // write the encrypted memory stream out to the file 
                    bSuccess = WriteMemoryStreamToFile(destFile, ms);
                }
                
                
            }
            catch (Exception ex)
            {
                bSuccess = false;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EncryptFile");
            }
            return bSuccess;

        }

        /// <summary>
        /// Encrypt a memory stream to file
        /// must use base64 encoding !!
        /// so that this method can detect the valid presentations file
        /// </summary>
        public bool EncryptMemoryStreamToFile(string destFile, MemoryStream data, bool convertToBase64)
        {
            bool bResult = false;
            try
            {

                string filedata = "";

                using (MemoryStream msTemp = new MemoryStream())
                {

                    // With true the file is base64 text and must be read with DecryptFile(...,
                    // true).
                    if (convertToBase64)
                    {
                        //the base64 encoding is required to identify the a valid presentations file
                        filedata = EncryptMemoryStreamToBase64String(data);

                        // append is false, so an existing file is overwritten.
                        using (StreamWriter sw = new StreamWriter(destFile, false))
                        {
                            sw.Write(filedata);
                            sw.Flush();
                            sw.Close();
                            sw.Dispose();
                        }
                        bResult = true;
                    }
                    else
                    {
                        // the encrypted bytes are written as they are
                        byte[] encrypted = Convert.FromBase64String(EncryptMemoryStreamToBase64String(data));
                        // The file holds raw ciphertext, so DecryptFile must read it with
                        // isBase64Coded false.
                        bResult = WriteMemoryStreamToFile(destFile, new MemoryStream(encrypted));
                    }

                }

            }
            catch (Exception ex)
            {
                bResult = false;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - EncryptMemoryStreamToFile");
            }
            return bResult;
        }

        /// <summary>
        /// Writes memory stream to file
        /// </summary>
        private bool WriteMemoryStreamToFile(string destFile, MemoryStream data)
        {
            // FileMode.Create truncates an existing file. The stream is rewound first, so all of
            // data is written regardless of its position.
            bool bResult = false;
            try
            {
                // write the memory stream out to the file 
                using (FileStream tmpFs = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                {
                    // rewind
                    data.Position = 0;

                    // 2K buffer
                    int kread = 2048;
                    byte[] buffer = new byte[kread];

                    while (kread > 0)
                    {
                        kread = data.Read(buffer, 0, buffer.Length);

                        tmpFs.Write(buffer, 0, kread);
                    }
                    tmpFs.Flush();
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - WriteMemoryStreamToFile");
            }
            return bResult;
        }

        /// <summary>
        /// Read a file and return a memory stream
        /// - used for reading unencrypted byte data B64 encoded Presentations file
        /// </summary>
        private MemoryStream ReadFileToMemoryStream(string srcFile)
        {
            MemoryStream resultStream = null;
            try
            {
                using (FileStream fs = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                {
                    // Allocated only after the file opens, so a missing file leaves the result
                    // null.
                    resultStream = new MemoryStream();

                    int kread = 2048;
                    byte[] buffer = new byte[kread];

                    while (kread > 0)
                    {
                        kread = fs.Read(buffer, 0, buffer.Length);

                        resultStream.Write(buffer, 0, kread);
                    }

                    // rewind
                    resultStream.Position = 0;
                }

            }
            catch (Exception ex)
            {
                resultStream = null;
                AppLog errorLog = new AppLog();
                errorLog.writeToErrorLog(ex.Message + " - ReadFileToMemoryStream");
            }
            return resultStream;
        }
        #endregion
    }
}
