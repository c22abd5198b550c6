using System;
using System.Text;
using Bitmask = System.UInt64;
using u8 = System.Byte;
using u16 = System.UInt16;
namespace Community.CsharpSqlite {
    public partial class Sqlite3 {
        /// <summary>
        /// The WhereTerm object is used to store all of the conditions (ie: where terms) in the where clause.
        /// It is made up of two essential parts
        /// * An expression. This is the text that associated with the where condition.
        /// * The Cursor parent. This is the table in which the left side of the condition resides.
        /// 
        /// This class forms part of WhereClause and WherLevel.
        /// </summary>
        public class WhereTerm
        {
            /// <summary>
            /// We are converting the original C for the union structure, u, into a union of classes in C#, which
            /// means that where we find reference to the union in the C code, this has to be changed to be
            /// WhereTerm.u.pAndInfo.pExpr, for example, to access the pExpr class inside the pAndInfo class.
            /// </summary>
            public class _u
            {
                /// <summary>
                /// These are three independent fields rather than overlapping storage. Assigning
                /// one leaves the others unchanged, so a term can hold a stale pOrInfo or pAndInfo
                /// beside a current leftColumn, and readers must check eOperator to know which one
                /// applies.
                /// </summary>
                public int leftColumn;    /* Column number of X in "X <op> <expr>".  -1 if X is indirect */
                public WhereOrInfo pOrInfo; /* Extra information if eOperator & WO_OR */
                public WhereAndInfo pAndInfo; /* Extra information if eOperator & WO_AND */
            }
            public Expr pExpr;        /* Pointer to the subexpression */
            public int iParent;       /* Disable pWC->a[iParent] when this term disabled */
            public int leftCursor;    /* Cursor number of X in "X <op> <expr>" */
            public u16 eOperator;     /* A WO_xx value describing <op> */
            public u8 wtFlags;        /* TERM_xxx bit flags */
            /// <summary>
            /// Stored in a byte, so the count ranges 0..255; in the default unchecked context 255 +
            /// 1 wraps to 0.
            /// </summary>
            public u8 nChild;         /* Number of children that must disable us */
            public WhereClause pWC;   /* The clause this term is part of */
            /// <summary>
            /// Bit i stands for the cursor stored at ix[i] of the clause's WhereMaskSet; a 64-bit
            /// mask can tell apart at most 64 cursors.
            /// </summary>
            public Bitmask prereqRight;  /* Bitmask of tables used by pExpr->pRight */
            public Bitmask prereqAll;    /* Bitmask of tables referenced by p */
            /// <summary>
            /// Created with the term, so u is never null on a new WhereTerm. Its fields start at 0
            /// and null, and a leftColumn of 0 means the first column, not the -1 indirect marker,
            /// so it must be set explicitly.
            /// </summary>
            public WhereTerm._u u = new WhereTerm._u();
        }

        /// <summary>
        /// An instance of the WhereOrInfo object describes an OR-clause in a WHERE clause.  Pointers to this object are stored in
        /// WhereTerm.pOrInfo.  WhereTerms are recognized as being an OR-clause and allocated a WhereOrInfo if they are taking the
        /// form (A op B) OR (A op C) OR ... OR (A op Z) where op is an equality operator or IN and A,B,C,...,Z are at least somewhat
        /// independent expressions.
        /// </summary>
        public class WhereOrInfo
        {
            /// <summary>
            /// Built eagerly, so wc is never null on a new WhereOrInfo. That clause starts empty:
            /// nTerm is 0, and pParse, pMaskSet and a are null until filled in.
            /// </summary>
            public WhereClause wc = new WhereClause(); /* Decomposition into subterms. There is a member WhereTerm.u.pOrInfo that points to
                                                          this object back, causing circular references. */
            public Bitmask indexable; /* Bitmask of all indexable tables in the clause */

            public WhereOrInfo() { }
        }

        /// <summary>
        /// An instance of the WhereAndInfo object describes an AND-clause in a WHERE clause.  Pointers to this object are stored in
        /// WhereTerm.pAndInfo.  WhereTerms are recognized as being an AND-clause if they don't satisfy the criteria of a WhereOrInfo object.
        ///
        /// The class structures have been modified from the original C version to fit better with the OOP program development methodology

