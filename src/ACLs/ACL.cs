/*
 * Reads access rights as JSON answers: the modules a role opens in an event, and the functions a
 * role has within one module.
 */
using Common;

namespace ACLs
{
    public class ACL : DataAccess
    {
        // The modules of the role, when the user holds that role in the event.
        public string GetModuleListJson(int vRoleId, int vUserId, int vEventId)
        {
            // A user who does not hold that role in the event gets a success answer with no rows,
            // not a refusal.
            return Try(() => Rows("SELECT m.ModuleId, m.ModuleName FROM RoleModule r JOIN Module m ON m.ModuleId = r.ModuleId WHERE r.RoleId = @p0 AND EXISTS (SELECT 1 FROM EventUser e WHERE e.UserId = @p1 AND e.WeddingInfoId = @p2 AND e.RoleId = @p0) ORDER BY m.ModuleId", vRoleId, vUserId, vEventId));
        }

        public string GetAclFunctionJson(int vRoleId, int vModuleId)
        {
            return Try(() => Rows("SELECT FunctionId, FunctionName FROM AclFunction WHERE RoleId = @p0 AND ModuleId = @p1 ORDER BY FunctionId", vRoleId, vModuleId));
        }
    }
}
