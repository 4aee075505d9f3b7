/*
 * Gives callers one entry point for queries, stored procedures and model-specific procedure calls,
 * and each method passes the work to MySqlHelper only when Config.ServerDbType is MySql. For
 * SqlServer or any other type, nothing runs and the method returns its starting value: an empty
 * DataTable or DataSet, -1 from ExecuteProcedure, or 0 from the others. Each method locks its own
 * private object. Calls to the same method therefore run one at a time, while calls to different
 * methods can run at the same time.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static RalleLor.DataSynchronization.ConfigHelper;

namespace RalleLor.DataSynchronization
{
    public class DBLogic
    {
        #region Queries and procedures
        /// <summary>
        /// Each lock guards just one method, so this does not order work across different methods.
        /// </summary>
        private static object queryLock = new Object();
        private static object procedureQueryLock = new Object();
        private static object procedureLock = new Object();
        private static object iuQueryLock = new Object();

        public static DataTable GetDataTableByQuery(string query, String ConnectionString)
        {
            DataTable dtresult = new DataTable();
            lock (queryLock)
            {
                // The engine is chosen from the global ServerDbType, not from the connection
                // string, so a MySql setting sends even a local connection string to MySqlHelper.
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        dtresult = MySqlHelper.GetDataTableByQuery(query, ConnectionString);
                        break;
                    default:
                        break;
                }
            }
            // Callers cannot tell an empty result from an unsupported engine, because both return
            // an empty DataTable.
            return dtresult;
        }

        /// <summary>
        /// No connection string is passed here, so MySqlHelper must find the connection itself;
        /// type is passed through unchanged.
        /// </summary>
        public static DataSet GetDataTableByProcedure(Dictionary<string, string> prams, string ProcedureName,int type=0)
        {
            DataSet dtresult = new DataSet();
            lock (procedureQueryLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        dtresult = MySqlHelper.GetDataTableByProcedure(prams, ProcedureName,type);
                        break;
                    default:
                        break;
                }
            }
            return dtresult;
        }
        public static int ExecuteProcedure(Dictionary<string, string> prams, string ProcedureName, string ConnectionString,int type=0)
        {
            // -1 stays the result when the engine is not MySql, unlike the 0 that the other
            // int-returning methods start with.
            int result = -1;
            lock (procedureLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        result = MySqlHelper.ExecuteProcedure(prams, ProcedureName, ConnectionString, type);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        public static int ExecuteIUQuery(string Query, string ConnectionString)
        {
            // 0 is returned for an unsupported engine, the same value as a statement that affected
            // no rows.
            int result = 0;
            lock (iuQueryLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        result = MySqlHelper.ExecuteIUQuery(Query, ConnectionString);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        #endregion  // Queries and procedures
        #region Sql Query execution
        /// <summary>
        /// plazaLock, subClassLock and shiftLock each guard one model-specific procedure call, so
        /// these calls can overlap with each other and with the query methods above.
        /// </summary>
        private static object plazaLock = new Object();

        /// <summary>
        /// The Plaza object goes to MySqlHelper as it is; how its fields become procedure
        /// parameters is decided there.
        /// </summary>
        public static int ExecuteProcedure_Plaza(Model.Plaza plazas, string ProcedureName, string ConnectionString,int type=0)
        {
            int result = 0;
            lock (plazaLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        result = MySqlHelper.ExecuteProcedure_Plaza(plazas, ProcedureName, ConnectionString,type);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        #endregion  // Sql Query execution

        #region Sql Query execution
        private static object subClassLock = new Object();

        /// <summary>
        /// Works like ExecuteProcedure_Plaza but takes an MClassSub and uses its own lock.
        /// </summary>
        public static int ExecuteProcedure_SubClass(Model.MClassSub classSub, string ProcedureName, string ConnectionString,int type=0)
        {
            int result = 0;
            lock (subClassLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        result = MySqlHelper.ExecuteProcedure_SubClass(classSub, ProcedureName, ConnectionString,type);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        #endregion  // Sql Query execution

        #region Shift I U
        private static object shiftLock = new Object();

        /// <summary>
        /// Works like the other model-specific calls, with an MOperationShift under shiftLock, and
        /// returns 0 for any engine other than MySql.
        /// </summary>
        public static int ExecuteProcedure_Shift(Model.MOperationShift shift, string ProcedureName, string ConnectionString,int type=0)
        {
            int result = 0;
            lock (shiftLock)
            {
                switch (Config.ServerDbType)
                {
                    case DbConnectionType.SqlServer:
                        break;
                    case DbConnectionType.MySql:
                        result = MySqlHelper.ExecuteProcedure_Shift(shift, ProcedureName, ConnectionString, type);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        #endregion  // Shift I U
    }
}
