/*
 * Keeps an event's love-story row and reads it back. The text and the image each upsert through
 * Store, which inserts the row on first use and otherwise updates only that one column. The status
 * switch and the read work on an existing row only.
 */
using Common;

namespace LoveStoryMaster
{
    // One love story per event: its text, its image, and its Status (1 shown to guests, 0 hidden).
    public class LoveStory : DataAccess
    {
        public string UpdateLSDText(int vEventId, int vUserId, string vText)
        {
            return Try(() => Store("StoryText", vEventId, vUserId, vText));
        }

        public string UpdateLSDImage(int vEventId, string vImage, int vUserId)
        {
            // Unlike the text update, a failed image save returns null rather than the empty
            // string.
            return Try(() => Store("StoryImage", vEventId, vUserId, vImage), null);
        }

        string Store(string vColumn, int vEventId, int vUserId, string vValue)
        {
            // ON CONFLICT (WeddingInfoId) needs a unique key on that column; vColumn is written
            // into the SQL itself, and only the two fixed names are passed in.
            Execute("INSERT INTO LoveStory (WeddingInfoId, UpdatedBy, " + vColumn + ") VALUES (@p0, @p1, @p2) ON CONFLICT (WeddingInfoId) DO UPDATE SET UpdatedBy = @p1, " + vColumn + " = @p2", vEventId, vUserId, vValue);
            return Answer("Love story saved");
        }

        public string UpdateLSMStatusJSON(int vEventId, int vStatus)
        {
            return Try(() => Update("Status changed", "No love story for the event", "UPDATE LoveStory SET Status = @p1 WHERE WeddingInfoId = @p0", vEventId, vStatus));
        }

        // The guest role (RoleId 2) sees a hidden story as an empty list.
        public string GetLSDetailsJSON(int vEventId, int vRoleId)
        {
            // The condition @p1 <> 2 lets every non-guest role see a hidden story. ImageUrl joins
            // SiteURL, "LoveStory/", the event id and the image name, e.g.
            // <SiteURL>LoveStory/7/a.jpg, and is NULL when StoryImage is NULL.
            return Try(() => Rows("SELECT WeddingInfoId, StoryText, Status, @p2 || WeddingInfoId || '/' || StoryImage AS ImageUrl FROM LoveStory WHERE WeddingInfoId = @p0 AND (Status = 1 OR @p1 <> 2)", vEventId, vRoleId, new clsComman().GetURL() + "LoveStory/"));
        }
    }
}
