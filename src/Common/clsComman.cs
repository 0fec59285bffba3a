using System;
using System.Configuration;
using System.IO;

namespace Common
{
    public class clsComman
    {
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" };

        // Whether the services may store a file of that name in the site's web-served folders.
        public static bool IsImageName(string vName)
        {
            return Array.IndexOf(ImageExtensions, Path.GetExtension(vName).ToLowerInvariant()) >= 0;
        }

        // The site's base URL (appSettings SiteURL, ending with "/").
        public string GetURL()
        {
            return ConfigurationManager.AppSettings["SiteURL"];
        }
    }
}
