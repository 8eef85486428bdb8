/*
 * Defines the provider-neutral contract for a database connector and the exception used to wrap
 * errors that do not come from the provider. A derived connector builds one current command
 * through the BuildCommand and InsertCommandParam overloads. It then runs that command through
 * ExecuteNonQuery or an ExecuteSQL_to_* method, which map the result to a table, a row, a single
 * value, a list or a dictionary. The base class keeps only the connection string and the event
 * fields. Derived connectors raise PreExecute, Executed and ExecutedDataReady around each run, and
 * BeginTransactionEvent before a transaction, through the public On* methods.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DatabaseCOM
{
    public abstract class cDBConnector
    {
        protected string m_sConnectionString;

        /// <summary>
        /// Only stores the connection string; opening a connection is left to the derived class.
        /// </summary>
        protected cDBConnector(string sConnectionString)
        {
            m_sConnectionString = sConnectionString;
        }

        public abstract void Dispose();

        /// <summary>
        /// Every handler receives the connector as sender, and only PreExecute also gets the SQL
        /// text that is about to run.
        /// </summary>
        public delegate void PreExecuteHandler(object sender, string sql);
        public delegate void ExecutedHandler(object sender);
        public delegate void ExecutedDataReadyHandler(object sender);
        public delegate void ExecutedBeginTransactionHandler(object sender);

        /// <summary>
        /// Occurs prior to sql executing
        /// </summary>
        public event PreExecuteHandler PreExecute;
        /// <summary>
        /// Occurs after the SQL command has been executed, but before any data has been ready if there have data returned
        /// </summary>
        public event ExecutedHandler Executed;
        /// <summary>
        /// Occurs after the SQL command has been executed and data is ready if there have data returned
        /// This occurs after Executed
        /// </summary>
        public event ExecutedDataReadyHandler ExecutedDataReady;
        /// <summary>
        /// Occurs prior to a transaction starting.
        /// </summary>
        public event ExecutedBeginTransactionHandler BeginTransactionEvent;

        /// <summary>
        /// The event is copied to a local before the null test, so a handler removed by another
        /// thread between the test and the call cannot cause a NullReferenceException. With no
        /// subscribers nothing happens.
        /// </summary>
        public void OnPreExecute(string sql)
        {
            PreExecuteHandler handler = PreExecute;
            if (handler != null) handler(this, sql);
        }

        /// <summary>
        /// Uses the same copy-then-invoke pattern as OnPreExecute; it is public, so code outside
        /// the class can raise it as well.
        /// </summary>
        public void OnExecuted()
        {
            ExecutedHandler handler = Executed;
            if (handler != null) handler(this);
        }

        public void OnExecutedDataReady()
        {
            ExecutedDataReadyHandler handler = ExecutedDataReady;
            if (handler != null) handler(this);
        }

        public void OnBeginTransaction()
        {
            ExecutedBeginTransactionHandler handler = BeginTransactionEvent;
            if (handler != null) handler(this);
        }

        public abstract void CloseConnection();
        public abstract void OpenConnection();
        public abstract void BeginTransaction();
        public abstract void Commit();
        public abstract void Rollback();

        /// <summary>
        /// Protected hook that lets a derived class reject work on an unusable connection.
        /// </summary>
        protected abstract void CheckConnection();
        public abstract void BuildCommand(string sSQL);
        /// <summary>
        /// A call with only the SQL text binds to the one-argument overload, because C# prefers the
        /// candidate that needs no default-filled arguments over these two.
        /// </summary>
        public abstract void BuildCommand(string sSQL, Dictionary<string, object> parameters = null);
        public abstract void BuildCommand(string sSQL, List<string> paramNames = null);
        public abstract void InsertCommandParam(string sParamName, object value);
        public abstract void InsertCommandParam(Dictionary<string, object> parameters);
        public abstract void InsertCommandParamWithoutValue(List<string> paramNames);
        public abstract void SetCommandParamValue(string sParamName, object value);
        public abstract void CancelCommand();

        /// <summary>
        /// 取得執行 SQL 後的資料結果。
        /// 先以 schemaHandler 提供欄位名稱，
        /// 再逐列以 rowDataHandler 提供欄位類型與值。
        /// </summary>
        /// <param name="schemaHandler">欄位名稱列表</param>
        /// <param name="rowDataHandler">每列的欄位類型與值列表</param>
        public abstract void FetchingDataReader(Action<List<string>> schemaHandler, Action<List<Tuple<Type, object>>> rowDataHandler);



        /// <summary>
        /// These protected steps run whatever command was built last; the public methods below pair
        /// building that command with running it.
        /// </summary>
        protected abstract DataTable Select_to_DataTable();
        protected abstract DataRow Select_to_DataRow();
        protected abstract T Select_to<T>();
        protected abstract List<T> Select_to_List<T>();
        protected abstract Dictionary<T1, T2> Select_to_Dictionary<T1, T2>();
        protected abstract void ExecuteNonQuery_m_cmd();

        public abstract void ExecuteNonQuery(string sSQL, Dictionary<string, object> parameters = null);

        public abstract DataTable ExecuteSQL_to_DataTable(string sSQL, Dictionary<string, object> parameters = null);
        public abstract DataRow ExecuteSQL_to_DataRow(string sSQL, Dictionary<string, object> parameters = null);
        public abstract T ExecuteSQL_to<T>(string sSQL, Dictionary<string, object> parameters = null);
        public abstract List<T> ExecuteSQL_to_List<T>(string sSQL, Dictionary<string, object> parameters = null);
        public abstract Dictionary<T1, T2> ExecuteSQL_to_Dictionary<T1, T2>(string sSQL, Dictionary<string, object> parameters = null);
    }

    /// <summary>
    /// 非 NpgsqlException 的 Exception 都會被 catch 然後轉為 UnrecognisedPglException。  
    /// 包括連線已經 close 的 error。
    /// </summary>
    public class UnrecognisedPglException : Exception
    {
        public UnrecognisedPglException()
            : base()
        {
        }

        public UnrecognisedPglException(string message)
            : base(message)
        {
        }

        public UnrecognisedPglException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Needed for binary serialization of the exception; the stored state is passed straight to
        /// Exception.
        /// </summary>
        protected UnrecognisedPglException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
