using MjLib.DB;
using ELVONIX.DbObject;

namespace ELVONIX
{
    public static class GVar
    {
        /// <summary>
        /// The central database, opened at start.
        /// </summary>
        public static Database Db = null;

        /// <summary>
        /// The options table of the central database, loaded at start.
        /// </summary>
        public static Options ConfigDB = null;

        /// <summary>
        /// The key that the DB_PASSWD setting is encrypted with (AES-128, Base64).
        /// </summary>
        public const string CRYPT_KEY = "ElvonixCryptKey1";
    }
}
