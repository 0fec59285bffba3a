/*
 * Receives a streamed file upload and writes it under the MyFile folder beneath the configured
 * FolderPath. It logs progress through the error handler and reports success as true and any
 * exception as false.
 */
using ErrorHandler;
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;


namespace WeddingMgntWCF
{
    public class wcfNewFileUpload : IwcfNewFileUpload, IRequiresSessionState
    {
        ErrorHandlerClass ocErrror = new ErrorHandlerClass();

        public bool UploadFile(string filename, Stream stream)
        {
            try
            {
                ocErrror.GetErrorMessage("fileName1 :" + filename, "Wedding");

                // The combined path is normalised and must start with the base folder plus a
                // separator. For example, "..\\x.txt" resolves outside the base and is rejected,
                // and the trailing separator stops ".../MyFileX/a" from matching ".../MyFile".
                string baseDir = Path.GetFullPath(FolderPath() + "\\MyFile");
                string savePath = Path.GetFullPath(Path.Combine(baseDir, filename));
                string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
                if (!savePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("Invalid file name: " + filename);
                }

                int n = 0;
                // FileMode.Create overwrites an existing file of the same name.
                using (FileStream outputFileStream = new FileStream(savePath, FileMode.Create))
                {
                    int readbytes;
                    byte[] buffer = new byte[10000];
                    // Reads in chunks of up to 10000 bytes until Read returns 0. For example, a
                    // 25000-byte stream usually reads 10000, 10000 and 5000, leaving n at 25000.
                    while ((readbytes = stream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        // write chunk to server
                        outputFileStream.Write(buffer, 0, readbytes);
                        n = n + readbytes;
                        ocErrror.GetErrorMessage("fileName2 :" + n, "Wedding");
                    }
                }
                ocErrror.GetErrorMessage("fileName3 :" + n, "Wedding");
                return true;
            }
            catch (Exception ex)
            {
                ocErrror.GetErrorMessage("UploadFile4 :" + ex.Message, "Wedding");
                return false;
            }
        }

        public string FolderPath()
        {
            // If the FolderPath setting is missing, GetFullPath throws; inside UploadFile that
            // exception makes the upload return false.
            string strRootPath = Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["FolderPath"]);
            return strRootPath;
        }
    }
}
