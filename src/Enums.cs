/*
 * Shared enums and delegates for sales, orders, POS slips, payments, input paths, saving, tax and
 * FTP progress. Most enums give each member an explicit number, so a member's integer value stays
 * the same if others are added or reordered.
 */
using System.Data;

namespace ELVONIX
{
    // 로컬 : 일반매출/반품/폐기
    // 로컬 : 안주시는 증정
    // 로컬 : 정상입고/반품입고

    // 일반매출/반품/폐기/무상증정/샘플
    // 사용하지 않음/일반입고/반품입고

    public enum SaleType
    {
        /// <summary>
        /// Values are grouped in tens: 0 for a normal sale, 10 and 11 for return and discard, and
        /// 20 to 22 for free additions, gifts and samples.
        /// </summary>
        Normal = 0,
        Return = 10,
        Discard = 11,
        FreeAddition = 20,
        Gift = 21,
        Sample = 22
    }
    public enum SaleTypesCategory
    {
        NormalCategory = 0, // 일반매출/증정
        ReturnCategory = 1, // 반품
        FreeCategory = 2 // 폐기
    }
    public enum OrderProceedType
    {
        Delivery = 0,
        OrderCancel = 1,
        Keeping = 2,
        Delay = 3
    }
    public enum PosFindSlipReturnType
    {
        NONE = 0,
        RECV_CANCEL = 1,
        MINUS_ALL = 2,
        RESALE = 3
    }

    #region Constant 상수

    // * AppKind
    public enum AppKinds
    {
        CS = 0,
        LOCAL = 1
    }
    #region ETC

    // Multi-Price
    public enum MultiPriceBaseType
    {
        BuyPrice = 0, // 매입
        SalePrice = 1, // 매출
        BasePrice = 2 // 기준
    }

    #endregion
    #region 수금
    public enum PaymentType
    {
        CASH = 0,
        CREDIT_CARD = 1,
        BANK_BOOK = 2,
        BILL_NOTE = 3,
        SET_OFF = 4
    }

    #endregion


    #region 전표 입력 방식
    public enum DataInputPath // 사용하는 곳: saltax.c생성, day_work, offinvn
    {
        /// <summary>
        /// Values are spaced in bands with gaps between them, such as 10 and 11 for POS, 20 and 21
        /// for PDA, and 50 to 56 for the ACNT_AUTO entries.
        /// </summary>
        NONE = 0,
        BASIC = 1,
        OFFLINE_BASIC = 2,
        POS = 10,
        OFFLINE_POS = 11,
        PDA_L = 20,
        PDA_R = 21,
        EXCEL = 30,
        BASIC_MOVE = 39,
        BASIC_COPY = 40,
        ORDER_EXPORT = 41,
        ESTIMATE_EXPORT = 42,
        SALE_EXPORT = 43,
        ORDER_DETAIL_TO_SALE = 45,
        ONLINE_ORDER_AUTO_SALE = 46, // 온라인 주문서 입력 -> 매출 등록
        SALE_AUTO_BUY = 47, // 매출 자동매입
        TAX_AUTO_SALE = 48, // 세금계산서 -> 매출 등록
        ACNT_AUTO_PC = 50,
        ACNT_AUTO_BUY = 51, // 매출매입시 자동분개
        ACNT_AUTO_SALE = 52,
        ACNT_AUTO_PAY = 53,
        ACNT_AUTO_RECV = 54,
        ACNT_AUTO_TAX_BUY = 55,
        ACNT_AUTO_TAX_SALE = 56,
        SMART_WEP = 60,
        ANDROID_APP = 61,
        WEB_ORDER = 70,                  // 웹 주문
        BANKBOOKLOG = 80,

        ORDERSHOP = 98,		//	주문서 관리에서 입력된 주문서
        PRODUCTNEWORDER = 99  // 웹에서의 일반 주문
    }
    #endregion


    public enum AccountCustType
    {
        None = 0,
        Normal = 1,
        Bankbook = 2,
        CreditCard = 3
    }
    #endregion
    #region FTP Network Event Handler
    public delegate void AddLocalColumnsHandler(DataTable dtTable);
    /// <summary>
    /// Callers that omit the argument pass -1 as the insert position.
    /// </summary>
    public delegate DataRow AddNewRowHandler(int _insertPos = -1);

    #region FTP
    public enum RetunBackupType
    {
        SERVERBACKUP = 0,
        HARDBACKUP = 1,
        EXIT = 2,
        CANCEL = 3
    }

    // 파일 보낼 때 : 전송 완료 됨 +  파일명, 
    public delegate void FTPDownloadTotalSizeHandle(
        long totalSize, // 전송량
        string sFileName,
        string sBigo);

    /// <summary>
    /// The received size is an int, while the total size in the handler above is a long.
    /// </summary>
    public delegate void FTPDownloadReceivedSizeHandle(
        int RcvSize, // 현재 남은 전송량
        string sFileName,
        string sBigo);

    public delegate void FTPDownloadFinished(
        bool bSuccess,
        string sFileName,
        string sBigo);
    #endregion
    # endregion event

    #region TakeTaxControl
    /// <summary>
    /// Carries the same code and save mode as SaveWindowDelegate, plus whether the customer is for
    /// buying, selling or both.
    /// </summary>
    public delegate void SaveCustomerWindowDelegate(string _code, SaveMode _saveMode, BizMode _bizMode);
    #endregion
    public delegate void SaveWindowDelegate(string _code, SaveMode _saveMode);
    /// <summary>
    /// No explicit numbers here: NONE is 0 and VIEW is 4 by declaration order, so inserting a
    /// member renumbers the ones after it. The same holds for BizMode, where BUY, SALE and BOTH are
    /// 0, 1 and 2.
    /// </summary>
    public enum SaveMode { NONE, ADDNEW, EDIT, COPY, VIEW }
    public enum BizMode
    {
        BUY,
        SALE,
        BOTH
    }

    // 거래처 계정종류
    public enum AccountBookType
    {
        None = 0,
        PaymentVoucher = 1,
        DepositSlip = 2,
        Debit = 3,
        Credit = 4
    }
    /// <summary>
    /// Debit and Credit are 0 and 1 here but 3 and 4 in AccountBookType, so converting between the
    /// two through their integer values does not keep the names matched.
    /// </summary>
    public enum AccountDrCrType
    {
        Debit = 0,
        Credit = 1
    }
    #region 출력설정
    // 가격 부가가치세
    public enum TaxCalculateType
    {
        // 간이는 영세율 대체  
        NO_TAX = 0,
        /// <summary>
        /// ZERO_TAX is 3 here but 2 in TaxType; the two enums share the name, not the number.
        /// </summary>
        INCLUDE = 1,
        ADD_TAX = 2,
        ZERO_TAX = 3
    }
    public enum TaxType
    {
        FREE_TAX = 0,
        NORMAL_TAX = 1,
        ZERO_TAX = 2
    }

    #endregion

    // 계열사 제품분류코드 관리
    public enum ProductMakerOrUnit
    {
        MAKER_MANGE = 0, // 제조원 분류 
        UNIT_MANAGE = 1  // 단위 분류
    }

}
