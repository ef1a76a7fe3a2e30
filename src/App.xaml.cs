using System.Windows;
using MjLib;
using MjLib.DB;
using ELVONIX.DbObject;
using ELVONIX.Properties;

namespace ELVONIX
{
    public partial class App : Application
    {
        /// <summary>
        /// Opens the central database from the settings, loads its options and shows the product
        /// window; without the database the program says so and ends.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string sDbPass = Crypto.DecryptAES128(Settings.Default.DB_PASSWD, GVar.CRYPT_KEY);

            GVar.Db = new DbMySQL();
            if (!GVar.Db.OpenDB(Settings.Default.DB_IP, Settings.Default.DB_NAME, Settings.Default.DB_USER, sDbPass,
                ";allow user variables=true;CharSet=utf8;default command timeout=0;"))
            {
                MessageBox.Show("데이터베이스에 접속할 수 없습니다.\n설정(DB_IP, DB_NAME, DB_USER, DB_PASSWD)을 확인하여 주십시오.", "확인");
                this.Shutdown();
                return;
            }

            GVar.ConfigDB = new Options(GVar.Db);
            GVar.ConfigDB.LoadAllOptions();

            new HillsProductManageWindow().Show();
        }
    }
}
