/*
 * Implements the connector for PostgreSQL on Npgsql, with an optional background keep-alive that
 * sends SELECT 1 on the same connection while the connector is idle. For a query, BuildCommand
 * creates the current command m_cmd and stops the keep-alive unless a transaction is open. A
 * Select_to_* or ExecuteNonQuery_m_cmd step then raises PreExecute, which tests the connection and
 * reopens it if needed, and ExecutedDataReady, which restarts the keep-alive outside a
 * transaction. BeginTransaction stops the keep-alive through BeginTransactionEvent, and Commit or
 * Rollback restart it, so the worker and user commands take turns on the connection. List
 * parameter values are expanded into numbered parameters, and the SQL text is rewritten to match.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DatabaseCOM
{
    public class cNpgsqlConnector : cDBConnector, IDisposable
    {
        /// <summary>
        /// Number of close-and-open attempts that ReconnectWhenIsBroken makes before it gives up
        /// and throws.
        /// </summary>
        public const int TRY_RECONNECT_MAX_TRY_CNT = 5;

        /// <summary>
        /// Fixed at construction; when false, every keep-alive method returns at once and no worker
        /// is ever created.
        /// </summary>
        private bool UseKeepAlive;
        /// <summary>
        /// Set by BeginTransaction and passed to every command built afterwards, including the
        /// keep-alive probe.
        /// </summary>
        private NpgsqlTransaction m_transaction;
        private NpgsqlConnection m_connection;
        private bool m_bDisposed;
        /// <summary>
        /// The single current command; each BuildCommand replaces it, and the parameter, cancel and
        /// execute methods all act on it.
        /// </summary>
        private NpgsqlCommand m_cmd;
        /// <summary>
        /// Created on each open when keep-alive is on and set back to null on close; it is
        /// suspended and resumed around commands.
        /// </summary>
        BackgroundWorker backgroundWorkerSendKeepAlive;
        /// <summary>
        /// Holds the SQL exactly as given to a public execute method, before any list-parameter
        /// rewrite of the command text.
        /// </summary>
        private string sLastSQL;

        /// <summary>
        /// Opens the connection and handles its own <see cref="cDBConnector.PreExecute"/>,
        /// <see cref="cDBConnector.ExecutedDataReady"/> and <see cref="cDBConnector.BeginTransactionEvent"/> events,
        /// so that a broken connection is reestablished and the keep alive is suspended and resumed
        /// even when the application does not handle these events.
        /// </summary>
        /// <param name="sConnectionString"></param>
        /// <param name="bKeepAlive"></param>
        public cNpgsqlConnector(string sConnectionString, bool bKeepAlive = false) : base(sConnectionString)
        {
            // The connection is opened before the three handlers are attached, so this first open
            // does not pass through them; with keep-alive on, the worker starts here.
            try
            {
                UseKeepAlive = bKeepAlive;
                m_connection = new NpgsqlConnection(sConnectionString);
                if (m_connection.State == ConnectionState.Closed)
                {
                    this.OpenConnection();
                }
                this.ExecutedDataReady += CNpgsqlConnector_ExecutedDataReady;
                this.BeginTransactionEvent += CNpgsqlConnector_BeginTransactionEvent;
                this.PreExecute += CNpgsqlConnector_PreExecute;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Probes with its own SELECT 1 even when the state reads Open, because the state alone
        /// need not reflect a break on the server side, and any failure of the probe counts as
        /// broken. Example: with five tries, an open that fails five times in a row ends in the
        /// exception below, while a success on the third try leaves the loop there.
        /// </summary>
        private void ReconnectWhenIsBroken()
        {
            bool isBroken = false;
            if (m_connection == null)
            {
                isBroken = true;
            }
            else if (m_connection.State != ConnectionState.Open)
            {
                isBroken = true;
            }
            else
            {
                try
                {
                    NpgsqlCommand checkCmd = new NpgsqlCommand("SELECT 1", m_connection);
                    checkCmd.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    isBroken = true;
                }
            }
            // if broken, reconnect 
            if (isBroken == false)
            {
                return;
            }

            int j = 0;
            bool isReconnect = false;
            for (; j < TRY_RECONNECT_MAX_TRY_CNT; j++)
            {
                try
                {
                    // Closing first lets Open be called again on the same connection object; an
                    // error here is ignored because the open below decides the outcome.
                    this.CloseConnection();
                }
                catch (Exception) {
                    //由於 this.CloseConnection() return 正常的資料庫 status.
                }

                try
                {
                    this.OpenConnection();
                    isReconnect = true;
                }
                catch (Exception)
                {
                    // A failed open moves on to the next try and leaves isReconnect false.
                    continue;
                }

                break;
            }
            if (isReconnect == false)
            {
                // throw exception to avoid the wrong reuslt occured.
                throw new Exception("The database connection is closed or broken. It is fail to reestablish the connection.");
            }
            // The worker started by the open is stopped again; it resumes after the command.
            this.SuspendKeepAlive();
        }

        /// <summary>
        /// Runs before every Select_to_* and non-query step, so each of them first passes the
        /// connection check and reconnect.
        /// </summary>
        private void CNpgsqlConnector_PreExecute(object sender, string sql)
        {
            ReconnectWhenIsBroken();
        }

        /// <summary>
        /// Suspending first means the worker is stopped before the connection is tested or reopened
        /// for the transaction.
        /// </summary>
        private void CNpgsqlConnector_BeginTransactionEvent(object sender)
        {
            this.SuspendKeepAlive();
            ReconnectWhenIsBroken();
        }

        /// <summary>
        /// Inside a transaction the keep-alive stays stopped until Commit or Rollback restarts it.
        /// </summary>
        private void CNpgsqlConnector_ExecutedDataReady(object sender)
        {
            if (this.InTransaction == false)
            {
                this.ResumeKeepAlive();
            }
        }

        /// <summary>
        /// From the finalizer only the disposed flag is set, because Dispose(false) skips closing
        /// and disposing the Npgsql objects.
        /// </summary>
        ~cNpgsqlConnector()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// The worker is stopped before the connection closes, so it is not left probing a closed
        /// connection.
        /// </summary>
        public override void CloseConnection()
        {
            this.CloseKeepAlive();
            m_connection.Close();
        }

        /// <summary>
        /// Every successful open starts a fresh keep-alive worker when keep-alive is on, which is
        /// why a reopen in the middle of a command must suspend it again.
        /// </summary>
        public override void OpenConnection()
        {
            m_connection.Open();
            this.SetKeepAlive();
        }

        /// <summary>
        /// 
        /// <para>Close the Keep Connection Alive thread if it is set.</para>
        /// <para>Call this function since there are any case that
        /// there are two thread, one is user thread and another one is Keep Alive thread,
        /// modifying the database and both of thread is not dead but just sleeping at that time. </para>
        /// <para>This situation will happend if <see cref="cNpgsqlConnector"/> is instanced and with a open connection,
        /// then you kill the thread instancing the object for some possible reason was decided in software architecure design.
        /// Thus,there are maybe few thread to active when app is closing.</para>
        /// 
        /// </summary>
        private void CloseKeepAlive(bool bCalledFromDestructor = false)
        {
            if (UseKeepAlive == false)
            {
                return;
            }
            // Suspending waits for the running loop to end before the reference is dropped, so a
            // later SetKeepAlive builds a new worker.
            if (backgroundWorkerSendKeepAlive != null)
            {
                this.SuspendKeepAlive();
                backgroundWorkerSendKeepAlive = null;
            }
        }

        private void SetKeepAlive()
        {
            if (UseKeepAlive == false)
            {
                return;
            }
            // Closing any existing worker first keeps at most one worker per connector, and it
            // leaves the field null so the check below always creates a new one.
            this.CloseKeepAlive();
            if (backgroundWorkerSendKeepAlive == null)
            {
                backgroundWorkerSendKeepAlive = new BackgroundWorker();
                backgroundWorkerSendKeepAlive.WorkerSupportsCancellation = true;
                backgroundWorkerSendKeepAlive.DoWork += new DoWorkEventHandler(
                    backgroundWorkerSendKeepAlive_DoWork);
                backgroundWorkerSendKeepAlive.RunWorkerAsync();
            }
        }

        /// <summary>
        /// True from BeginTransaction to the end of Commit or Rollback; while set, building
        /// commands and finishing queries leave the keep-alive alone.
        /// </summary>
        private bool InTransaction { get; set; }
        /// <summary>
        /// Sends one SELECT 1 inside the current transaction, if any, and swallows every exception,
        /// so a broken connection shows up only when the next user command checks it.
        /// </summary>
        private void FireKeepAlive()
        {
            try
            {
                var npgsqlCommand = new NpgsqlCommand("SELECT 1", m_connection, m_transaction);
                npgsqlCommand.ExecuteNonQuery();
            }
            catch (NpgsqlException) { }
            catch (UnrecognisedPglException) { }
            catch (Exception) { }            
        }

        /// <summary>
        /// Runs on a thread-pool thread and sends a probe roughly every 10 ms until CancelAsync
        /// sets CancellationPending. Cancellation is seen only between probes, so a probe already
        /// in progress finishes first.
        /// </summary>
        private void backgroundWorkerSendKeepAlive_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (worker.CancellationPending == false)
            {
                System.Threading.Thread.Sleep(10);
                try
                {
                    this.FireKeepAlive();
                }
                // if connection has problem, exception maybe happen.
                catch (NpgsqlException) { }
                catch (UnrecognisedPglException) { }
                catch (Exception) {       }
            }
        }

        /// <summary>
        /// Follows the usual dispose pattern: finalization is suppressed because the managed
        /// objects have already been released here.
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_bDisposed makes repeat calls do nothing. An open connection is closed through
        /// CloseConnection, so the keep-alive worker is stopped before the connection is disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_bDisposed)
            {
                if (disposing)
                {
                    if (m_connection != null)
                    {
                        if (m_connection.State == ConnectionState.Open)
                        {
                            this.CloseConnection();
                        }
                        m_connection.Dispose();
                    }
                    if (m_transaction != null)
                    {
                        m_transaction.Dispose();
                    }
                    if (m_cmd != null)
                    {
                        m_cmd.Dispose();
                    }
                }
                m_bDisposed = true;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the worker loop has fully ended, or returns at once when
        /// there is no worker.
        /// </summary>
        private void SuspendKeepAlive()
        {
            if (UseKeepAlive == false || backgroundWorkerSendKeepAlive == null)
            {
                return;
            }
            backgroundWorkerSendKeepAlive.CancelAsync();
            // sleep until cancel handle.
            while (backgroundWorkerSendKeepAlive.IsBusy == true)
            {
                System.Threading.Thread.Sleep(1);
                PumpDispatcher();
            }

        }

        // Kept apart so that WPF is loaded only when the keep-alive runs: this method is compiled
        // on its first call, and Mono, which has no WPF, never reaches it.
        private static void PumpDispatcher()
        {
            // A synchronous Invoke of an empty action at Background priority returns only after
            // the dispatcher has handled the higher-priority work queued ahead of it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }

        /// <summary>
        /// Restarts the same worker with the same DoWork handler. RunWorkerAsync throws if the
        /// worker is still busy, so this relies on an earlier SuspendKeepAlive having stopped it.
        /// </summary>
        private void ResumeKeepAlive()
        {
            if (UseKeepAlive == false)
            {
                return;
            }
            backgroundWorkerSendKeepAlive.RunWorkerAsync();
        }

        public override void BeginTransaction()
        {
            // Raising the event first stops the keep-alive and reconnects if needed, so the
            // transaction begins on a live connection with no probe running.
            this.OnBeginTransaction();
            this.InTransaction = true;
            try
            {
                m_transaction = m_connection.BeginTransaction();
            }
            catch (NpgsqlException)
            {
                // On failure the flag is cleared and the keep-alive is restarted, undoing the
                // suspend done by the event.
                this.InTransaction = false;
                this.ResumeKeepAlive();
                throw;
            }
            catch (Exception e)
            {

                this.InTransaction = false;
                this.ResumeKeepAlive();
                // The wrapper carries the message and the inner exception of e, not e itself; the
                // execute methods below wrap errors the same way.
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Any exception other than NpgsqlException comes back as UnrecognisedPglException. Whether
        /// the commit succeeds or not, the finally block ends the transaction state and restarts
        /// the keep-alive.
        /// </summary>
        public override void Commit()
        {
            try
            {
                m_transaction.Commit();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
            finally
            {
                this.InTransaction = false;
                this.ResumeKeepAlive();
            }
        }

        /// <summary>
        /// Follows the same flow as Commit: the transaction flag is cleared and the keep-alive
        /// restarted in every case.
        /// </summary>
        public override void Rollback()
        {
            try
            {
                m_transaction.Rollback();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
            finally
            {
                this.InTransaction = false;
                this.ResumeKeepAlive();
            }
        }

        /// <summary>
        /// Only a Closed state throws; a null connection or any other state passes.
        /// </summary>
        protected override void CheckConnection()
        {
            if (m_connection != null)
            {
                if (m_connection.State == ConnectionState.Closed)
                {
                    throw new Exception("Connection is closed");
                }
            }
        }

        /// <summary>
        /// Outside a transaction the keep-alive is stopped here and stays stopped until
        /// ExecutedDataReady; inside one it is already stopped. The transaction, possibly null, is
        /// attached so the command joins it.
        /// </summary>
        private void CreateSqlCommand(string sSQL)
        {
            if (!InTransaction)
            {
                SuspendKeepAlive();
            }
            m_cmd = new NpgsqlCommand(sSQL, m_connection, m_transaction);
        }

        /// <summary>
        /// Acts on the current command, so a command must have been built before this is called.
        /// </summary>
        public override void CancelCommand()
        {
            m_cmd.Cancel();
        }

        public override void BuildCommand(string sSQL)
        {
            this.CreateSqlCommand(sSQL);
        }

        public override void BuildCommand(string sSQL, List<string> paramNames)
        {
            this.CreateSqlCommand(sSQL);
            this.InsertCommandParamWithoutValue(paramNames);
        }

        public override void BuildCommand(string sSQL, Dictionary<string, object> parameters)
        {
            this.CreateSqlCommand(sSQL);
            this.InsertCommandParam(parameters);
        }

        /// <summary>
        /// Each name gets a null value, which PrepareCmdParam turns into a DBNull placeholder to be
        /// filled later with SetCommandParamValue. A repeated name makes Dictionary.Add throw.
        /// </summary>
        public override void InsertCommandParamWithoutValue(List<string> paramNames)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            paramNames.ForEach(p => dict.Add(p, null));
            this.InsertCommandParam(dict);
        }

        //This function supports the parameter value of a List type, i.e. Array
        private Dictionary<string, object> PrepareCmdParam(string sParamName, object value)
        {
            var expanded_params = new Dictionary<string, object>();

            if (value == null)
            {
                expanded_params.Add(sParamName, DBNull.Value);
            }
            else
            {
                // A value counts as a list when its type implements the non-generic IList, so
                // arrays and List<T> expand but a string does not.
                Type type_list = value.GetType().GetInterface(typeof(IList).Name);
                object o = DBNull.Value;

                //bytea binary is apt of IList, therefore have to be treated separately
                if ((type_list == null) || value.GetType() == typeof(byte[]))
                {
                    o = value;
                    if (o == null)
                    {
                        o = DBNull.Value;
                    }

                    expanded_params.Add(sParamName, o);
                }
                else
                {
                    // Example: name :ids with value new List<int>{4, 7} gives :ids0 = 4 and :ids1
                    // = 7, and WHERE id IN (:ids) becomes WHERE id IN (:ids0,:ids1). An empty list
                    // yields no parameters, and the name is replaced by an empty string.
                    var lis = (IList)value;

                    for (int i=0; i < lis.Count; i++)
                    {
                        o = lis[i];
                        if (o == null)
                        {
                            o = DBNull.Value;
                        }

                        expanded_params.Add(sParamName+i.ToString(), o);
                    }

                    // The text is rewritten only when the first numbered parameter does not exist yet.
                    // Replace is a plain substring replace, so it also hits any other name that
                    // starts with this one, such as ":ids" inside ":idsx".
                    if (!m_cmd.Parameters.Contains(sParamName + "0"))
                    {
                        m_cmd.CommandText = m_cmd.CommandText.Replace(
                            sParamName, string.Join(",",
                            from p in expanded_params
                            select p.Key));
                    }
                }
            }

            return expanded_params;
        }

        /// <summary>
        /// Lets a caller fix the NpgsqlDbType of a parameter instead of leaving it to be inferred
        /// from the value.
        /// </summary>
        public class ValueWithType
        {
            public object value { get; set; }
            public NpgsqlDbType type { get; set; }
        }

        /// <summary>
        /// A ValueWithType goes through PrepareCmdParam as the wrapper itself, which is not an
        /// IList, so it yields exactly one parameter under the given name with the wrapper's type
        /// and inner value. Any other value adds one parameter per expanded entry.
        /// </summary>
        public override void InsertCommandParam(string sParamName, object value)
        {
            foreach (var xep in PrepareCmdParam(sParamName, value))
            {
                var key = xep.Key;
                var val = value as ValueWithType;

                if (val != null)
                {
                    // A null value goes in as DBNull, as for untyped values.
                    m_cmd.Parameters.AddWithValue(key, val.type, val.value ?? DBNull.Value);
                }
                else
                {
                    var expval = xep.Value;
                    m_cmd.Parameters.AddWithValue(key, expval);
                }
            }
        }

        /// <summary>
        /// Looks parameters up by the same expanded names, so they must already be on the command.
        /// For a list, the numbered names already exist, so the SQL text is not rewritten a second
        /// time.
        /// </summary>
        public override void SetCommandParamValue(string sParamName, object value)
        {
            foreach (var xep in PrepareCmdParam(sParamName, value))
            {
                var key = xep.Key;
                var expval = xep.Value;
                m_cmd.Parameters[key].Value = expval;
            }
        }

        /// <summary>
        /// A null dictionary adds nothing; otherwise entries are added in the dictionary's
        /// enumeration order.
        /// </summary>
        public override void InsertCommandParam(Dictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                return;
            }

            foreach (var param in parameters)
            {
                this.InsertCommandParam(param.Key, param.Value);
            }
        }

        private object GetValue(NpgsqlDataReader rdr, int idx)
        {
            return rdr[idx];
        }

        /// <summary>
        /// Unlike the Select_to_* methods, this runs m_cmd without raising any of the events, so no
        /// reconnect check runs and the keep-alive stopped by BuildCommand is not restarted.
        /// </summary>
        public override void FetchingDataReader(Action<List<string>> schemaHandler, Action<List<Tuple<Type, object>>> rowDataHandler)
        {
            using (var rdr = m_cmd.ExecuteReader(CommandBehavior.Default))
            {
                List<string> FieldNames = new List<string>();
                for (int i=0; i < rdr.FieldCount; i++)
                {
                    FieldNames.Add(rdr.GetName(i));
                }
                // The schema callback gets every column name once, before the first row. Each row
                // then passes type-and-value pairs in column order, with a NULL arriving as
                // DBNull.
                schemaHandler(FieldNames);

                while (rdr.Read())
                {
                    var rowData = new List<Tuple<Type, object>>();

                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        rowData.Add(Tuple.Create(rdr.GetFieldType(i), rdr.GetValue(i)));
                    }

                    rowDataHandler(rowData);
                }
            }
        }

        /// <summary>
        /// Executed is raised before Fill, which is where the adapter runs the query;
        /// ExecutedDataReady follows once the table is filled.
        /// </summary>
        protected override DataTable Select_to_DataTable()
        {
            DataTable dt = new DataTable();
            this.OnPreExecute(m_cmd.CommandText);
            using (NpgsqlDataAdapter adpt = new NpgsqlDataAdapter(m_cmd))
            {
                this.OnExecuted();
                adpt.Fill(dt);
            }
            this.OnExecutedDataReady();
            return dt;
        }

        /// <summary>
        /// Builds the whole table and returns its first row, or null when the query returns no
        /// rows.
        /// </summary>
        protected override DataRow Select_to_DataRow()
        {
            DataTable dt = this.Select_to_DataTable();
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 
        /// 此程式過去是使用 m_cmd.ExecuteScalar()，
        /// 但因該指令不能處理 BCGRID 查詢，故改為沿用：
        /// NpgsqlDataReader rdReader = m_cmd.ExecuteReader(CommandBehavior.Default);  ，
        /// 並以 rdReader.Read() 讀取資料。
        /// 
        /// Execute 和 ExecuteNonQuery() 不支援這種查詢。
        ///
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected override T Select_to<T>()
        {
            // Every row is read and only the first column of the last row is kept; for example,
            // rows 3 then 8 return 8. With no rows, a string result is the empty string and any
            // other T its default. A NULL value gives default, which for string is null.
            object obj = null;
            if (typeof(T) == typeof(string))
            {
                obj = "";

            }
            this.OnPreExecute(m_cmd.CommandText);
            using (NpgsqlDataReader reader = m_cmd.ExecuteReader(CommandBehavior.Default))
            {
                this.OnExecuted();

                while (reader.Read())
                {

                    obj = this.GetValue(reader, 0);
                }
                reader.Close();
                this.OnExecutedDataReady();
                if (obj == DBNull.Value)
                {
                    return default(T);
                }
                else if (obj == null)
                {
                    return default(T);
                }
                try
                {
                    // Convert.ChangeType handles IConvertible targets, such as a bigint asked for
                    // as int. For other types the value is cast directly, which works only when it
                    // already is a T.
                    return (T)Convert.ChangeType(obj, typeof(T));
                }
                catch
                {
                    return (T)obj;
                }
            }
            
        }

        protected override List<T> Select_to_List<T>()
        {
            List<T> list = new List<T>();
            this.OnPreExecute(m_cmd.CommandText);
            using (NpgsqlDataReader reader = m_cmd.ExecuteReader(CommandBehavior.Default))
            {
                this.OnExecuted();
                while (reader.Read())
                {
                    // Each row's first column is converted with Convert.ChangeType. A value that
                    // cannot be converted throws here, and the public wrapper passes that on as
                    // UnrecognisedPglException.
                    T o = (T)Convert.ChangeType(this.GetValue(reader, 0), typeof(T));
                    list.Add(o);
                }
                reader.Close();
                this.OnExecutedDataReady();
            }
            return list;
        }

        /// <summary>
        /// Keys come from the first column and values from the second. On a repeated key, the first
        /// row's value is kept and later ones are skipped.
        /// </summary>
        protected override Dictionary<T1, T2> Select_to_Dictionary<T1, T2>()
        {
            Dictionary<T1, T2> dict = new Dictionary<T1, T2>();
            this.OnPreExecute(m_cmd.CommandText);
            using (NpgsqlDataReader reader = m_cmd.ExecuteReader(CommandBehavior.Default))
            {
                this.OnExecuted();
                while (reader.Read())
                {
                    T1 key = (T1)Convert.ChangeType(this.GetValue(reader, 0), typeof(T1));
                    T2 val = (T2)Convert.ChangeType(this.GetValue(reader, 1), typeof(T2));
                    if (dict.ContainsKey(key) == false)
                    {
                        dict.Add(key, val);
                    }
                }
                reader.Close();
                this.OnExecutedDataReady();
            }
            return dict;
        }

        /// <summary>
        /// No rows come back, so Executed and ExecutedDataReady are raised back to back, and the
        /// latter restarts the keep-alive outside a transaction.
        /// </summary>
        protected override void ExecuteNonQuery_m_cmd()
        {
            this.OnPreExecute(m_cmd.CommandText);
            m_cmd.ExecuteNonQuery();
            this.OnExecuted();
            this.OnExecutedDataReady();
        }

        /// <summary>
        /// BuildCommand runs outside the try, so errors while building the command are not wrapped.
        /// During execution an NpgsqlException passes through unchanged, and any other exception
        /// becomes UnrecognisedPglException.
        /// </summary>
        public override void ExecuteNonQuery(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;
            
            try
            {
                ExecuteNonQuery_m_cmd();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Uses the same build, record and wrap sequence as ExecuteNonQuery and returns the filled
        /// table.
        /// </summary>
        public override DataTable ExecuteSQL_to_DataTable(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;

            try
            {
                return Select_to_DataTable();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Returns the first row of the result, or null when it has no rows.
        /// </summary>
        public override DataRow ExecuteSQL_to_DataRow(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;

            try
            {
                return Select_to_DataRow();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Returns the first column of the last row, converted to T.
        /// </summary>
        public override T ExecuteSQL_to<T>(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;

            try
            {
                return Select_to<T>();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Returns the first column of every row, converted to T.
        /// </summary>
        public override List<T> ExecuteSQL_to_List<T>(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;

            try
            {
                return Select_to_List<T>();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Returns the first two columns as key and value, keeping the first value seen for each
        /// key.
        /// </summary>
        public override Dictionary<T1, T2> ExecuteSQL_to_Dictionary<T1, T2>(string sSQL, Dictionary<string, object> parameters = null)
        {
            BuildCommand(sSQL, parameters);
            sLastSQL = sSQL;

            try
            {
                return Select_to_Dictionary<T1, T2>();
            }
            catch (NpgsqlException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new UnrecognisedPglException(e.Message, e.InnerException);
            }
        }
    }
}
