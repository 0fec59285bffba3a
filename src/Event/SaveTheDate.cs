/*
 * Stores a save-the-date image name for an event, either as a new row or as a replacement in an
 * existing one, and answers the row's id under the key "Success".
 */
using System;
using Common;

namespace Event
{
    public class SaveTheDate : DataAccess
    {
        // bSTDId 1 replaces the image of save-the-date vSTDId, else stores a new one; the caller reads "Success".
        public string StoreSaveTheDate(string vImageName, int vEventId, int vUserId, int vbSTDId, int vSTDId)
        {
            return Try(() =>
            {
                if (vbSTDId != 1)
                    return Answer(Convert.ToString(Scalar("INSERT INTO SaveTheDate (WeddingInfoId, ImageName, CreatedBy) VALUES (@p0, @p1, @p2) RETURNING STDId", vEventId, vImageName, vUserId)), "1", "Success");
                // The update also requires the row to belong to vEventId, so an id from another
                // event counts as not found.
                if (Execute("UPDATE SaveTheDate SET ImageName = @p1, CreatedBy = @p2 WHERE STDId = @p3 AND WeddingInfoId = @p0", vEventId, vImageName, vUserId, vSTDId) == 0)
                    return Answer("No such save-the-date in the event", "0", "Success");
                return Answer(Convert.ToString(vSTDId), "1", "Success");
            });
        }
    }
}
