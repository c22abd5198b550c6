// Stand-in for the rest of the C# port of SQLite (C#-SQLite): the types that Sqlite3.cs names, with only the members it calls.
namespace Community.CsharpSqlite {
    public partial class Sqlite3 {
        public class Expr { }
        public class Mem { }
        public class Token { }
        public class IdList { }
        public class Select { }
        public class Parse { }
        public class Schema { }
        public class Btree { }
        public class Vdbe { }
        public class Walker { }
        public class NameContext { }
        public class PgHdr { }
        public class PCache1 { }
        public class codec_ctx { }

        public class WherePlan
        {
            /// <summary>
            /// Resets the plan in place. It holds no fields here, so there is nothing to reset.
            /// </summary>
            public void Clear()
            {
            }
        }

        public class sqlite3 { }
        public class sqlite3_vfs { }
        public class sqlite3_file { }
        public class sqlite3_vtab { }
        public class sqlite3_vtab_cursor { }
        public class sqlite3_context { }
        public class sqlite3_index_info { }
        public class sqlite3_mutex { }
        public class sqlite3_api_routines { }
    }
}
