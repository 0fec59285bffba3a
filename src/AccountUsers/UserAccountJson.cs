using Common;

namespace AccountUsers
{
    public class UserAccountJson : DataAccess
    {
        public string GetCountryListJson()
        {
            return Try(() => Rows("SELECT CountryId, CountryName, DialingCode FROM Country ORDER BY CountryName"));
        }

        // The countries whose name starts with the text, in any case.
        public string GetCountryLikeJson(string vText)
        {
            return Try(() => Rows("SELECT CountryId, CountryName, DialingCode FROM Country WHERE starts_with(lower(CountryName), lower(@p0)) ORDER BY CountryName", vText));
        }
    }
}
