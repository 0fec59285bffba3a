using System.Configuration;

namespace Common
{
    public class clsComman
    {
        // The site's base URL (appSettings SiteURL, ending with "/").
        public string GetURL()
        {
            return ConfigurationManager.AppSettings["SiteURL"];
        }
    }
}
