/*
 * Writes timestamped one-line messages to two text logs in the application's base directory:
 * Error.log, which is started over once it grows past a size limit, and User.log, which only
 * grows. Each write opens the file, writes one line and closes it again. Any exception is written
 * to the console instead of being rethrown, so a logging failure does not reach the caller as an
 * exception.
 */
using System;
using System.IO;
using System.Text;


/// <summary>
/// Summary description for AppLog.
/// </summary>
public class AppLog
{
    /// <summary>
    /// Size in bytes above which Error.log is overwritten instead of appended to. A file of exactly
    /// 500000 bytes is still appended to, and one of 500001 bytes is restarted.
    /// </summary>
    private const int MAX_FILE_SIZE = 500000;
    private string filePath = "";
    public AppLog()
    {
        // Starts as the base directory. The first call to either write method adds a trailing
        // separator if one is missing and stores the result here, so later calls skip that step.
        this.filePath = System.AppDomain.CurrentDomain.BaseDirectory;
    }

    public void writeToErrorLog(String Text)
    {
        try
        {
            string sep;
            sep = System.IO.Path.DirectorySeparatorChar.ToString();
            if (!this.filePath.EndsWith(sep))
            {
                this.filePath = this.filePath + sep;
            }

            String fName = this.filePath + "Error.log";
            // True means the existing file is over the limit. Append is then passed as false, so
            // the StreamWriter truncates the file and this line becomes the first line of a fresh
            // log.
            bool fileLarge = this.checkErrorLogSize(fName);
            using (StreamWriter swErrFile = new StreamWriter(fName, !fileLarge, Encoding.ASCII))
            {
                // Each line is the local time in the current culture's default format, a
                // semicolon, then the text. ASCII encoding turns any non-ASCII character into a
                // question mark.
                String outLine = System.DateTime.Now.ToString() + ";" + Text;
                swErrFile.WriteLine(outLine);
                swErrFile.Flush();
                swErrFile.Close();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

    }

    /// <summary>
    /// Reads the whole file into memory just to measure its length. A missing or unreadable file
    /// yields false, which makes the caller append.
    /// </summary>
    private bool checkErrorLogSize(String FileName)
    {
        bool RetVal = false;
        try
        {
            if (!File.Exists(FileName))
            {
                return RetVal;
            }
            byte[] fbytes = System.IO.File.ReadAllBytes(FileName);

            if (fbytes.Length > MAX_FILE_SIZE)
            {
                RetVal = true;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        return RetVal;
    }
    public void writeToUserLog(String Text)
    {
        try
        {
            string sep;
            sep = System.IO.Path.DirectorySeparatorChar.ToString();
            if (!this.filePath.EndsWith(sep))
            {
                this.filePath = this.filePath + sep;
            }

            String fName = this.filePath + "User.log";
            // No size check is made here, unlike the error log, so this file is always appended
            // to.
            using (StreamWriter swErrFile = new StreamWriter(fName, true, Encoding.ASCII))
            {
                String outLine = System.DateTime.Now.ToString() + ";" + Text;
                swErrFile.WriteLine(outLine);
                swErrFile.Flush();
                swErrFile.Close();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

    }
}