        /// The andInfo class structure contains the following classes
        ///   1. WhereClause (wc)  - decomposition into subterms
        ///     There is a member WhereTerm.u.pAndInfo that points to this object, causing circular references.
        /// </summary>
        public class WhereAndInfo
        {
            /// <summary>
            /// Same rule as WhereOrInfo.wc: present from construction, empty until filled.
            /// </summary>
            public WhereClause wc = new WhereClause(); /* Decomposition into subterms. There is a member WhereTerm.u.pAndInfo that points to
                                                          this object back, causing circular references. */
            public WhereAndInfo() { }
        }

        /// <summary>
        /// An instance of the following structure keeps track of a mapping
        /// between VDBE cursor numbers and the bits of the bitmasks used
        /// by the WHERE clause terms.
        /// </summary>
        public class WhereMaskSet
        {
            /// <summary>
            /// Bits 0..n-1 are in use. n cannot usefully exceed 64, since ix has only 64 slots and
            /// writing ix[64] throws IndexOutOfRangeException.
            /// </summary>
            public int n;                        /* Number of assigned cursor values */
            /// <summary>
            /// One slot per bit of the 64-bit Bitmask; for example, ix[3] is the cursor number that
            /// bit 3 (value 8) represents.
            /// </summary>
            public int[] ix = new int[64];        /* Cursor assigned to each bit */

            public WhereMaskSet() { }

            /// <summary>
            /// Gives wms a separate array, so later changes to either mask set do not show in the
            /// other. The ints are copied by value, so the clone is complete. wms must not be null.
            /// </summary>
            public void CopyTo( WhereMaskSet wms )
            {

              wms.n = this.n;
              wms.ix = (int[])ix.Clone();
            }
        };

        /// <summary>
        /// A WhereClause holds the terms of a WHERE clause.
        /// The WhereClause structure contains 2 essential pieces of information
        /// 1. WhereClause.pParse. This is the parse context in which the WHERE clause is being executed.
        /// 2. WhereClause.a[].  This is a list of WhereTerm objects. Each WhereTerm object stores an expression.
        /// </summary>
        public class WhereClause
        {
            public Parse pParse;           /* The parser context */
            public WhereMaskSet pMaskSet;  /* Mapping of table cursor numbers to bitmasks */
            public Bitmask vmask;          /* Bitmask identifying virtual table cursors */
            public u8 op;                  /* Split operator.  TK_AND or TK_OR */
            public int nTerm;              /* Number of terms */
            public int nSlot;              /* Number of entries in a[] */
            /// <summary>
            /// Null on a new clause; nTerm counts the entries in use and nSlot the entries
            /// available.
            /// </summary>
            public WhereTerm[] a;          /* Each a[] describes a term of the WHERE cluase */

            /// <summary>
            /// Eight slots exist from construction, before a is assigned.
            /// </summary>
            public WhereTerm[] aStatic = new WhereTerm[8]; /* Initial static space for a[] */

            public WhereClause() { }

            /// <summary>
            /// Shares pParse with the source and gives the copy its own WhereMaskSet. It copies the
            /// term arrays shallowly: the copy's arrays are new but hold the same WhereTerm
            /// objects, so editing a term through one clause changes it in both. pMaskSet, a and
            /// aStatic must all be non-null, or a NullReferenceException is thrown.
            /// </summary>
            public void CopyTo( WhereClause wc )
            {
              wc.pParse = pParse;
              wc.pMaskSet = new WhereMaskSet();
              pMaskSet.CopyTo( wc.pMaskSet ); ;
              wc.op = op;
              wc.nTerm = nTerm;
              wc.nSlot = nSlot;
              // a and aStatic are cloned separately, so if the source's a was its aStatic array,
              // the copy ends up with two distinct arrays holding the same terms.
              wc.a = (WhereTerm[])a.Clone();
              wc.aStatic = (WhereTerm[])aStatic.Clone();
            }

        };

        /// <summary>
        /// A WhereCost object records a lookup strategy and the estimated cost of pursuing that strategy
        /// </summary>
        public class WhereCost
        {
            /// <summary>
            /// Created with the cost object and reset in place by Clear, so references already
            /// taken to plan stay tied to this cost.
            /// </summary>
            public WherePlan plan = new WherePlan(); /* The lookup strategy */
            public double rCost;        /* Overall cost of pursuing this search strategy */
            public Bitmask used;        /* Bitmask of cursors used by this plan */

            public WhereCost() { }

            /// <summary>
            /// Returns the cost to zero with no cursors marked used, keeping the same plan
            /// instance.
            /// </summary>
            public void Clear()
            {
              plan.Clear();
              rCost = 0.0;
              used = 0;
            }
        };

