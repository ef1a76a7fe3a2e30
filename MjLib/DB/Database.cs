using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace MjLib.DB
{
    /// <summary>
    /// One database connection per instance, opened by OpenDB and kept until CloseDB. Failures
    /// that aren't silent are written with Trace.TraceError.
    /// </summary>
    public abstract class Database
    {
        public enum DbTypes { MySql }

        public abstract DbTypes DataBaseKind { get; }

        #region 접속

        public abstract bool OpenDB(string _ip, string _dbName, string _userId, string _passwd, string _options);
        public abstract void CloseDB(bool _isClearPool);

        #endregion

        #region 실행

        /// <summary>
        /// Null on failure. With _isAcceptChanges false the filled rows stay Added.
        /// </summary>
        public abstract DataTable GetDataTable(string _sql, bool _isSilent = false, bool _isAcceptChanges = true);

        /// <summary>
        /// The first column of the first row as text; "" for NULL, no row or a failure.
        /// </summary>
        public abstract string ExecuteScalar(string _sql, bool _isSilent = false);

        /// <summary>
        /// ExecuteScalar with the values bound in order to the ? placeholders of _sql.
        /// </summary>
        public abstract string ExecuteScalar(string _sql, object[] _values);

        /// <summary>
        /// Rows affected, -1 on failure.
        /// </summary>
        public abstract int ExecuteNonQuery(string _sql);
        public abstract int ExecuteNonQuerySilent(string _sql);

        /// <summary>
        /// ExecuteNonQuery with the values bound in order to the ? placeholders of _sql.
        /// </summary>
        public abstract int ExecuteNonQuery(string _sql, object[] _values, bool _isSilent = false);

        public abstract bool ExecuteReader(string _sql, out DbDataReader _reader, bool _isSilent = false);

        #endregion

        #region 조회 도우미

        /// <summary>
        /// MAX(_field) of the rows matching _where; "" when there is none.
        /// </summary>
        public string GetMaxData(string _table, string _field, string _where)
        {
            return ExecuteScalar(string.Format("SELECT MAX({0}) FROM {1} WHERE {2}", _field, _table, _where), true);
        }

        public bool IsExistRow(string _table, string _where)
        {
            return ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1}", _table, _where), true) != "0";
        }

        /// <summary>
        /// Only the columns of the table, no rows.
        /// </summary>
        public DataTable GetEmptyDataTable(string _table)
        {
            return GetDataTable(string.Format("SELECT * FROM {0} WHERE 1 = 0", _table), true);
        }

        #endregion

        #region SQL 문장 도우미

        /// <summary>
        /// Escapes a text value for a single-quoted literal: backslash and quote.
        /// </summary>
        public virtual string EscapeString(string _value)
        {
            return _value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Appends a quoted, escaped text value to a VALUES list, with ", " before every item but
        /// the first.
        /// </summary>
        public void InsertAppendA(StringBuilder _sb, object _value)
        {
            AppendItem(_sb, QuoteText(_value));
        }

        /// <summary>
        /// Appends a number to a VALUES list; an empty value is written as NULL.
        /// </summary>
        public void InsertAppendN(StringBuilder _sb, object _value)
        {
            string sValue = Convert.ToString(_value, CultureInfo.InvariantCulture);
            AppendItem(_sb, sValue == string.Empty ? "NULL" : sValue);
        }

        /// <summary>
        /// Appends field = 'value' to a SET list, with ", " before every item but the first.
        /// </summary>
        public void UpdateAppendA(StringBuilder _sb, string _field, object _value)
        {
            AppendItem(_sb, _field + " = " + QuoteText(_value));
        }

        // Every item but the first is preceded by ", ".
        private static void AppendItem(StringBuilder _sb, string _item)
        {
            if (_sb.Length > 0) { _sb.Append(", "); }
            _sb.Append(_item);
        }

        private string QuoteText(object _value)
        {
            return "'" + EscapeString(Convert.ToString(_value, CultureInfo.InvariantCulture)) + "'";
        }

        #endregion

        #region DataTable 도우미

        public void CreateTablePrimaryKey(DataTable _dtTable, string[] _columns)
        {
            if (_dtTable == null) { return; }

            List<DataColumn> lstKey = new List<DataColumn>();
            foreach (string sColumn in _columns)
            {
                lstKey.Add(_dtTable.Columns[sColumn]);
            }
            _dtTable.PrimaryKey = lstKey.ToArray();
        }

        /// <summary>
        /// Removes the row with that primary key value from the table.
        /// </summary>
        public void DataRowDelete(DataTable _dtTable, object _key)
        {
            DataRow nRow = _dtTable.Rows.Find(_key);
            if (nRow != null) { _dtTable.Rows.Remove(nRow); }
        }

        #endregion
    }
}
