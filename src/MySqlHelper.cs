/*
 * Static ADO.NET helpers over MySqlConnector that run text queries, stored procedures and bulk
 * inserts against MySQL. Each method opens its own connection inside a using block, so nothing is
 * shared between calls and each connection is disposed even when the command throws. Failures are
 * not rethrown: they go to ConfigHelper.WriteLog and the method returns a neutral value (an empty
 * table or DataSet, 0 or false), so such a result can mean either no data or a failure. The three
 * entity procedures copy the fields of a Plaza, MClassSub or MOperationShift into named
 * parameters, while BulkDataInsert streams a whole DataTable into a table.
 */
using MySqlConnector;
using Newtonsoft.Json;
using RalleLor.DataSynchronization.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace RalleLor.DataSynchronization
{
    public class MySqlHelper
    {
        /// <summary>
        /// Runs caller-built SQL text and returns the result rows in a new DataTable. The adapter's
        /// Fill opens and closes the connection itself, which is why no explicit Open appears. Any
        /// values must already be inside the query string.
        /// </summary>
        public static DataTable GetDataTableByQuery(string query, string ConnectionString)
        {
            DataTable dt = new DataTable();
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("GetDataTableByQuery(), Err=" + ex.Message, false);
            }
            // After a logged failure the table is returned as it stands; it is empty when the
            // failure comes before any row is read.
            return dt;
        }

        /// <summary>
        /// Turns a DataTable into an array with one element per row, each element itself an
        /// object[] of that row's values in column order. For example, 2 rows by 3 columns gives
        /// objs.Length 2, and objs[1] holds an object[3]. Database nulls come through as
        /// DBNull.Value, an empty table gives an empty array, and a null table throws because
        /// dt.Rows is read first.
        /// </summary>
        public static object[] ConvertList(DataTable dt)
        {
            DataRowCollection drc = dt.Rows;
            int rows = drc.Count, cols = dt.Columns.Count;
            object[] objs = new object[rows];

            for (int j = 0; j < rows; j++)
            {
                object[] tmp = new object[cols];
                DataRow dr = drc[j];
                for (int i = 0; i < cols; i++)
                    tmp[i] = dr[i];
                objs[j] = tmp;
            }
            return objs;
        }

        /// <summary>
        /// Calls a stored procedure and returns all of its result sets in a DataSet, one table per
        /// result set (Table, Table1 and so on). Every value is bound as a string. A null or empty
        /// dictionary calls the procedure with no parameters.
        /// </summary>
        public static DataSet GetDataTableByProcedure(Dictionary<string, string> prams, string ProcedureName, int type = 0)
        {
            DataSet myDS = new DataSet();
            try
            {
                // Unlike the other helpers, this one takes no connection string from the caller;
                // it reads ConfigHelper.Config.ServerConString as stored.
                using (MySqlConnection con = new MySqlConnection(ConfigHelper.Config.ServerConString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(ProcedureName, con))
                    {
                        // StoredProcedure makes ProcedureName the name of a routine rather than
                        // SQL text.
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (prams != null && prams.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> item in prams)
                            {
                                // Dictionary keys are used unchanged as parameter names, in the
                                // dictionary's enumeration order.
                                cmd.Parameters.AddWithValue(item.Key, item.Value);
                            }
                        }
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            da.Fill(myDS);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("GetDataTableByProcedure(), Err=" + ex.Message, false);
            }
            return myDS;
        }

        /// <summary>
        /// Runs a stored procedure through ExecuteNonQuery and returns the affected-row count the
        /// server reports. ExecuteNonQuery, unlike a data adapter, needs an open connection, hence
        /// the explicit Open. The method returns 0 both when nothing changed and when the call
        /// failed.
        /// </summary>
        public static int ExecuteProcedure(Dictionary<string, string> prams, string ProcedureName, string ConnectionString, int type = 0)
        {
            int ret = 0;
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(ProcedureName, con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (prams != null && prams.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> item in prams)
                            {
                                cmd.Parameters.AddWithValue(item.Key, item.Value);
                            }
                        }
                        if (con.State == ConnectionState.Closed)
                            con.Open();

                        ret = cmd.ExecuteNonQuery();
                        // The using block also closes the connection, including when
                        // ExecuteNonQuery throws; this Close runs only on success.
                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("ExecuteProcedure(), Err=" + ex.Message, false);
            }
            return ret;
        }

        /// <summary>
        /// Executes caller-built SQL text with ExecuteNonQuery and returns the affected-row count,
        /// or 0 after a logged failure. The text is sent as given with no parameters, so every
        /// value must already be embedded in Query.
        /// </summary>
        public static int ExecuteIUQuery(string Query, string ConnectionString)
        {
            int ret = 0;
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(Query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        if (con.State == ConnectionState.Closed)
                            con.Open();

                        ret = cmd.ExecuteNonQuery();

                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("ExecuteIUQuery(), Err=" + ex.Message, false);
            }
            return ret;
        }
        /// <summary>
        /// Passes one Plaza record to a stored procedure, binding each of its properties to a
        /// parameter of the same name with no prefix. A null plazas calls the procedure with no
        /// parameters. The result is the affected-row count, or 0 after a logged error.
        /// </summary>
        public static int ExecuteProcedure_Plaza(Plaza plazas, string ProcedureName, string ConnectionString, int type = 0)
        {
            int ret = 0;
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(ProcedureName, con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (plazas != null)
                        {
                            // AddWithValue infers each parameter's MySQL type from the value's
                            // .NET type, so changing a model property's type changes what the
                            // procedure receives.
                            cmd.Parameters.AddWithValue("PlazaID", plazas.PlazaID);
                            cmd.Parameters.AddWithValue("ProjectID", plazas.ProjectID);
                            cmd.Parameters.AddWithValue("PlazaCode", plazas.PlazaCode);
                            cmd.Parameters.AddWithValue("Description", plazas.Description);
                            cmd.Parameters.AddWithValue("ShortDescription", plazas.ShortDescription);
                            cmd.Parameters.AddWithValue("PlazaName", plazas.PlazaName);
                            cmd.Parameters.AddWithValue("FromDist", plazas.FromDist);
                            cmd.Parameters.AddWithValue("ToDist", plazas.ToDist);
                            cmd.Parameters.AddWithValue("PlazaAddress", plazas.PlazaAddress);
                            cmd.Parameters.AddWithValue("ServerIPAddress", plazas.ServerIPAddress);
                            cmd.Parameters.AddWithValue("Address", plazas.Address);
                            cmd.Parameters.AddWithValue("Phone", plazas.Phone);
                            cmd.Parameters.AddWithValue("TotalLanes", plazas.TotalLanes);
                            cmd.Parameters.AddWithValue("TotalUPLanes", plazas.TotalUPLanes);
                            cmd.Parameters.AddWithValue("TotalDownLanes", plazas.TotalDownLanes);
                            cmd.Parameters.AddWithValue("Latitude", plazas.Latitude);
                            cmd.Parameters.AddWithValue("Longitude", plazas.Longitude);
                            cmd.Parameters.AddWithValue("GeoCode", plazas.GeoCode);
                            cmd.Parameters.AddWithValue("AgencyCode", plazas.AgencyCode);
                            cmd.Parameters.AddWithValue("PlazaLoc", plazas.PlazaLoc);
                            cmd.Parameters.AddWithValue("IsVartual", plazas.IsVartual);
                            cmd.Parameters.AddWithValue("IsSource", plazas.IsSource);
                            cmd.Parameters.AddWithValue("PlazaType", plazas.PlazaType);
                            cmd.Parameters.AddWithValue("PlazaUnder", plazas.PlazaUnder);
                            cmd.Parameters.AddWithValue("PlazaChaniesNo", plazas.PlazaChaniesNo);
                            cmd.Parameters.AddWithValue("PlazaOwner", plazas.PlazaOwner);
                            cmd.Parameters.AddWithValue("OSIID", plazas.OSIID);
                            cmd.Parameters.AddWithValue("SIPCBPosition", plazas.SIPCBPosition);
                            cmd.Parameters.AddWithValue("OSIPlazaID", plazas.OSIPlazaID);
                            cmd.Parameters.AddWithValue("PlazaOrder", plazas.PlazaOrder);
                            cmd.Parameters.AddWithValue("Distance", plazas.Distance);
                            cmd.Parameters.AddWithValue("PlazaDirection", plazas.PlazaDirection);
                            cmd.Parameters.AddWithValue("PlazaAPIPath", plazas.PlazaAPIPath);
                            cmd.Parameters.AddWithValue("ReceiptLogo", plazas.ReceiptLogo);
                            cmd.Parameters.AddWithValue("CPlazaID", plazas.CPlazaID);
                            cmd.Parameters.AddWithValue("Active", plazas.Active);
                            cmd.Parameters.AddWithValue("AddedBy", plazas.AddedBy);
                            cmd.Parameters.AddWithValue("AddedDate", plazas.AddedDate);
                            cmd.Parameters.AddWithValue("isApproved", plazas.isApproved);
                            cmd.Parameters.AddWithValue("ApprovedDate", plazas.ApprovedDate);
                            cmd.Parameters.AddWithValue("ApprovedBy", plazas.ApprovedBy);
                            cmd.Parameters.AddWithValue("ModifyBy", plazas.ModifyBy);
                            cmd.Parameters.AddWithValue("ModifyDate", plazas.ModifyDate);
                        }
                        if (con.State == ConnectionState.Closed)
                            con.Open();

                        ret = cmd.ExecuteNonQuery();
                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("ExecuteProcedure_Plaza(), Err=" + ex.Message, false);
            }
            return ret;
        }
        /// <summary>
        /// Follows the same pattern as the Plaza procedure for an MClassSub: its fields go into
        /// same-named parameters, a null classSub sends none, and the method returns the
        /// affected-row count or 0 after a logged error.
        /// </summary>
        public static int ExecuteProcedure_SubClass(MClassSub classSub, string ProcedureName, string ConnectionString, int type = 0)
        {
            int ret = 0;
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(ProcedureName, con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (classSub != null)
                        {
                            cmd.Parameters.AddWithValue("SubClassID", classSub.SubClassID);
                            cmd.Parameters.AddWithValue("ClassID", classSub.ClassID);
                            cmd.Parameters.AddWithValue("Description", classSub.Description);
                            cmd.Parameters.AddWithValue("ShortDescription", classSub.ShortDescription);
                            cmd.Parameters.AddWithValue("MaxWeight", classSub.MaxWeight);
                            cmd.Parameters.AddWithValue("ImageName", classSub.ImageName);
                            cmd.Parameters.AddWithValue("IsOverloaded", classSub.IsOverloaded);
                            cmd.Parameters.AddWithValue("VehicleHeight", classSub.VehicleHeight);
                            cmd.Parameters.AddWithValue("VehicleAxle", classSub.VehicleAxle);
                            cmd.Parameters.AddWithValue("SubClassOrder", classSub.SubClassOrder);
                            cmd.Parameters.AddWithValue("Active", classSub.Active);
                            cmd.Parameters.AddWithValue("AddedBy", classSub.AddedBy);
                            cmd.Parameters.AddWithValue("AddedDate", classSub.AddedDate);
                            cmd.Parameters.AddWithValue("isApproved", classSub.isApproved);
                            cmd.Parameters.AddWithValue("ApprovedDate", classSub.ApprovedDate);
                            cmd.Parameters.AddWithValue("ApprovedBy", classSub.ApprovedBy);
                            cmd.Parameters.AddWithValue("ModifyBy", classSub.ModifyBy);
                            cmd.Parameters.AddWithValue("ModifyDate", classSub.ModifyDate);
                            cmd.Parameters.AddWithValue("ShortcutKey", classSub.ShortcutKey);
                            cmd.Parameters.AddWithValue("IsExempted", classSub.IsExempted);
                            cmd.Parameters.AddWithValue("NextOverloadClassID", classSub.NextOverloadClassID);
                            cmd.Parameters.AddWithValue("IsfareRequired", classSub.IsfareRequired);
                        }
                        // The connection opens only after all parameters are attached, so an
                        // exception while reading the model's properties happens before any
                        // connection is opened.
                        if (con.State == ConnectionState.Closed)
                            con.Open();

                        ret = cmd.ExecuteNonQuery();
                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("ExecuteProcedure_SubClass(), Err=" + ex.Message, false);
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern for an MOperationShift; ShiftsStartTime and ShiftsEndTime are
        /// bound with whatever .NET type the model gives them, and the procedure sees the type
        /// AddWithValue infers from it.
        /// </summary>
        public static int ExecuteProcedure_Shift(MOperationShift shift, string ProcedureName, string ConnectionString, int type = 0)
        {
            int ret = 0;
            try
            {
                using (MySqlConnection con = new MySqlConnection(ConnectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand(ProcedureName, con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        if (shift != null)
                        {
                            cmd.Parameters.AddWithValue("ShiftID", shift.ShiftID);
                            cmd.Parameters.AddWithValue("ShiftsType", shift.ShiftsType);
                            cmd.Parameters.AddWithValue("ShiftsStartTime", shift.ShiftsStartTime);
                            cmd.Parameters.AddWithValue("ShiftsEndTime", shift.ShiftsEndTime);
                            cmd.Parameters.AddWithValue("ShiftsDescription", shift.ShiftsDescription);
                            cmd.Parameters.AddWithValue("Active", shift.Active);
                            cmd.Parameters.AddWithValue("AddedBy", shift.AddedBy);
                            cmd.Parameters.AddWithValue("AddedDate", shift.AddedDate);
                            cmd.Parameters.AddWithValue("isApproved", shift.isApproved);
                            cmd.Parameters.AddWithValue("ApprovedDate", shift.ApprovedDate);
                            cmd.Parameters.AddWithValue("ApprovedBy", shift.ApprovedBy);
                            cmd.Parameters.AddWithValue("ModifyBy", shift.ModifyBy);
                            cmd.Parameters.AddWithValue("ModifyDate", shift.ModifyDate);
                        }
                        if (con.State == ConnectionState.Closed)
                            con.Open();

                        ret = cmd.ExecuteNonQuery();
                        if (con.State == ConnectionState.Open)
                            con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("ExecuteProcedure_Shift(), Err=" + ex.Message, false);
            }
            return ret;
        }

        /// <summary>
        /// Copies all rows of dataTable into a MySQL table with MySqlBulkCopy and returns true once
        /// the write completes. MySqlBulkCopy loads through LOAD DATA LOCAL INFILE, which is why
        /// AllowLoadLocalInfile is appended to the connection string; the server must also permit
        /// local infile. The name posusersaccount is redirected to laneposaccountr, and every other
        /// name is used unchanged.
        /// </summary>
        public static async Task<bool> BulkDataInsert(DataTable dataTable, string ConnectionString, string tableName)
        {
            bool IsSuccess = false;
            try
            {
                using (MySqlConnection connection = new MySqlConnection(ConnectionString + ";AllowLoadLocalInfile = True"))
                {
                    await connection.OpenAsync();
                    var bulkCopy = new MySqlBulkCopy(connection)
                    {
                        DestinationTableName = (tableName == "posusersaccount" ? "laneposaccountr" : tableName)
                    };
                    // With no column mappings set, DataTable columns go to destination columns by
                    // position, so their order must match the table's.
                    await bulkCopy.WriteToServerAsync(dataTable);
                    IsSuccess = true;
                    // Rows are cleared from the caller's table only after a successful write,
                    // while its columns are kept. After a failure, the rows remain in the table.
                    dataTable.Clear();
                }
            }
            catch (Exception ex)
            {
                // IsSuccess is already true before Clear runs, so an exception thrown by Clear
                // alone still returns true.
                ConfigHelper.WriteLog("InitBulkInert(), Err=" + ex.Message, false);
            }
            return IsSuccess;
        }
    }
}
