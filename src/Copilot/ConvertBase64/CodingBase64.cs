namespace com.alvoto.Copilot.ConvertBase64
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Static helpers that move data between files, streams, strings and Base64 text. Every public
    /// method catches its own exceptions, logs them to the error log, and returns null, "" or false
    /// instead of throwing.
    /// </summary>
    class CodingBase64
    {
        /// <summary>
        /// Lese einen Base64 codierten String und stelle ihn in einem MemoryStream zur Verfügung
        /// </summary>
        /// <param name="base64String">Base64 codiertes Datenarray</param>
        public static MemoryStream ReadFromBase64String(string base64String)
        {
            MemoryStream dataStream = null;
            try
            {
                // Convert.FromBase64String throws on null or malformed input. Both cases reach the
                // catch, so callers must check for a null result. Whitespace in the text is
                // ignored, so files written with line breaks still decode.
                dataStream = new MemoryStream(Convert.FromBase64String(base64String));

            }
            catch (Exception ex)
            {
                dataStream = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - ReadFromBase64String");
            }
            return dataStream;
        }

        /// <summary>
        /// Lese eine in Base64-codierte Datei ein und stelle den in dem MemoryStream zur Verfügung
        /// </summary>
        /// <param name="srcFile">Quelldatei die in Base64 kodiert worden ist</param>
        public static MemoryStream DecodeBase64FileToStream(string srcFile)
        {
            MemoryStream dataStream = null;
            try
            {
                // A missing file returns null without writing to the error log.
                if (!File.Exists(srcFile))
                {
                    return dataStream;
                }

                using (StreamReader reader = new StreamReader(srcFile))
                {
                    // The whole file is read into memory at once, so large files cost about their
                    // size again as a string.
                    string base64String = reader.ReadToEnd();
                    dataStream = ReadFromBase64String(base64String);
                }
            }
            catch (Exception ex)
            {
                dataStream = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - DecodeBase64FileToStream");
            }

            return dataStream;
        }

        /// <summary>
        /// Lese eine in Base64-codierte Datei ein. Speichere den Inhalt in einem String und gib diesen zurück.
        /// </summary>
        /// <param name="srcFile">Quelldatei die in Base64 kodiert worden ist</param>
        public static string DecodeBase64File(string srcFile)
        {
            string strData = "";
            try
            {
                // A missing file returns "" without going through the stream decoder.
                if (!File.Exists(srcFile))
                {
                    return strData;
                }

                MemoryStream mstream = DecodeBase64FileToStream(srcFile);
                // If the decoder returned null, this constructor throws. The catch turns that into
                // "".
                using (StreamReader reader = new StreamReader(mstream))
                {
                    // The bytes are read as text with StreamReader's default encoding, UTF-8,
                    // unless a byte order mark says otherwise.
                    strData = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                strData = "";
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - DecodeBase64File");
            }

            return strData;
        }

        /// <summary>
        /// Lese einen Datastream und schreibe seinen Inhalt in eine in Base64 kodierte Datei
        /// </summary>
        /// <param name="destFile">Zieldatei. Hierhin wird der in Base64 kodierte Inhalt geschrieben</param>
        /// <param name="data">Daten die in Base64 kodiert werden sollen</param>
        /// <returns>
        /// true Die Datei mit Base64 codierten Daten wurde angelegt.
        ///false Die Datei mit Base64 codierten Daten konnte nicht nicht angelegt werden.
        ///</returns>
        public static bool EncodeMemoryStreamToBase64File(string destFile, MemoryStream data)
        {
            bool retflag = false;

            try
            {
                // The target file is overwritten, not appended. It is created or truncated even if
                // encoding fails later.
                using (System.IO.StreamWriter b64OutputStream = new StreamWriter(destFile, false))
                {
                    // InsertLineBreaks breaks the output every 76 characters.
                    Base64FormattingOptions opts = Base64FormattingOptions.InsertLineBreaks;
                    string base64 = System.Convert.ToBase64String(data.ToArray(), opts);
                    b64OutputStream.Write(base64);
                    b64OutputStream.Flush();
                }
                retflag = true;
            }
            catch (Exception ex)
            {
                retflag = false;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - EncodeMemoryStreamToBase64File");
            }

            return retflag;
        }

        /// <summary>
        /// Encodiert eine Datei
        /// </summary>
        /// <param name="srcFile">Quelldatei</param>
        /// <returns>encodierter String der Datei</returns>
        public static string EncodeFileToBase64String(string srcFile)
        {
            string retVal = "";
                try
                {
                    using (FileStream stream = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                    {
                        MemoryStream inputStream = new MemoryStream();
                        // len starts at 2048 only so the loop runs once. It ends when Read returns
                        // 0, and writing 0 bytes on that last pass does nothing.
                        int len = 2048;
                        byte[] byteArray = new byte[len];
                        while (len > 0)
                        {
                            len = stream.Read(byteArray, 0, byteArray.Length);
                            inputStream.Write(byteArray, 0, len);
                        }

                        Base64FormattingOptions opts = Base64FormattingOptions.InsertLineBreaks;
                        retVal = Convert.ToBase64String(inputStream.ToArray(), opts);
                    }
                }
                catch (Exception ex)
                {
                    retVal = "";
                    AppLog log = new AppLog();
                    log.writeToErrorLog(ex.Message + " - EncodeBase64File");
                }
                return retVal;
        }

        /// <summary>
        /// Instance wrapper around the static decoder. It returns null on the same inputs.
        /// </summary>
        public MemoryStream ConvertBase64ToMemoryStream(string inputString)
        {
            MemoryStream retStream = null;

            try
            {
                retStream = ReadFromBase64String(inputString);
                
            }
            catch (Exception ex)
            {
                retStream = null;
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - ConvertBase64ToMemoryStream");
            }

            return retStream;
        }


        public string ConvertStringToBase64String(string text)
        {
            string retString = "";

            try
            {
                // A null text throws here. The catch leaves the result at "".
                char[] charArray = text.ToCharArray();
                // Encoding.Unicode is UTF-16 little-endian without a byte order mark, two bytes
                // per char. For example, "ab" gives 4 bytes, which become 8 Base64 characters.
                Encoding enc = Encoding.Unicode;
                Byte[] inBytes = enc.GetBytes(charArray);
                retString = Convert.ToBase64String(inBytes);
            }
            catch (Exception ex)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(ex.Message + " - ConvertStringToBase64String");
            }

            return retString;
        }

    }
}
