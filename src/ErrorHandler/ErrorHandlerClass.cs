using System;
using System.IO;

namespace ErrorHandler
{
    public class ErrorHandlerClass
    {
        // Appends a timestamped line to <appName>.log in the application's folder; never throws.
        public void GetErrorMessage(string message, string appName)
        {
            try
            {
                string strLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appName + ".log");
                File.AppendAllText(strLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
