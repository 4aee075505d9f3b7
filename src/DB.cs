/*
 * Builds NHibernate session factories for either a lane-side local database or the central server
 * database, and hands out sessions from them. The constructor reads the shared ConfigHelper
 * settings to pick SQL Server or MySQL and to fill a connection string template. It builds only
 * the factory that matches its IsServer flag and leaves the other null. Build failures are logged
 * rather than thrown, so a constructed DB may hold no usable factory at all.
 */
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using RalleLor.DataSynchronization.Model;
using System;

namespace RalleLor.DataSynchronization
{
    public class DB
    {
        /// <summary>
        /// Set only when IsServer is false and the local database type is SqlServer or MySql and
        /// the build succeeds; otherwise it stays null.
        /// </summary>
        private readonly ISessionFactory localDbSession;
        /// <summary>
        /// Set only when IsServer is true and the server factory builds; null after a failure or
        /// for an unlisted ServerDbType.
        /// </summary>
        private readonly ISessionFactory serverDbSession;
        public DB(string DataSource, string Database, bool IsServer)
        {
            try
            {
                if (IsServer.Equals(false))
                {
                    // The local template takes four values: {0} data source, {1} database, {2}
                    // user, {3} password. A sync type of "2" selects the admin credentials, and
                    // any other value selects the lane credentials.
                    var ConnectionString = string.Format(ConfigHelper.Config.LocalConString, DataSource, Database, 
                       (ConfigHelper.Config.IsDataSynchType.Equals("2") ? "sync_admin" : "lane_app"), 
                       (ConfigHelper.Config.IsDataSynchType.Equals("2") ? "<DB_ADMIN_PASSWORD>" : "<DB_LANE_PASSWORD>"));
                    switch (ConfigHelper.Config.LocalDbType)
                    {
                        case ConfigHelper.DbConnectionType.SqlServer:
                            try
                            {
                                // ShowSql echoes generated SQL to the console, and
                                // SchemaExport.Create(false, false) neither prints nor executes
                                // the schema script, so existing tables are left untouched.
                                localDbSession
                                    = Fluently.Configure()
                                        .Database(MsSqlConfiguration.MsSql2012.ConnectionString(ConnectionString).ShowSql())
                                        .Mappings(m => m.FluentMappings.AddFromAssemblyOf<MClassSub>())
                                        .ExposeConfiguration(cfg => new NHibernate.Tool.hbm2ddl.SchemaExport(cfg).Create(false, false))
                                        .BuildSessionFactory();
                            }
                            catch (Exception ex)
                            {
                                ConfigHelper.WriteLog("(Lane)SqlServer-DB(" + DataSource + ", " + Database + ", " + IsServer.ToString() + ") = " + ex.Message, false);
                            }
                            break;
                        case ConfigHelper.DbConnectionType.MySql:
                            try
                            {
                                // The MySQL path maps the fluent mappings of the executing
                                // assembly and does not echo SQL.
                                localDbSession
                                   = Fluently.Configure()
                                       .Database(MySQLConfiguration.Standard.ConnectionString(ConnectionString))
                                       .Mappings(m => m.FluentMappings.AddFromAssembly(System.Reflection.Assembly.GetExecutingAssembly()))
                                       .BuildSessionFactory();
                            }
                            catch (Exception ex)
                            {
                                ConfigHelper.WriteLog("(Lane)MySql-DB(" + DataSource + ", " + Database + ", " + IsServer.ToString() + ") = " + ex.Message, false);
                            }
                            break;
                    }
                }
                else
                {
                     // The server template takes only {0} user and {1} password; DataSource and
                     // Database go unused here except in the log messages.
                     var ConnectionString = string.Format(ConfigHelper.Config.ServerConString, "sync_admin", "<DB_ADMIN_PASSWORD>");
                    switch (ConfigHelper.Config.ServerDbType)
                    {
                        case ConfigHelper.DbConnectionType.SqlServer:
                            try
                            {
                                serverDbSession
                                       = Fluently.Configure()
                                           .Database(MsSqlConfiguration.MsSql2012.ConnectionString(ConnectionString).ShowSql())
                                           .Mappings(m => m.FluentMappings.AddFromAssemblyOf<MClassSub>())
                                           .ExposeConfiguration(cfg => new NHibernate.Tool.hbm2ddl.SchemaExport(cfg).Create(false, false))
                                           .BuildSessionFactory();
                            }
                            catch (Exception ex)
                            {
                                ConfigHelper.Config.IsServerConnected = false;
                                ConfigHelper.WriteLog("(Server)SqlServer-DB(" + DataSource + ", " + Database + ", " + IsServer.ToString() + ") = " + ex.Message, false);
                            }
                            break;
                        case ConfigHelper.DbConnectionType.MySql:
                            try
                            {
                                serverDbSession
                                       = Fluently.Configure()
                                           .Database(MySQLConfiguration.Standard.ConnectionString(ConnectionString))
                                           .Mappings(m => m.FluentMappings.AddFromAssembly(System.Reflection.Assembly.GetExecutingAssembly()))
                                           .BuildSessionFactory();
                                // IsServerConnected becomes true only here, after a MySQL server
                                // factory builds; both server failure paths set it false.
                                ConfigHelper.Config.IsServerConnected = true;
                            }
                            catch (Exception ex)
                            {
                                ConfigHelper.Config.IsServerConnected = false;
                                ConfigHelper.WriteLog("MySql-DB(" + DataSource + ", " + Database + ", " + IsServer.ToString() + ") = " + ex.Message, false);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors raised outside the per-database blocks, such as a FormatException
                // when a template has more placeholders than supplied values.
                ConfigHelper.WriteLog("Failed in helper connection. Error: " + ex.Message, false);
            }
        }
        /// <summary>
        /// Opens a new session from the factory chosen by isLocalDb. Only one factory is built per
        /// instance, so the flag must match the constructor: true for IsServer false, false for
        /// IsServer true. The caller owns the returned session.
        /// </summary>
        public ISession GetCurrentSession(bool isLocalDb)
        {
            if (isLocalDb)
            {
                return localDbSession.OpenSession();
            }
            else
            {
                return serverDbSession.OpenSession();
            }
        }
        public void CloseSessionFactory()
        {
            // The null checks cover the factory that was never built and any factory whose build
            // failed.
            if (localDbSession != null)
            {
                localDbSession.Close();
            }
            if (serverDbSession != null)
            {
                serverDbSession.Close();
            }
        }
        /// <summary>
        /// Defaults to the local factory, so an instance built with IsServer true must pass false.
        /// </summary>
        public ISession OpenSession(bool isLocalDb = true)
        {
            ISession session = GetCurrentSession(isLocalDb);
            return session;
        }
    }
}
