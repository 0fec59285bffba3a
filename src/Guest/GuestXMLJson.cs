using Common;

namespace Guest
{
    public class GuestXMLJson : DataAccess
    {
        // The event's guests of that type (1 bride, 2 groom) with that contact number.
        public string CheckBrideGroomDetails(int vAccountId, string vContactNo, int vGuestTypeId)
        {
            return Try(() => Rows("SELECT GuestId, GuestName, ContactNo, GuestTypeId FROM Guest WHERE WeddingInfoId = @p0 AND ContactNo = @p1 AND GuestTypeId = @p2", vAccountId, vContactNo, vGuestTypeId));
        }
    }
}
