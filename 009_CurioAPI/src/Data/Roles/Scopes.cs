/*
 * Plain containers for role scopes: ScopesContent.res holds Scopes groups, each with a name,
 * sort_order and ScopeArray entries, while ListScopes holds bare scope names.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Roles {
    public class Scopes {
        public string name { get; set; }
        public int sort_order { get; set; }
        public List<ScopeArray> scopes { get; set; }
    }

    public class ScopeArray {
        public string display_name { get; set; }
        public string name { get; set; }
    }

    public class ScopesContent {
        public List<Scopes> res { get; set; }
    }

    public class ListScopes {
        public List<string> scopes { get; set; }
    }
}