        public struct AttachKey
        {
            public int type;
            public Token key;
        }

        /// <summary>
        /// The two halves form one 64-bit value as ((ulong)dwHighDateTime &lt;&lt; 32) |
        /// dwLowDateTime; high 1 and low 5 give 4294967301.
        /// </summary>
        public struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        public struct LikeOp
        {
            public Token eOperator;
            public bool not;
        }

        public struct LimitVal
        {
            public Expr pLimit;
            public Expr pOffset;
        }

        public struct TrigEvent
        {
            public int a;
            public IdList b;
        }

        public struct analysisInfo
        {
            public sqlite3 db;
            public string zDatabase;
        }

        /// <summary>
        /// The dmx forms take their outputs (ppVTab, ppCursor, pRowid) by value, so a callee cannot
        /// hand a new object or a rowid back through them. The smdx forms below use out and ref for
        /// that.
        /// </summary>
        public delegate int dmxBegin( sqlite3_vtab pVTab );
        public delegate int dmxBestIndex( sqlite3_vtab pVTab, ref sqlite3_index_info pIndexInfo );
        public delegate int dmxClose( sqlite3_vtab_cursor pCursor );
        public delegate int dmxColumn( sqlite3_vtab_cursor pCursor, sqlite3_context ctx, int i3 );
        public delegate int dmxCommit( sqlite3_vtab pVTab );
        public delegate int dmxConnect( sqlite3 db, object pAux, int argc, string p4, object argv, sqlite3_vtab ppVTab, char p7 );
        public delegate int dmxCreate( sqlite3 db, object pAux, int argc, string p4, object argv, sqlite3_vtab ppVTab, char p7 );
        public delegate int dmxDestroy( sqlite3_vtab pVTab );
        public delegate int dmxDisconnect( sqlite3_vtab pVTab );
        public delegate int dmxEof( sqlite3_vtab_cursor pCursor );
        public delegate int dmxFilter( sqlite3_vtab_cursor pCursor, int idmxNum, string idmxStr, int argc, Mem argv );
        public delegate int dmxFindFunction( sqlite3_vtab pVtab, int nArg, string zName );
        public delegate int dmxNext( sqlite3_vtab_cursor pCursor );
        public delegate int dmxOpen( sqlite3_vtab pVTab, sqlite3_vtab_cursor ppCursor );
        public delegate int dmxRename( sqlite3_vtab pVtab, string zNew );
        public delegate int dmxRollback( sqlite3_vtab pVTab );
        public delegate int dmxRowid( sqlite3_vtab_cursor pCursor, long pRowid );
        public delegate int dmxSync( sqlite3_vtab pVTab );
        public delegate int dmxUpdate( sqlite3_vtab pVTab, int i2, Mem sv3, long v4 );

