using System.Configuration;

namespace Common
{
    public class clsComman
    {
        // The names under which the services store images in the site's web-served folders.
        public static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" };

        // The site's base URL (appSettings SiteURL, ending with "/").
        public string GetURL()
        {
            return ConfigurationManager.AppSettings["SiteURL"];
        }
    }
}
