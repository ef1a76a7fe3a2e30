using System.Collections.Generic;
using System.Data;
using System.Linq;
using MjLib.DB;

namespace ELVONIX.DbObject
{
    /// <summary>
    /// One table of the database handed to the constructor, with one key column.
    /// </summary>
    public abstract class TableBase
    {
        protected Database m_db;
        private string m_sTableName;
        private string m_sKeyName;

        protected TableBase(Database _db, string _tableName, string _keyName)
        {
            m_db = _db;
            m_sTableName = _tableName;
            m_sKeyName = _keyName;
            LastInvalidErrMessage = string.Empty;
        }

        public string TableName
        {
            get { return m_sTableName; }
        }

        /// <summary>
        /// Why the last IsValidDelete failed; empty when there is no message of its own.
        /// </summary>
        public string LastInvalidErrMessage { get; protected set; }

        /// <summary>
        /// A new row, added to the table and returned. Text key columns start empty, because a
        /// primary key column takes no null.
        /// </summary>
        public DataRow GetNewRow(DataTable _dtTable)
        {
            DataRow nRow = _dtTable.NewRow();
            foreach (DataColumn column in _dtTable.PrimaryKey)
            {
                if (column.DataType == typeof(string)) { nRow[column] = string.Empty; }
            }

            _dtTable.Rows.Add(nRow);
            return nRow;
        }

        public virtual bool IsValidInput(SaveMode _saveMode, DataRow _nRow)
        {
            return true;
        }

        /// <summary>
        /// Inserts the row's non-null columns; on success the row's changes are accepted, so a
        /// later edit of it is an update.
        /// </summary>
        public virtual bool InsertRow(DataRow _nRow, bool _isSilent = false)
        {
            List<string> lstFields = new List<string>();
            List<object> lstValues = new List<object>();
            foreach (DataColumn column in _nRow.Table.Columns)
            {
                if (_nRow.IsNull(column)) { continue; }
                lstFields.Add(column.ColumnName);
                lstValues.Add(_nRow[column]);
            }

            string sSql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
                m_sTableName, string.Join(", ", lstFields), string.Join(", ", lstFields.Select(f => "?")));
            if (m_db.ExecuteNonQuery(sSql, lstValues.ToArray(), _isSilent) <= 0) { return false; }

            _nRow.AcceptChanges();
            return true;
        }

        public virtual bool IsValidDelete(object _key)
        {
            LastInvalidErrMessage = string.Empty;
            return true;
        }

        public virtual bool DeleteRow(object _key)
        {
            string sSql = string.Format("DELETE FROM {0} WHERE {1} = ?", m_sTableName, m_sKeyName);
            return m_db.ExecuteNonQuery(sSql, new object[] { _key }) > 0;
        }
    }
}
