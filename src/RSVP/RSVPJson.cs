/*
 * Stores and reads an event's RSVP templates and schedule entries. Each read is filtered by the
 * event and by a caller-given Flag. Inserts answer the new id, and updates are refused when no row
 * matches.
 */
using System;
using Common;

namespace RSVP
{
    // An event's RSVP form templates and its RSVP schedule entries.
    public class RSVPJson : DataAccess
    {
        // The event's occasions whose ids are in the comma list: the columns of its RSVP form.
        public string GetRSVPTemplateColumn(string vOccIds, int vEventId)
        {
            // The comma list is parsed into an int array and bound as one Postgres array, e.g.
            // "3,5" gives {3,5}. A blank or non-numeric item throws FormatException, which Try
            // turns into an empty answer with ErrorFlag set.
            return Try(() => Rows("SELECT OccId, OccName FROM Occasion WHERE WeddingInfoId = @p0 AND OccId = ANY (@p1) ORDER BY OccId", vEventId, Array.ConvertAll(vOccIds.Split(','), int.Parse)));
        }

        public string StoreRSVPEventTemp(int vEventId, string vTemplate, int vCreatedBy, int vFlag, int vTypeId)
        {
            return Try(() => NewId("INSERT INTO RSVPEventTemp (WeddingInfoId, Template, CreatedBy, Flag, TypeId) VALUES (@p0, @p1, @p2, @p3, @p4) RETURNING ETempId", vEventId, vTemplate, vCreatedBy, vFlag, vTypeId));
        }

        public string GetRSVPEventTemp(int vEventId, int vFlag)
        {
            return Try(() => Rows("SELECT ETempId, Template, Flag, TypeId FROM RSVPEventTemp WHERE WeddingInfoId = @p0 AND Flag = @p1 ORDER BY ETempId", vEventId, vFlag));
        }

        public string UpdateRSVPEventTemp(int vTempId, int vEventId, string vTemplate)
        {
            // Matching on both ids keeps a template of another event from being changed.
            return Try(() => Update("Template updated", "No such template in the event", "UPDATE RSVPEventTemp SET Template = @p2 WHERE ETempId = @p0 AND WeddingInfoId = @p1", vTempId, vEventId, vTemplate));
        }

        // Stores the app's JSON as given; vParentId is the entry it follows (0 none).
        public string RSVPEntryPoint(string vJson, int vEventId, int vUserId, int vParentId, int vFlag)
        {
            return Try(() => NewId("INSERT INTO RSVPSchedule (WeddingInfoId, RSVPJson, UserId, ParentId, Flag) VALUES (@p0, @p1, @p2, @p3, @p4) RETURNING RSVPSchId", vEventId, vJson, vUserId, vParentId, vFlag));
        }

        public string GetRSVPSchedule(int vEventId, int vFlag)
        {
            return Try(() => Rows("SELECT RSVPSchId, RSVPJson, UserId, ParentId, Flag, IsDone FROM RSVPSchedule WHERE WeddingInfoId = @p0 AND Flag = @p1 ORDER BY RSVPSchId", vEventId, vFlag));
        }

        public string UpdateRSVPSchduleStatus(int vRSVPSchId)
        {
            // Only the entry id picks the row, and a second call still answers success because the
            // row matches again.
            return Try(() => Update("Schedule entry done", "No such schedule entry", "UPDATE RSVPSchedule SET IsDone = true WHERE RSVPSchId = @p0", vRSVPSchId));
        }
    }
}
