// Stand-in for the Jayrock.Json library, which no package registry serves: the members that the
// services call, handing the work on to Newtonsoft.Json.
using System.Collections.Generic;

namespace Jayrock.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        public bool Contains(string name)
        {
            return ContainsKey(name);
        }
    }
}