        public delegate int dxAccess( sqlite3_vfs vfs, string zName, int flags, out int pResOut );
        public delegate void dxAuth( object pAuthArg, int b, string c, string d, string e, string f );
        public delegate int dxBusy( object pBtShared, int iValue );
        public delegate int dxBusyHandler( object pBusyHandlerArg );
        public delegate int dxCallback( object pCallbackArg, long argc, object p2, object p3 );
        public delegate int dxCheckReservedLock( sqlite3_file File_ID, ref int pRes );
        public delegate int dxClose( sqlite3_file File_ID );
        public delegate byte[] dxCodec( codec_ctx pCodec, byte[] D, uint pageNumber, int X );
        public delegate void dxCodecFree( ref codec_ctx pCodec );
        public delegate void dxCodecSizeChng( codec_ctx pCodec, int pageSize, short nReserve );
        public delegate void dxCollNeeded( object pCollNeededArg, sqlite3 db, int eTextRep, string collationName );
        public delegate string dxColname( Mem pVal );
        public delegate object dxColumn( Vdbe pStmt, int i );
        public delegate int dxColumn_I( Vdbe pStmt, int i );
        public delegate int dxCommitCallback( object pCommitArg );
        /// <summary>
        /// Here each size comes before its key; dxCompare4 below takes key then size and returns
        /// bool instead of int.
        /// </summary>
        public delegate int dxCompare( object pCompareArg, int size1, string Key1, int size2, string Key2 );
        public delegate bool dxCompare4( string Key1, int size1, string Key2, int size2 );
        public delegate int dxCurrentTime( sqlite3_vfs vfs, ref double currenttime );
        public delegate int dxCurrentTimeInt64( sqlite3_vfs pVfs, ref long pTime );
        public delegate void dxDel( ref string pDelArg );
        public delegate void dxDelCollSeq( ref object pDelArg );
        public delegate int dxDelete( sqlite3_vfs vfs, string zName, int syncDir );
        public delegate void dxDestroy( ref PgHdr pDestroyArg );
        public delegate void dxDestructor( PgHdr dbPage );
        public delegate int dxDeviceCharacteristics( sqlite3_file File_ID );
        public delegate int dxDlClose( sqlite3_vfs vfs, IntPtr data );
        public delegate int dxDlError( sqlite3_vfs vfs, int nByte, string zErrMsg );
        public delegate IntPtr dxDlOpen( sqlite3_vfs vfs, string zFilename );
        public delegate IntPtr dxDlSym( sqlite3_vfs vfs, IntPtr data, string zSymbol );
        public delegate int dxExprCallback( Walker W, ref Expr E );
        public delegate int dxExprTreeFunction( ref int pArg, Expr pExpr );
        public delegate int dxExprTreeFunction_NC( NameContext pArg, ref Expr pExpr );
        public delegate int dxExprTreeFunction_OBJ( object pArg, Expr pExpr );
        public delegate void dxFDestroy( object pArg );
        public delegate int dxFileControl( sqlite3_file File_ID, int op, ref long pArgs );
        public delegate int dxFileSize( sqlite3_file File_ID, ref long size );
        public delegate void dxFinal( sqlite3_context ctx );
        /// <summary>
        /// The array arrives by ref, so the callee can reset the caller's own variable, for example
        /// to null, after releasing it.
        /// </summary>
        public delegate void dxFree( ref byte[] pOld );
        public delegate void dxFreeAux( object pAuxArg );
        public delegate void dxFreeInt( ref int[] pOld );
        public delegate void dxFreeMem( ref Mem pOld );
        public delegate void dxFreeSchema( Schema schema );
        public delegate int dxFullPathname( sqlite3_vfs vfs, string zName, int nOut, StringBuilder zOut );
        public delegate void dxFunc( sqlite3_context ctx, int intValue, Mem[] value );
        public delegate int dxFuncBtree( Btree p );
        public delegate int dxGetLastError( sqlite3_vfs pVfs, int nBuf, ref string zBuf );
        public delegate int dxGetSystemCall( sqlite3_vfs pVfs, string zName, long sqlite3_syscall_ptr );
        public delegate int dxInit( sqlite3 db, ref string zMessage, sqlite3_api_routines sar );
        public delegate void dxIter( PgHdr p );
        public delegate int dxLock( sqlite3_file File_ID, int locktype );
        public delegate void dxLog( object pLogArg, int i, string msg );
        public delegate void dxLogcallback( object pCallbackArg, int argc, string p2 );
        public delegate byte[] dxMalloc( int nSize );
        public delegate int[] dxMallocInt( int nSize );
        public delegate Mem dxMallocMem( Mem pMem );
        public delegate int dxMemInit( object o );
        public delegate void dxMemShutdown( object o );
        public delegate sqlite3_mutex dxMutexAlloc( int iNumber );
        public delegate int dxMutexEnd();
        public delegate void dxMutexEnter( sqlite3_mutex sm );
        public delegate void dxMutexFree( sqlite3_mutex sm );
        public delegate bool dxMutexHeld( sqlite3_mutex sm );
        public delegate int dxMutexInit();
        public delegate void dxMutexLeave( sqlite3_mutex sm );
        public delegate bool dxMutexNotheld( sqlite3_mutex sm );
        public delegate int dxMutexTry( sqlite3_mutex sm );
        public delegate int dxNextSystemCall( sqlite3_vfs pVfs, string zName, long sqlite3_syscall_ptr );
        public delegate int dxOpen( sqlite3_vfs vfs, string zName, sqlite3_file db, int flags, out int pOutFlags );
        public delegate void dxPC_Cachesize( PCache1 pCache, int nCachesize );
        public delegate PCache1 dxPC_Create( int szPage, bool bPurgeable );
        public delegate void dxPC_Destroy( ref PCache1 pCache );
        public delegate PgHdr dxPC_Fetch( PCache1 pCache, uint key, int createFlag );
        public delegate int dxPC_Init( object NotUsed );
        public delegate int dxPC_Pagecount( PCache1 pCache );
        public delegate void dxPC_Rekey( PCache1 pCache, PgHdr p2, uint oldKey, uint newKey );
        public delegate void dxPC_Shutdown( object NotUsed );
        public delegate void dxPC_Truncate( PCache1 pCache, uint iLimit );
        public delegate void dxPC_Unpin( PCache1 pCache, PgHdr p2, bool discard );
        public delegate void dxProfile( object pProfileArg, string msg, long time );
        public delegate int dxProgress( object pProgressArg );
        public delegate int dxRandomness( sqlite3_vfs vfs, int nByte, byte[] buffer );
        public delegate int dxRead( sqlite3_file File_ID, byte[] buffer, int amount, long offset );
        public delegate byte[] dxRealloc( byte[] pOld, int nSize );
        public delegate void dxReiniter( PgHdr dbPage );
        public delegate void dxRollbackCallback( object pRollbackArg );
        public delegate int dxRoundup( int nSize );
        public delegate int dxSectorSize( sqlite3_file File_ID );
        public delegate int dxSelectCallback( Walker W, Select S );
        public delegate int dxSetSystemCall( sqlite3_vfs pVfs, string zName, long sqlite3_syscall_ptr );
        public delegate void dxShmBarrier( sqlite3_file File_ID );
        public delegate int dxShmLock( sqlite3_file File_ID, int offset, int n, int flags );
        public delegate int dxShmMap( sqlite3_file File_ID, int iPg, int pgsz, int pInt, out object pvolatile );
        public delegate int dxShmUnmap( sqlite3_file File_ID, int deleteFlag );
        public delegate int dxSize( byte[] pArray );
        public delegate int dxSleep( sqlite3_vfs vfs, int microseconds );
        public delegate void dxStep( sqlite3_context ctx, int intValue, Mem[] value );
        public delegate int dxStress( object obj, PgHdr pPhHdr );
        public delegate int dxSync( sqlite3_file File_ID, int flags );
        public delegate void dxTrace( object pTraceArg, string msg );
        public delegate int dxTruncate( sqlite3_file File_ID, long size );
        public delegate int dxUnlock( sqlite3_file File_ID, int locktype );
        public delegate void dxUpdateCallback( object pUpdateArg, int b, string c, string d, long e );
        public delegate int dxWalCallback( object pWalArg, sqlite3 db, string zDb, int nEntry );
        public delegate int dxWrite( sqlite3_file File_ID, byte[] buffer, int amount, long offset );
        public delegate void dxalarmCallback( object pNotUsed, long iNotUsed, int size );

