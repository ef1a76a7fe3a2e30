using System.Data;
using MjLib.DB;

namespace ELVONIX.DbObject
{
    /// <summary>
    /// hills_product, keyed by code.
    /// </summary>
    public class HillsProductTable : TableBase
    {
        public HillsProductTable(Database _db)
            : base(_db, "hills_product", "code")
        {
        }

        /// <summary>
        /// A product added in the window gets ordercnt one above the highest, so it lists last.
        /// </summary>
        public override bool InsertRow(DataRow _nRow, bool _isSilent = false)
        {
            int iOrderCnt;
            if (!int.TryParse(m_db.ExecuteScalar("SELECT IFNULL(MAX(ordercnt), 0) + 1 FROM hills_product", _isSilent), out iOrderCnt)) { return false; }

            _nRow["ordercnt"] = iOrderCnt;
            return base.InsertRow(_nRow, _isSilent);
        }

        public override bool IsValidDelete(object _key)
        {
            base.IsValidDelete(_key);

            if (m_db.ExecuteScalar("SELECT COUNT(*) FROM hills_product WHERE code = ?", new object[] { _key }) == "0")
            {
                LastInvalidErrMessage = "등록되지 않은 상품코드입니다.";
                return false;
            }

            return true;
        }
    }
}
