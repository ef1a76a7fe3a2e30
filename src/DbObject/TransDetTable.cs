using System.Data;
using MjLib.DB;

namespace ELVONIX.DbObject
{
    /// <summary>
    /// hills_trans_det: one log row per agency and workbook of a transfer (midx).
    /// </summary>
    public class TransDetTable : TableBase
    {
        public TransDetTable(Database _db)
            : base(_db, "hills_trans_det", "midx")
        {
        }

        /// <summary>
        /// For ADDNEW: exceltype 0 sales, 1 inventory, 2 customers; succyn 1 or 0; an agency name
        /// present.
        /// </summary>
        public override bool IsValidInput(SaveMode _saveMode, DataRow _nRow)
        {
            if (_saveMode != SaveMode.ADDNEW) { return true; }

            string sExcelType = _nRow["exceltype"].ToString();
            if (sExcelType != "0" && sExcelType != "1" && sExcelType != "2") { return false; }

            string sSuccYn = _nRow["succyn"].ToString();
            if (sSuccYn != "0" && sSuccYn != "1") { return false; }

            return _nRow["agency_name"].ToString().Trim() != string.Empty;
        }
    }
}
