/*
 * Loads the rows of the options table into an in-memory name-to-value dictionary and turns chosen
 * entries into typed public fields, each falling back to a built-in default when its row is
 * absent. LoadAllOptions must run first, because GetValue without the real-time flag and the
 * static GetLastBeginMonth both read what it stores. SetValue writes a row with UPDATE or INSERT
 * and then copies the value into the same dictionary, so later cached reads see it. The _Agency
 * variants do the same against a Database passed in by the caller instead of the one given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using MjLib.DB;

namespace ELVONIX.DbObject
{
    public class Options
    {
        private Database m_db;
        /// <summary>
        /// Cache of optname to optvalue. LoadAllOptions clears and refills it, and SetValue and
        /// SetValue_Agency keep it in step, but only after their database write succeeds.
        /// </summary>
        private Dictionary<string, string> m_data;

        // key top
        public int OptQtyDecNum;
        public int OptPriceDecNum;
        public int OptAmtDecNum;
        public bool OptUseSpecialPrice;
        public int OptSpecialPriceType;
        public bool OptUseSpecialDc;
        public int OptSpecialDcInputType;
        public int OptDcApplyAmtType;
        public bool OptUseCustDcToPrice;
        public bool OptUseSpPriceAndBatchDC;
        public int OptPriceInputType;
        public bool OptPricePercentAlert;
        public bool OptFixUserStore;
        public bool OptCngBasicUnit_Buy;
        public bool OptCngBasicUnit_BuyOrd;
        public bool OptCngBasicUnit_Sale;
        public bool OptCngBasicUnit_SaleOrd;
        public bool OptAllowTStop; // 거래중지기능 허용
        public int g_iMPriceSelection;
        public int OptBarcodeAutoLen;
        public int OptTaxRoundType; // 0 : 반올림, 1 : 절사, 2 : 올림
        public int OptProfitFormulaType; // 0 : (판매가 - 매입가) / 판매가 * 100
        public int OptStockAlert;

        /// <summary>
        /// Static, so every Options instance shares it. Each LoadAllOptions call overwrites it and
        /// GetLastBeginMonth reads it. It holds six yyyyMM digits, and "000000" means none is set.
        /// </summary>
        public static string LastBeginMonth;
        public MultiPriceBaseType BuyMultiPriceBaseType;
        public MultiPriceBaseType SaleMultiPriceBaseType;
        /// <summary>
        /// Set to 1900-01-01 when the stored value is missing or is not a parsable date.
        /// </summary>
        public DateTime LastClosingDate;

        public bool OptBoxInput; // 박스입력 여부
        public string g_sCardAccount_Buy; // 신용카드계정과목(매입)
        public string g_sCardAccount_Sale;
        public bool OptRealBalanceYn; // 실시간잔액여부
        public bool OptLockTaxedSale; // 세금계산서 발행매출전표 잠금여부
        public bool OptRepairCollectYn;
        // key bottom

        // addon top
        public bool AddonProductSet; // 652852 : addon_세트관리
        /// <summary>
        /// Read only when AddonProductSet is true; otherwise it keeps its previous value.
        /// </summary>
        public int ProductSetType; // 0 : 기존 세트관리 방식, 1 : 원천 세트관리 방식
        public bool AddonBoxManage2; // 475813 : addon_박스관리2
        public bool AddonPointManage; // 931745 : addon_포인트관리
        public bool AddonProjectManage; // 518981 : addon_프로젝트관리
        public bool AddonCustShare; // 330524 : addon_거래처통합관리
        public bool AddonAutoBuyOrder; // 814787 : addon_자동발주
        public bool AddonPosCustomerChange; // 137912 : addon_POS매출거래처일괄변경
        public int OptUseSmartPhoneCount;
        public bool OptDemoSmartPhone; // 유료지만 데모로 사용?
        public bool AddonPeoplefish; // 138396 : addon_피플앤피쉬
        public bool AddonShopManage; // 180514 : addon_쇼핑몰연동
        public bool AddonChukSan; // 146684 : addon_축산물이력제
        public bool AddonCMSLink; // 178896 : addon_CMS연동
        // addon bottom

        public int g_iCCode2MAXLength;


        public Options(Database _db)
        {
            m_db = _db;
            m_data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil; null passes through as null.
        /// </summary>
        private static string EscapeSql(string _value)
        {
            return _value == null ? null : _value.Replace("'", "''");
        }

        /// <summary>
        /// Returns false if the query cannot run or reading throws. In that case the typed fields
        /// keep their old values, while the dictionary, already cleared, may hold only some of the
        /// rows.
        /// </summary>
        public bool LoadAllOptions()
        {
            m_data.Clear();

            string strSql = "SELECT optname, optvalue FROM options";
            try
            {
                DbDataReader dr;
                if (!m_db.ExecuteReader(strSql, out dr, true)) return false;

                // Disposed on every path, so a throw in the loop does not leave the reader open.
                using (dr)
                {
                    while (dr.Read())
                    {
                        // A repeated optname makes Dictionary.Add throw, and the catch below turns
                        // that into a false result.
                        m_data.Add(dr[0].ToString(), dr[1].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                GMod.ExceptionCommon(ex, true);
                return false;
            }

            // Each int.TryParse below assigns only on success, so a stored value that is not an
            // integer leaves the field unchanged rather than applying the default text. For
            // example, a stored "abc" for 특별단가사용 keeps OptUseSpecialPrice false on a first load,
            // even though its default "1" would give true.
            int val;

            if (int.TryParse(GetValue("수량소수점수", "0"), out val)) OptQtyDecNum = val;
            if (int.TryParse(GetValue("단가소수점수", "0"), out val)) OptPriceDecNum = val;
            if (int.TryParse(GetValue("금액소수점수", "0"), out val)) OptAmtDecNum = val;
            // Boolean options are true only for the exact value 1; stored values of 2 or -1 give
            // false.
            if (int.TryParse(GetValue("특별단가사용", "1"), out val)) OptUseSpecialPrice = val == 1;
            if (int.TryParse(GetValue("특별단가적용방식", "0"), out val)) OptSpecialPriceType = val;
            if (int.TryParse(GetValue("특별DC사용", "1"), out val)) OptUseSpecialDc = val == 1;
            if (int.TryParse(GetValue("전표DC입력방식", "0"), out val)) OptSpecialDcInputType = val;
            if (int.TryParse(GetValue("DC계산금액필드", "0"), out val)) OptDcApplyAmtType = val;
            if (int.TryParse(GetValue("일괄DC적용방식", "0"), out val)) OptUseCustDcToPrice = val == 1;
            if (int.TryParse(GetValue("특별단가거래처할인", "0"), out val)) OptUseSpPriceAndBatchDC = val == 1;
            if (int.TryParse(GetValue("부가세반올림처리", "0"), out val)) OptTaxRoundType = val;
            if (int.TryParse(GetValue("전표단가입력방식", "0"), out val)) OptPriceInputType = val;
            if (int.TryParse(GetValue("전표단가입력방식알림", "0"), out val)) OptPricePercentAlert = val == 1;
            if (int.TryParse(GetValue("사용자기본창고고정", "0"), out val)) OptFixUserStore = val == 1;
            if (int.TryParse(GetValue("기초단가변경Buy", "0"), out val)) OptCngBasicUnit_Buy = val == 1;
            if (int.TryParse(GetValue("기초단가변경BuyOrd", "0"), out val)) OptCngBasicUnit_BuyOrd = val == 1;
            if (int.TryParse(GetValue("기초단가변경Sale", "0"), out val)) OptCngBasicUnit_Sale = val == 1;
            if (int.TryParse(GetValue("기초단가변경SaleOrd", "0"), out val)) OptCngBasicUnit_SaleOrd = val == 1;
            if (int.TryParse(GetValue("기능제한_거래중지", "0"), out val)) OptAllowTStop = val == 1;

            if (int.TryParse(GetValue("다중단가선택창", "0"), out val)) g_iMPriceSelection = val;

            if (int.TryParse(GetValue("바코드자동생성길이", "6"), out val)) OptBarcodeAutoLen = val;
            if (int.TryParse(GetValue("이익률계산방식", "0"), out val)) OptProfitFormulaType = val;

            if (int.TryParse(GetValue("적정재고부족알림", "3"), out val)) OptStockAlert = val;

            // The integer is cast straight to the enum with no range check, so a number with no
            // named member is kept as it is.
            if (int.TryParse(GetValue("다중단가계산기준Buy", "0"), out val)) BuyMultiPriceBaseType = (MultiPriceBaseType)val;
            if (int.TryParse(GetValue("다중단가계산기준Sale", "0"), out val)) SaleMultiPriceBaseType = (MultiPriceBaseType)val;

            LastBeginMonth = GetValue("최종기초년월", "000000");
            if (!DateTime.TryParse(GetValue("최종마감일자", "1900-01-01"), out LastClosingDate)) LastClosingDate = new DateTime(1900, 1, 1);

            if (int.TryParse(GetValue("박스직접입력", "0"), out val)) OptBoxInput = val == 1;

            g_sCardAccount_Buy = GetValue("신용카드계정과목(매입)", "25300");
            g_sCardAccount_Sale = GetValue("신용카드계정과목(매출)", "12000");

            if (int.TryParse(GetValue("실시간잔액여부", "1"), out val)) OptRealBalanceYn = val == 1;
            if (int.TryParse(GetValue("계산서발행매출잠금", "0"), out val)) OptLockTaxedSale = val == 1;
            if (int.TryParse(GetValue("점검복구대상수집여부", "0"), out val)) OptRepairCollectYn = val == 1;

            // addon
            if (int.TryParse(GetValue("addon_세트관리", "0"), out val)) AddonProductSet = val == 652852; // 세트사용여부
            if (AddonProductSet && int.TryParse(GetValue("세트상품처리방식", "0"), out val)) ProductSetType = val;

            if (int.TryParse(GetValue("addon_박스관리2", "0"), out val)) AddonBoxManage2 = val == 475813; // 박스관리
            if (int.TryParse(GetValue("addon_포인트관리", "0"), out val)) AddonPointManage = val == 931745; // 포인트 관리
            if (int.TryParse(GetValue("addon_프로젝트관리", "0"), out val)) AddonProjectManage = val == 518981; // 프로젝트 관리
            if (int.TryParse(GetValue("addon_거래처통합관리", "0"), out val)) AddonCustShare = val == 330524; // 이비즈와 연동되는 거래처 정보 통합
            if (int.TryParse(GetValue("addon_자동발주", "0"), out val)) AddonAutoBuyOrder = val == 814787;
            if (int.TryParse(GetValue("addon_POS매출거래처일괄변경", "0"), out val)) AddonPosCustomerChange = val == 137912;
            if (int.TryParse(GetValue("addon_피플앤피쉬", "0"), out val)) AddonPeoplefish = val == 138396; // 피플앤피쉬
            if (int.TryParse(GetValue("addon_쇼핑몰연동", "0"), out val)) AddonShopManage = val == 180514; // 쇼핑몰 연동 (카페24)
            if (int.TryParse(GetValue("addon_CMS연동", "0"), out val)) AddonCMSLink = val == 178896; // CMS 연동
            if (int.TryParse(GetValue("addon_축산물이력제", "0"), out val)) AddonChukSan = val == 146684; // 축산물 이력제
            if (int.TryParse(GetValue("거래처관리코드길이", "20"), out val)) g_iCCode2MAXLength = val;

            return true;
        }

        /// <summary>
        /// With _isRealTime set, each call reads from the database through GetMaxData and neither
        /// consults nor updates the cache; an empty result maps to _defaultValue. Otherwise the
        /// answer comes from the dictionary that LoadAllOptions filled.
        /// </summary>
        public string GetValue(string _key, string _defaultValue, bool _isRealTime = false)
        {
            if (_isRealTime)
            {
                string strDb = m_db.GetMaxData("options", "optvalue", "optname = '" + EscapeSql(_key) + "'");
                if (strDb == string.Empty) return _defaultValue;

                return strDb;
            }

            string strValue;
            if (!m_data.TryGetValue(_key, out strValue)) return _defaultValue;
            return strValue;
        }

        /// <summary>
        /// Checks whether the row exists, then issues an UPDATE or an INSERT. If the affected-row
        /// count is zero or less it returns false and leaves the cache untouched. The key passes
        /// through EscapeSql only in the existence check and the WHERE clause; in the INSERT it
        /// goes through InsertAppendA.
        /// </summary>
        public bool SetValue(string _key, string _value)
        {
            string strSql;

            if (m_db.IsExistRow("options", string.Format("optname='{0}'", EscapeSql(_key))))
            {
                StringBuilder sbSql = new StringBuilder();
                strSql = "UPDATE options SET ";
                m_db.UpdateAppendA(sbSql, "optvalue", _value);
                sbSql.AppendFormat(" WHERE optname = '{0}'", EscapeSql(_key));
                strSql += sbSql.ToString();

                if (m_db.ExecuteNonQuery(strSql) <= 0) return false;
            }
            else
            {
                StringBuilder sbSql = new StringBuilder();
                strSql = "INSERT INTO options (optname, optvalue) VALUES (";
                m_db.InsertAppendA(sbSql, _key);
                m_db.InsertAppendA(sbSql, _value);
                sbSql.Append(")");
                strSql += sbSql.ToString();

                if (m_db.ExecuteNonQuery(strSql) <= 0) return false;
            }

            if (m_data.ContainsKey(_key))
                m_data[_key] = _value;
            else
                m_data.Add(_key, _value);

            return true;
        }

        /// <summary>
        /// Turns the yyyyMM begin month into "yyyy-MM" text for _destDate. For example, with
        /// LastBeginMonth "202401" a date in March 2024 gives 202403, which is later, so "2024-01"
        /// is returned with no query. A date in December 2023 gives 202312, so cust_base is asked
        /// for the greatest yyyymm up to 202312, and a result of 202301 becomes "2023-01".
        /// </summary>
        public static string GetLastBeginMonth(Database _db, DateTime _destDate)
        {
            // "000000" is the default LoadAllOptions writes when no begin month is stored.
            if (LastBeginMonth == "000000") return "0000-00";

            int iDestYyyymm = int.Parse(_destDate.ToString("yyyyMM"));
            // DateTime.MinValue requests the latest begin month whatever the date.
            if (_destDate == DateTime.MinValue || iDestYyyymm > int.Parse(LastBeginMonth))
            {
                return string.Format("{0}-{1}", LastBeginMonth.Substring(0, 4), LastBeginMonth.Substring(4, 2));
            }

            string strSql = string.Format("SELECT MAX(yyyymm) FROM cust_base WHERE yyyymm <= {0}", iDestYyyymm);
            string strLast = _db.ExecuteScalar(strSql);
            // An empty or "0" result means no earlier month was found, and it gives the same
            // "0000-00" placeholder.
            if ((strLast == string.Empty) || (strLast == "0"))
            {
                strLast = "0000-00";
            }
            else
            {
                // Inserting a dash after the fourth character turns 202301 into 2023-01.
                strLast = strLast.Insert(4, "-");
            }

            return strLast;
        }

        public void LoadSmartPhoneOption()
        {
        }

        /// <summary>
        /// Works like GetValue, except the real-time read goes to _db. The cached branch still
        /// reads this instance's dictionary.
        /// </summary>
        public string GetValue_Agency(string _key, string _defaultValue, Database _db, bool _isRealTime = false)
        {
            if (_isRealTime)
            {
                string strDb = _db.GetMaxData("options", "optvalue", "optname = '" + EscapeSql(_key) + "'");
                if (strDb == string.Empty) return _defaultValue;

                return strDb;
            }

            string strValue;
            if (!m_data.TryGetValue(_key, out strValue)) return _defaultValue;
            return strValue;
        }

        /// <summary>
        /// Performs the same UPDATE-or-INSERT as SetValue but on _db. After success it also stores
        /// the value in this instance's dictionary, so a later cached GetValue returns it.
        /// </summary>
        public bool SetValue_Agency(string _key, string _value, Database _db)
        {
            string strSql;

            if (_db.IsExistRow("options", string.Format("optname='{0}'", EscapeSql(_key))))
            {
                StringBuilder sbSql = new StringBuilder();
                strSql = "UPDATE options SET ";
                _db.UpdateAppendA(sbSql, "optvalue", _value);
                sbSql.AppendFormat(" WHERE optname = '{0}'", EscapeSql(_key));
                strSql += sbSql.ToString();

                if (_db.ExecuteNonQuery(strSql) <= 0) return false;
            }
            else
            {
                StringBuilder sbSql = new StringBuilder();
                strSql = "INSERT INTO options (optname, optvalue) VALUES (";
                _db.InsertAppendA(sbSql, _key);
                _db.InsertAppendA(sbSql, _value);
                sbSql.Append(")");
                strSql += sbSql.ToString();

                if (_db.ExecuteNonQuery(strSql) <= 0) return false;
            }

            if (m_data.ContainsKey(_key))
                m_data[_key] = _value;
            else
                m_data.Add(_key, _value);

            return true;
        }
    }
}
