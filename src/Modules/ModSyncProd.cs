using System;
using System.Data;
using MjLib;
using MjLib.DB;

namespace ELVONIX.Modules
{
    public static class ModSyncProd
    {
        /// <summary>
        /// Replaces the agency's hills_product with every listed product that has a code (the
        /// window's list ends with its empty entry row). True only when the connection and every
        /// statement succeeded; otherwise the agency's list is left as it was.
        /// </summary>
        public static bool SyncProd(DataTable _dtProd, DataRow _nRow)
        {
            Database db = new DbMySQL();
            string sPwd = Crypto.DecryptAES128(Properties.Settings.Default.DB_PASSWD, GVar.CRYPT_KEY);

            // The login is the agency id with the suffix _gr, as in the transfer modules.
            if (!db.OpenDB(_nRow["agency_dbip"].ToString(), _nRow["agency_dbname"].ToString(), _nRow["agency_id"].ToString() + "_gr", sPwd, ";allow user variables=true;CharSet=utf8;default command timeout=0;")) { return false; }

            DateTime dtNow = DateTime.Now;
            bool bOk = db.ExecuteNonQuery("START TRANSACTION") >= 0 && db.ExecuteNonQuery("DELETE FROM hills_product") >= 0;

            foreach (DataRow drProd in _dtProd.Rows)
            {
                if (!bOk) { break; }
                if (drProd["code"].ToString() == string.Empty) { continue; }

                bOk = db.ExecuteNonQuery("INSERT INTO hills_product (code, name, ordercnt, data_created) VALUES (?, ?, ?, ?)",
                    new object[] { drProd["code"], drProd["name"], drProd["ordercnt"], dtNow }) > 0;
            }

            bOk = db.ExecuteNonQuery(bOk ? "COMMIT" : "ROLLBACK") >= 0 && bOk;
            db.CloseDB(true);
            return bOk;
        }
    }
}