        /// <summary>
        /// These forms pass results back through out and ref parameters and take argument lists as
        /// Mem[] arrays. Every out parameter must be assigned on each return path, including
        /// failures.
        /// </summary>
        public delegate int smdxBestIndex( sqlite3_vtab pVTab, ref sqlite3_index_info pIndex );
        public delegate int smdxClose( ref sqlite3_vtab_cursor pCursor );
        public delegate int smdxColumn( sqlite3_vtab_cursor pCursor, sqlite3_context p2, int p3 );
        public delegate int smdxCreateConnect( sqlite3 db, object pAux, int argc, string[] constargv, out sqlite3_vtab ppVTab, out string pError );
        public delegate int smdxDestroy( ref object pVTab );
        public delegate int smdxDisconnect( ref object pVTab );
        public delegate int smdxEof( sqlite3_vtab_cursor pCursor );
        public delegate int smdxFilter( sqlite3_vtab_cursor pCursor, int idxNum, string idxStr, int argc, Mem[] argv );
        public delegate int smdxFindFunction( sqlite3_vtab pVtab, int nArg, string zName, ref dxFunc pxFunc, ref object ppArg );
        public delegate int smdxFunction( sqlite3_vtab pVTab );
        public delegate int smdxFunctionArg( sqlite3_vtab pVTab, int nArg );
        public delegate int smdxNext( sqlite3_vtab_cursor pCursor );
        public delegate int smdxOpen( sqlite3_vtab pVTab, out sqlite3_vtab_cursor ppCursor );
        public delegate int smdxRename( sqlite3_vtab pVtab, string zNew );
        public delegate int smdxRowid( sqlite3_vtab_cursor pCursor, out long pRowid );
        public delegate int smdxUpdate( sqlite3_vtab pVTab, int p1, Mem[] p2, out long p3 );

        public delegate void void_function();
    }
}
