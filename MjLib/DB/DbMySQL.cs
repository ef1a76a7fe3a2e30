/*
 * Implements Database over one MySqlConnection held in m_conn: OpenDB creates and opens it, and
 * every query method builds its command on it through CreateCommand, so OpenDB must succeed first.
 * Each public method catches its exception, reports it through ReportError unless silent, and
 * returns the failure value its contract gives: null, "", -1 or false. The ExecuteScalar and
 * ExecuteNonQuery overloads funnel into Scalar and NonQuery.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using MySqlConnector;

namespace MjLib.DB
{
    /// <summary>
    /// Database over MySqlConnector.
    /// </summary>
    public class DbMySQL : Database
    {
        private MySqlConnection m_conn = null;

        public override DbTypes DataBaseKind
        {
            get { return DbTypes.MySql; }
        }

        #region 접속

        /// <summary>
        /// _options is appended to the connection string as given. False when the server can't be
        /// reached or refuses.
        /// </summary>
        public override bool OpenDB(string _ip, string _dbName, string _userId, string _passwd, string _options)
        {
            // _options is joined straight after the password, so it must begin with ';' to add
            // keys, as in ";CharSet=utf8;".
            string sConn = string.Format("Server={0};Database={1};User ID={2};Password={3}{4}", _ip, _dbName, _userId, _passwd, _options);
            try
            {
                m_conn = new MySqlConnection(sConn);
                m_conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("OpenDB {0}/{1}: {2}", _ip, _dbName, ex.Message);
                // m_conn is reset so that CloseDB finds nothing to close after a failed open.
                m_conn = null;
                return false;
            }
        }

        /// <summary>
        /// With _isClearPool the connection's pool is cleared as well, so the server's session
        /// ends.
        /// </summary>
        public override void CloseDB(bool _isClearPool)
        {
            if (m_conn == null) { return; }

            m_conn.Close();
            // Close comes first so the connection is back in its pool when ClearPool empties it.
            if (_isClearPool) { MySqlConnection.ClearPool(m_conn); }
            m_conn.Dispose();
            m_conn = null;
        }

        #endregion

        #region 실행

        private MySqlCommand CreateCommand(string _sql, object[] _values)
        {
            MySqlCommand cmd = new MySqlCommand(_sql, m_conn);
            if (_values != null)
            {
                foreach (object value in _values)
                {
                    // The parameters have no names, so they match the ? placeholders by position.
                    // A null value is sent as DBNull, which becomes SQL NULL.
                    cmd.Parameters.Add(new MySqlParameter { Value = value ?? DBNull.Value });
                }
            }
            return cmd;
        }

        private void ReportError(Exception _ex, string _sql, bool _isSilent)
        {
            if (!_isSilent) { Trace.TraceError("{0}\n{1}", _ex.Message, _sql); }
        }

        public override DataTable GetDataTable(string _sql, bool _isSilent = false, bool _isAcceptChanges = true)
        {
            try
            {
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(CreateCommand(_sql, null)))
                {
                    DataTable dtTable = new DataTable();
                    // With AcceptChangesDuringFill false, each filled row is left in the Added
                    // state.
                    adapter.AcceptChangesDuringFill = _isAcceptChanges;
                    adapter.Fill(dtTable);
                    return dtTable;
                }
            }
            catch (Exception ex)
            {
                ReportError(ex, _sql, _isSilent);
                return null;
            }
        }

        public override string ExecuteScalar(string _sql, bool _isSilent = false)
        {
            return Scalar(_sql, null, _isSilent);
        }

        public override string ExecuteScalar(string _sql, object[] _values)
        {
            return Scalar(_sql, _values, false);
        }

        private string Scalar(string _sql, object[] _values, bool _isSilent)
        {
            try
            {
                using (MySqlCommand cmd = CreateCommand(_sql, _values))
                {
                    // Convert.ToString turns a null result (no row) and DBNull (a NULL value) into
                    // "", while a COUNT(*) of zero comes back as "0".
                    return Convert.ToString(cmd.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                ReportError(ex, _sql, _isSilent);
                return string.Empty;
            }
        }

        public override int ExecuteNonQuery(string _sql)
        {
            return NonQuery(_sql, null, false);
        }

        public override int ExecuteNonQuerySilent(string _sql)
        {
            return NonQuery(_sql, null, true);
        }

        public override int ExecuteNonQuery(string _sql, object[] _values, bool _isSilent = false)
        {
            return NonQuery(_sql, _values, _isSilent);
        }

        private int NonQuery(string _sql, object[] _values, bool _isSilent)
        {
            try
            {
                using (MySqlCommand cmd = CreateCommand(_sql, _values))
                {
                    // This is 0 for a statement that changes nothing, and callers such as
                    // TableBase.InsertRow treat that as a failure along with -1.
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ReportError(ex, _sql, _isSilent);
                return -1;
            }
        }

        public override bool ExecuteReader(string _sql, out DbDataReader _reader, bool _isSilent = false)
        {
            try
            {
                // The caller owns the returned reader and must dispose of it. MySQL allows one
                // open reader per connection, so other calls on this instance fail until it is
                // closed.
                _reader = CreateCommand(_sql, null).ExecuteReader();
                return true;
            }
            catch (Exception ex)
            {
                ReportError(ex, _sql, _isSilent);
                _reader = null;
                return false;
            }
        }

        #endregion
    }
}
