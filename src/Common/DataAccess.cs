/*
 * Gives every business class one shape: a public method wraps its work in Try, which turns any
 * exception into ErrorFlag, ErrorLog, a log line and a fallback value. Query, Scalar and Execute
 * each open a fresh connection through Run and dispose of it when done, so no connection or
 * transaction spans two calls. Rows, RowsOrRefuse, Update and NewId wrap those results as answers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using ErrorHandler;
using Jayrock.Json.Conversion;
using Npgsql;

namespace Common
{
    // Base of the business classes: the ErrorFlag/ErrorLog that their callers read, and the
    // PostgreSQL calls (connection string WeddingMgnt; values as parameters @p0, @p1, ...)
    // with answers as {"success":"1","data":...} or, for a refusal, {"success":"0","data":"<message>"}.
    public class DataAccess
    {
        /// <summary>
        /// Try clears ErrorFlag before each job but never clears ErrorLog, so ErrorLog can still
        /// hold an older message while the flag is false.
        /// </summary>
        public bool ErrorFlag { get; set; }
        public string ErrorLog { get; set; }

        protected string Try(Func<string> job)
        {
            // A failed string job answers the empty string, not JSON, so callers must read
            // ErrorFlag to tell a failure apart.
            return Try(job, string.Empty);
        }

        protected T Try<T>(Func<T> job, T failed)
        {
            try
            {
                ErrorFlag = false;
                return job();
            }
            catch (Exception ex)
            {
                ErrorFlag = true;
                ErrorLog = ex.Message;
                // The log line starts with the derived class's name, e.g. "UserJson :", followed
                // by the message.
                new ErrorHandlerClass().GetErrorMessage(GetType().Name + " :" + ex.Message, "Wedding");
                return failed;
            }
        }

        protected static string Answer(object data, string success = "1", string successKey = "success")
        {
            return JsonConvert.ExportToString(new Dictionary<string, object> { { successKey, success }, { "data", data } });
        }

        protected static string Refuse(string message)
        {
            return Answer(message, "0");
        }

        protected string Rows(string sql, params object[] values)
        {
            return Answer(Query(sql, values));
        }

        // Answers the rows, or the refusal when there are none.
        protected string RowsOrRefuse(string refusal, string sql, params object[] values)
        {
            DataTable table = Query(sql, values);
            return table.Rows.Count == 0 ? Refuse(refusal) : Answer(table);
        }

        // Answers the message when the statement changed a row, else the refusal.
        protected string Update(string message, string refusal, string sql, params object[] values)
        {
            // Zero affected rows, e.g. an id that matches nothing, gives the refusal; any other
            // count, even several rows, gives the message.
            return Execute(sql, values) == 0 ? Refuse(refusal) : Answer(message);
        }

        // Answers the id that an INSERT ... RETURNING gives.
        protected string NewId(string sql, params object[] values)
        {
            return Answer(Convert.ToString(Scalar(sql, values)));
        }

        protected DataTable Query(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            Run(sql, values, command => new NpgsqlDataAdapter(command).Fill(table));
            return table;
        }

        protected object Scalar(string sql, params object[] values)
        {
            // ExecuteScalar gives the first column of the first row, or null when no row comes
            // back.
            return Run(sql, values, command => command.ExecuteScalar());
        }

        protected int Execute(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteNonQuery());
        }

        static T Run<T>(string sql, object[] values, Func<NpgsqlCommand, T> action)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["WeddingMgnt"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                // values[0] binds to @p0, values[1] to @p1, and so on; a null becomes DBNull so
                // SQL receives NULL.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                connection.Open();
                return action(command);
            }
        }
    }
}
