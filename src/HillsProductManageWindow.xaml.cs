/*
 * Maintains a product code list in hills_product and pushes it to the agencies stored in
 * agency_list, using two DevExpress grids on one window. The product grid is bound to
 * m_dtTable_Prod, which always ends with a blank entry row. Cell edits in that grid are written to
 * the database as soon as they are made. Delete removes the selected codes one by one, and the
 * trailing blank row is never deleted. Sync passes the loaded product table to
 * ModSyncProd.SyncProd for each selected agency and stamps the agency's prodsync_date when that
 * sync succeeds. Excel upload must run in order (OpenFile, InitExcelSheet, LoadExcelSheet,
 * ProdNewUpload); it replaces the whole product table from the first column of a sheet, reloads
 * both grids, then syncs every agency.
 */
using DevExpress.Xpf.Grid;
using MjLib;
using MjLib.DB;
using MjWpfControls;
using MjWpfForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ELVONIX.BaseClasses;
using ELVONIX.DbObject;
using ELVONIX.Modules;
using ELVONIX.Properties;
using Microsoft.Win32;

namespace ELVONIX
{
    public partial class HillsProductManageWindow : Window
    {
        #region 생성자, Private 변수, 속성

        /// <summary>
        /// Database object for hills_product, used for inserting rows, checking and running
        /// deletes, and creating the blank entry row.
        /// </summary>
        HillsProductTable   m_dbObject_Prod = null;
        /// <summary>
        /// Data source of the product grid, rebuilt on each refresh; its last row is the blank
        /// entry row added by AddNewRow, and DeleteDetail relies on that row being last.
        /// </summary>
        DataTable           m_dtTable_Prod  = null;

        /// <summary>
        /// Data source of the agency grid; its selected rows are the targets of a product sync.
        /// </summary>
        private DataTable   m_dtTable       = null;

        /// <summary>
        /// Form settings; the grid settings below are looked up by this object's ID, so both grids
        /// share one grid configuration.
        /// </summary>
        private IConfigManager  m_cfgForm = null;
        private IConfigManager  m_cfgGrid = null;

        // 파일 정보
        private string m_FilePath = string.Empty;
        /// <summary>
        /// Upload buffer with hills_product's columns, created by SetUpLoadDataTable, filled by
        /// LoadExcelSheet and written out by ProdNewUpload.
        /// </summary>
        DataTable m_dtTable_UpLoad = null;

        public HillsProductManageWindow()
        {
            this.InitializeComponent();

            m_cfgForm = GMod.GetUserConfig(this.GetType().Name);
            m_cfgGrid = GMod.GetUserGridConfig(m_cfgForm.GetID());

            // Bound to the shared GVar.Db connection, the same one used by the queries in this
            // window.
            m_dbObject_Prod = new HillsProductTable(GVar.Db);
        }

        #endregion

        #region 초기화

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grids are styled only after the common load step succeeds; data is not read
            // until ContentRendered.
            if (!GMod.WindowLoadedCommon(this, m_cfgForm)) { this.Close(); return; } // 공통처리 오류발생시 창닫기

            InitSpread_Prod();
            InitSpread();
        }

        private void InitSpread()
        {
            dataGrid1.SetMjStyle(m_cfgGrid, this,
                MjWpfControls.MjDataGrid.MjDataGridStyle.ReadOnly
                , MjWpfControls.MjDataGrid.CustomSummaryType.None
                , useFilter: true);
        }

        private void InitSpread_Prod()
        {
            dataGrid_Prod.SetMjStyle(m_cfgGrid, this,
                MjWpfControls.MjDataGrid.MjDataGridStyle.ReadOnly
                , MjWpfControls.MjDataGrid.CustomSummaryType.None
                , useFilter: true);
        }

        /// <summary>
        /// WPF raises ContentRendered after Loaded, once the window has drawn, so both grids are
        /// already styled when the first query runs.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.RefreshSheet();
        }

        #endregion

        #region 닫기

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            GMod.WindowClosingCommon(this, m_cfgForm); // 공통처리

            // Layouts of both grids are saved on every close, after the common closing step.
            dataGrid1.MjSaveLayout();
            dataGrid_Prod.MjSaveLayout();
        }

        #endregion

        #region Key 입력 처리

        /// <summary>
        /// Handled in the preview phase so the shortcuts work whichever control has focus; each one
        /// fires only with no modifier, so Shift+F5, for example, does nothing here.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F4:    // 상품정보 행삭제
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnDel);
                    }
                    break;

                case Key.F5: // 조회
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnQuery);
                    }
                    break;

                case Key.F8:  // 동기화
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnSync);
                    }
                    break;

                case Key.F9:  // 상품정보 엑셀 업로드
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                    {
                        ControlsUtil.PerformClick(btnExcelUpload);
                    }
                    break;
            }
        }

        #endregion

        #region 버튼 이벤트

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshSheet();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region 초기 화면 조회

        /// <summary>
        /// Products are loaded before agencies, and the wait cursor is set back to the arrow after
        /// both loads finish.
        /// </summary>
        private void RefreshSheet()
        {
            this.Cursor = Cursors.Wait;

            // 상품리스트
            this.RefreshSheet_Prod();

            // 대리점
            this.RefreshSheet_Main();

            this.Cursor = Cursors.Arrow;
        }

        // 상품리스트
        private void RefreshSheet_Prod()
        {
            string strQuery = string.Empty;

            strQuery = "SELECT";
            strQuery += " a.code, a.name, a.data_created, a.data_updated, a.ordercnt";
            strQuery += " FROM hills_product AS a";
            // Sorted by ordercnt, the sequence number that the Excel upload assigns from 1 upward.
            strQuery += " ORDER BY a.ordercnt";

            // The previous table is disposed before the grid is rebound to the newly read one.
            if (m_dtTable_Prod != null) { m_dtTable_Prod.Dispose(); }

            m_dtTable_Prod = GVar.Db.GetDataTable(strQuery, true);

            // 기본키 지정
            GVar.Db.CreateTablePrimaryKey(m_dtTable_Prod, new string[] { "code" });
            // The primary key is set before binding, so the grid receives a table already keyed on
            // code.
            dataGrid_Prod.ItemsSource = m_dtTable_Prod;

            // 신규행추가
            this.AddNewRow();
        }

        // 대리점
        private void RefreshSheet_Main()
        {
            string strQuery = string.Empty;

            strQuery = "SELECT";
            strQuery += " a.code, a.agency_id, a.agency_name, a.agency_cust_arias,";
            strQuery += " a.agency_name_sale, a.agency_name_stock, a.agency_name_cust,";
            strQuery += " a.agency_dbip, a.agency_dbname, a.agency_type,";
            strQuery += " a.use_yn, a.data_created, a.prodsync_date";
            strQuery += " FROM agency_list AS a";
            // Listed by agency code, which is also the key used later when stamping the sync date.
            strQuery += " ORDER BY a.code";

            if (m_dtTable != null) { m_dtTable.Dispose(); }

            m_dtTable = GVar.Db.GetDataTable(strQuery, true);

            // 기본키 지정
            GVar.Db.CreateTablePrimaryKey(m_dtTable, new string[] { "code" });
            dataGrid1.ItemsSource = m_dtTable;
        }

        #endregion

        #region 상품 동기화

        private void btnSync_Click(object sender, RoutedEventArgs e)
        {
            this.ProdSyncMain();
        }

        /// <summary>
        /// Runs validation, then the sync, then reloads only the agency grid so that the new
        /// prodsync_date values show.
        /// </summary>
        private void ProdSyncMain()
        {
            if (!this.IsSyncValid())
            {
                return;
            }

            this.ProdSync();

            this.RefreshSheet_Main();
        }

        /// <summary>
        /// A missing table and an empty table give the same message; when neither applies, at least
        /// one agency row must be selected.
        /// </summary>
        private bool IsSyncValid()
        {
            // 대리점
            if (m_dtTable == null)
            {
                MessageBox.Show("[동기화]를 처리할 대리점 내역이 없습니다.", "확인");
                return false;
            }

            if (m_dtTable.Rows.Count == 0)
            {
                MessageBox.Show("[동기화]를 처리할 대리점 내역이 없습니다.", "확인");
                return false;
            }

            if (dataGrid1.SelectedItems.Count == 0)
            {
                MessageBox.Show("[동기화]를 처리할 대리점을 선택하여 주십시오", "확인");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each selected agency is synced in turn, and a failed sync does not stop the loop. The
        /// sync date is written only for agencies whose sync returned true, and the progress bar
        /// advances for every agency.
        /// </summary>
        private void ProdSync()
        {
            int allCnt = dataGrid1.SelectedItems.Count;

            // 진행상태바
            ProgressDialog progress = new ProgressDialog();
            progress.Show(this.Owner, "상품동기화 처리중..", allCnt);

            foreach (DataRowView row in dataGrid1.SelectedItems)
            {
                DataRow nRow = row.Row;

                if (this.ProdSync_Det(nRow))
                {
                    this.UpdateSyncDate(nRow);
                }

                // 진행상태바
                progress.Increase();
            }

            progress.Close();
        }

        private bool ProdSync_Det(DataRow _nRow)
        {
            // Every agency receives the product table currently held by the window, not a fresh
            // read from the database.
            return ModSyncProd.SyncProd(m_dtTable_Prod, _nRow);
        }


        private void UpdateSyncDate(DataRow _nRow)
        {
            string strQuery = string.Empty;

            strQuery = "UPDATE agency_list AS a SET";
            // NOW() stamps the database server's time rather than the client's.
            strQuery += " a.prodsync_date = NOW()";
            strQuery += " WHERE";
            strQuery += " a.code = " + _nRow["code"].ToString();

            // The silent call's result is not checked, so a failed stamp does not change the sync
            // outcome.
            GVar.Db.ExecuteNonQuerySilent(strQuery);
        }

        #endregion

        #region Spread - User Define Data 처리

        /// <summary>
        /// Fills the unbound agency type column. A DBNull agency_type gives empty text, 0 gives the
        /// first label, and any other number, such as 1 or 2, gives the second label.
        /// </summary>
        private void dataGrid1_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.IsGetData && e.Column == col_agency_type_name)
            {
                string strData = string.Empty;
                if (!object.Equals(e.GetListSourceFieldValue("agency_type"), DBNull.Value))
                {
                    if (Convert.ToInt32(e.GetListSourceFieldValue("agency_type")) == 0)
                    {
                        strData = "천년2계열";
                    }
                    else
                    {
                        strData = "천년3계열";
                    }
                }

                e.Value = strData;
            }
        }

        #endregion
    }

    // 행추가, 열추가, 변경저장, 삭제
    public partial class HillsProductManageWindow : Window
    {
        #region 버튼 이벤트

        // 행삭제
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The success message appears only when at least one row was actually deleted; focus
            // goes back to the product grid in either case.
            this.Cursor = Cursors.Wait;

            // 삭제처리
            if (this.DeleteDetail(false) > 0)
            {
                FloatMsg.Show(Properties.Resources.MSG_DEL_SUCC, this);
            }

            dataGrid_Prod.View.Focus();
            this.Cursor = Cursors.Arrow;
        }

        #endregion

        #region 행삭제

        /// <summary>
        /// Returns the number of codes removed from the database. When the argument is true, every
        /// row is selected and a different confirmation message is shown.
        /// </summary>
        private int DeleteDetail(bool _isAllDelete)
        {
            if (m_dtTable_Prod == null) { return 0; }
            // A table with a single row holds only the blank entry row, so there is nothing to
            // delete.
            if (m_dtTable_Prod.Rows.Count <= 1) { return 0; } // 마지막 Row는 삭제하지 않으므로 최소갯수는 2임


            bool isOneRowSelectToSelect = false;
            if (!_isAllDelete)
            {
                // With nothing selected, the focused row is selected instead, and the flag records
                // this so the selection can be undone if the delete is cancelled.
                if (dataGrid_Prod.SelectedItems.Count == 0)
                {
                    dataGrid_Prod.SelectItem(dataview_Prod.FocusedRowHandle);
                    isOneRowSelectToSelect = true;
                }
            }
            else
            {
                dataGrid_Prod.SelectAll();
                isOneRowSelectToSelect = true;
            }


            // Row handle of the blank entry row, which is the last item in the list.
            int nLastRowHandle = dataGrid_Prod.GetRowHandleByListIndex(m_dtTable_Prod.Rows.Count - 1);

            // If the blank row is the only selected row, the delete is refused.
            if ((dataGrid_Prod.SelectedItems.Count == 1) && (dataGrid_Prod.GetSelectedRowHandles()[0] == nLastRowHandle))
            {
                MsgBox.ShowInformation(Properties.Resources.MSG_DEL_LAST_ROW);

                if (isOneRowSelectToSelect)
                {
                    dataGrid_Prod.UnselectAll();
                }

                return 0;
            }

            // Otherwise the blank row is dropped from the selection, so the count in the prompt
            // leaves it out; three selected rows including the blank one show as 2.
            dataGrid_Prod.UnselectItem(nLastRowHandle);

            string strNotification = Properties.Resources.Str02600;
            string strMsgBox = string.Format(Properties.Resources.Str04025, Properties.Resources.MSG_DEL_YN, dataGrid_Prod.SelectedItems.Count);
            if (_isAllDelete)
            {
                strNotification = Properties.Resources.Str00003;
                strMsgBox = Properties.Resources.MSG_DEL_ALL_YN;
            }

            if (MsgBox.ShowYesNo(strMsgBox, strNotification) == MessageBoxResult.No)
            {
                if (isOneRowSelectToSelect)
                {
                    dataGrid_Prod.UnselectAll();
                }

                return 0;
            }


            // 선택한 코드를 배열에 담아둔다.
            string[] arrCodes = new string[dataGrid_Prod.SelectedItems.Count];
            int cnt = 0;
            foreach (DataRowView row in dataGrid_Prod.SelectedItems)
            {
                arrCodes[cnt++] = row["code"].ToString();
            }

            // 진행상태바
            ProgressDialog progress = null;
            // A progress bar is shown only when more than one code is being deleted.
            if (arrCodes.Length > 1)
            {
                progress = new ProgressDialog();
                progress.Show(this.Owner, Properties.Resources.Str04026, arrCodes.Length);
            }


            // 삭제처리
            int nDeleteCount = 0;
            for (int i = 0; i < arrCodes.Length; ++i)
            {
                // Deletion stops at the first code that fails validation or deletion, and the
                // progress bar still closes. The return value counts only the codes removed before
                // that.
                if (!m_dbObject_Prod.IsValidDelete(arrCodes[i]))
                {
                    if (m_dbObject_Prod.LastInvalidErrMessage != string.Empty)
                    {
                        MessageBox.Show(m_dbObject_Prod.LastInvalidErrMessage);
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.Str03985);
                    }

                    break;
                }

                if (!m_dbObject_Prod.DeleteRow(arrCodes[i]))
                {
                    break;
                }
                nDeleteCount++;

                // The in-memory row is removed only after the database delete succeeds, so the
                // grid and the table stay in step.
                GVar.Db.DataRowDelete(m_dtTable_Prod, arrCodes[i]);


                // 진행상태바
                if (progress != null)
                {
                    progress.Increase();
                }
            }


            // 진행상태바
            if (progress != null)
            {
                progress.Close();
            }

            return nDeleteCount;
        }

        #endregion
    }

    // 행보강 추가
    public partial class HillsProductManageWindow : Window
    {
        #region 데이터바인둥 시 추가동작

        /// <summary>
        /// When the current column changes because of Enter, focus moves on one more cell if the
        /// new column's AllowEditing is True or the column is not found; otherwise the focus stays
        /// where it is.
        /// </summary>
        private void dataGrid_Prod_CurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            // Ignores column changes raised before the window finishes initializing.
            if (!this.IsInitialized) { return; }

            // Column changes caused by the mouse or by Tab, with Enter not pressed, are left
            // alone.
            if (!Keyboard.IsKeyDown(Key.Return) && !dataGrid_Prod.IsEnterKeyPressed)
            {
                return;
            }

            if (!this.IsTabStopColumn(e.NewColumn.FieldName))
            {
                dataview_Prod.MoveNextCell();
            }
        }

        private bool IsTabStopColumn(string _fieldName)
        {
            bool bIsTabStop = true;
            if (dataGrid_Prod.Columns[_fieldName] == null)
            {
                return false;
            }

            // Only an explicit True counts here; a column whose AllowEditing is Default or False
            // makes this method return true.
            if ((DevExpress.Utils.DefaultBoolean)dataGrid_Prod.Columns[_fieldName].GetValue(ColumnBase.AllowEditingProperty) == DevExpress.Utils.DefaultBoolean.True)
            {
                bIsTabStop = false;
            }

            return bIsTabStop;
        }

        #endregion

        #region 상품리스트 변경처리

        // 상품 변경
        private void dataview_Prod_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.OldValue == e.Value) { return; }

            // The edit has already been applied to the row; the branches below either save it or
            // write the old value back.
            DataRow nRow = ((DataRowView)e.Row).Row;

            // An empty value is rejected, and the previous value is written back into the row.
            if (e.Value.ToString() == "")
            {
                MessageBox.Show("공백은 허용되지 않습니다.", "확인");
                nRow[e.Column.FieldName] = e.OldValue;
                return;
            }


            // An Added row is the blank entry row. Its code must be entered first, and entering it
            // inserts the row through SaveAdd; an edit to any other column of that row is undone.
            if (nRow.RowState == DataRowState.Added)
            {
                if (e.Column.FieldName != "code")
                {
                    MessageBox.Show("신규등록시 상품코드부터 등록하여 주십시오.", "확인");
                    nRow[e.Column.FieldName] = e.OldValue;
                    return;
                }

                if (!this.SaveAdd(nRow, e.Value.ToString()))
                {
                    nRow[e.Column.FieldName] = e.OldValue;
                    return;
                }
            }
            else
            {
                // 2016-04-01, 로컬DB 1.0.1 버전에서 DB정보 수정한 이력이 Proposed인 원본에 남아있어서 데이터는 비교해서 그라운드하지만
                // 트랜젝션이 Unchagned로 남아있어서 DBN ULL exception 처리되는 건을 수정함
                if (nRow.RowState == DataRowState.Unchanged && nRow.HasVersion(DataRowVersion.Proposed))
                {
                    nRow.EndEdit();
                }

                // 업데이트 하되 실패했을 경우 이전 값으로 되돌림.
                if (!this.SaveUpdate(nRow, e.Column.FieldName, e.Value.ToString(), e.OldValue.ToString()))
                {
                    // RejectChanges returns the row to its last accepted values, which undoes the
                    // grid edit that could not be saved.
                    nRow.RejectChanges();
                }
                else
                {
                    // The saved values are accepted, so a later failed edit goes back to them.
                    nRow.AcceptChanges();
                }
            }

            return;
        }

        // 편집기 (Text Editor) 열었을 때 값드래그 선택
        private void dataview_Prod_ShownEditor(object sender, EditorEventArgs e)
        {
            // Deferred through the dispatcher so that SelectAll runs after the current ShownEditor
            // handling has finished.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                e.Editor.SelectAll();
            }));
        }

        // 포커스가 들어왔을 때
        private void dataview_Prod_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens an editor whenever the grid view gains focus and has at least one row, which
            // lets typing start at once.
            if ((m_dtTable_Prod != null) && (m_dtTable_Prod.Rows.Count >= 1))
            {
                if (dataview_Prod.ActiveEditor == null)
                {
                    dataview_Prod.ShowEditor();
                }
            }
        }

        // 변경된 것 저장하기
        private bool SaveUpdate(DataRow _nRow, string _sFieldName, string _sRealValue, string _sOldValue)
        {
            // For a code change, the new code is checked against hills_product first. The row is
            // then matched by its old code, so changing A1 to B2 runs UPDATE ... SET code='B2'
            // WHERE code='A1'. Any column other than code is written to name.
            string sQuery = string.Empty;
            if (_sFieldName == "code")
            {
                sQuery = "SELECT COUNT(*) AS cnt FROM hills_product AS a WHERE a.code = '" + EscapeSql(_sRealValue) + "'";

                if (int.Parse(GVar.Db.ExecuteScalar(sQuery, true).ToString()) > 0)
                {
                    MessageBox.Show("해당상품코드는 이미 등록되어 있습니다.\n다시 등록하여 주십시오.", "확인");
                    return false;
                }
            }

            sQuery = "UPDATE hills_product AS a SET";
            if (_sFieldName == "code")
            {
                sQuery += " a.code = '" + EscapeSql(_sRealValue) + "'";
            }
            else
            {
                sQuery += " a.name = '" + EscapeSql(_sRealValue) + "'";
            }

            sQuery += " WHERE";
            if (_sFieldName == "code")
            {
                sQuery += " a.code = '" + EscapeSql(_sOldValue) + "'";
            }
            else
            {
                sQuery += " a.code = '" + EscapeSql(_nRow["code"].ToString()) + "'";
            }

            // Only a negative result counts as failure; an update that matches zero rows still
            // returns true.
            if (GVar.Db.ExecuteNonQuery(sQuery) < 0)
            {
                return false;
            }

            return true;
        }

        // 추가하기
        private bool SaveAdd(DataRow _nRow, string _sRealValue)
        {
            // Refuses a code that already exists in hills_product. After a successful insert it
            // appends a fresh blank row, so the list keeps exactly one trailing entry row.
            string sQuery = string.Empty;

            // 신규건에 대해 같은 코드로 데이터가 들어있는지 체크함
            sQuery = "SELECT COUNT(*) AS cnt FROM hills_product AS a WHERE a.code = '" + EscapeSql(_sRealValue) + "'";

            if (int.Parse(GVar.Db.ExecuteScalar(sQuery, true).ToString()) > 0)
            {
                MessageBox.Show("해당상품코드는 이미 등록되어 있습니다.\n다시 등록하여 주십시오.", "확인");
                return false;
            }

            if (m_dbObject_Prod.InsertRow(_nRow))
            {
                AddNewRow();
                return true;
            }

            return false;
        }

        // 문자열 값의 따옴표 처리
        private static string EscapeSql(string _value)
        {
            // Null becomes an empty string. Single quotes are doubled for every database, so
            // O'Neil becomes O''Neil. On MySQL, where backslash escapes inside string literals,
            // backslashes are also doubled, so a\b becomes a\\b.
            if (_value == null) { return string.Empty; }

            if (GVar.Db.DataBaseKind == Database.DbTypes.MySql)
            {
                _value = _value.Replace("\\", "\\\\");
            }

            return _value.Replace("'", "''");
        }

        // 신규 추가행 넣기
        private DataRow AddNewRow()
        {
            // GetNewRow creates the entry row for this table; name is set to an empty string
            // rather than left unset.
            DataRow nRow = m_dbObject_Prod.GetNewRow(m_dtTable_Prod);
            nRow["name"] = string.Empty;

            return nRow;
        }

        #endregion
    }

    // 상품리스트 엑셀업로드
    public partial class HillsProductManageWindow : Window
    {
        #region 상품리스트 엑셀 업로드

        /// <summary>
        /// The upload only continues if each step succeeds: pick a file, list its sheets, read the
        /// first listed sheet into the buffer, then replace the product table.
        /// </summary>
        private void btnExcelUpload_Click(object sender, RoutedEventArgs e)
        {
            if (!this.OpenFile())
            {
                MessageBox.Show("엑셀파일 [열기]가 실패하였습니다.", "확인");
                return;
            }

            this.Cursor = Cursors.Wait;

            // The cursor is set back to the arrow before returning when the sheet list cannot be
            // read.
            if (!this.InitExcelSheet())
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            this.Cursor = Cursors.Arrow;

            // 엑셀 파일 불러오기
            if (!this.LoadExcelSheet())
            {
                return;
            }

            // The upload continues only when the buffer exists and holds at least one row.
            if (m_dtTable_UpLoad == null) { return; }
            if (m_dtTable_UpLoad.Rows.Count == 0)
            {
                MessageBox.Show("엑셀파일에 업로드할 자료가 없습니다.", "확인");
                return;
            }

            // 상품리스트 신규갱신처리
            this.Cursor = Cursors.Wait;
            this.ProdNewUpload();
            this.Cursor = Cursors.Arrow;
        }


        // 파일열기
        private bool OpenFile()
        {
            // The path, the sheet list and the upload buffer are reset before the dialog opens, so
            // a cancelled dialog leaves nothing from an earlier upload.
            m_FilePath = string.Empty;
            cmbSheet.Items.Clear();
            this.SetUpLoadDataTable();

            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                openFileDialog.DefaultExt = ".xls"; // Required file extension 
                openFileDialog.Filter = "Excel file|*.xls;*.xlsx;*.xlsm"; // Optional file extensions

                bool? dlgResult = openFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool; both false and null are treated as a cancel.
                if (dlgResult == false)
                {
                    return false;
                }
                if (dlgResult == null)
                {
                    return false;
                }

                if (!System.IO.File.Exists(openFileDialog.FileName))
                {
                    MsgBox.ShowInformation(Properties.Resources.Str04393);
                    return false;
                }

                m_FilePath = openFileDialog.FileName;
            }
            catch (System.Exception _e)
            {
                MsgBox.ShowInformation(_e.Message);
                return false;
            }

            return true;
        }


        // 엑셀시트 가져오기
        private bool InitExcelSheet()
        {
            OleDbConnection conn = null;
            try
            {
                if (m_FilePath == "" || !File.Exists(m_FilePath))
                {
                    MsgBox.ShowInformation(Properties.Resources.Str04392);
                    return false;
                }

                conn = new OleDbConnection(GMod.GetExcelConnectString(m_FilePath));
                conn.Open();
                // The Tables schema lists both worksheets and named ranges, each in a TABLE_NAME
                // column.
                DataTable sheets = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                if (sheets == null)
                {
                    conn.Close();
                    MsgBox.ShowInformation(Properties.Resources.Str04391);
                    return false;
                }

                cmbSheet.Items.Clear();
                this.cmbSheet.DisplayMemberPath = "Value";
                this.cmbSheet.SelectedValuePath = "Key";

                List<KeyValuePair<string, string>> cbIt = new List<KeyValuePair<string, string>>();
                for (int i = 0; i < sheets.Rows.Count; ++i)
                {
                    // Names are split on '$'. A plain sheet such as Sheet1$ gives ["Sheet1", ""],
                    // while a range such as Sheet1$_FilterDatabase has a second part containing
                    // FilterDatabase and is skipped.
                    string[] arrOne = sheets.Rows[i]["TABLE_NAME"].ToString().Split('$');
                    if ((arrOne.Length > 1)
                        && (arrOne[1].Contains("FilterDatabase")
                        || arrOne[1].Contains("Print_Titles")
                        )
                    )
                    {
                        continue;
                    }

                    if (arrOne[0].Contains("DvListSource1"))
                    {
                        continue;
                    }

                    bool bExistData;
                    // Each remaining entry is read once, and entries with no rows are left out of
                    // the list.
                    using (OleDbDataReader reader = new OleDbCommand("SELECT * FROM [" + sheets.Rows[i]["TABLE_NAME"].ToString() + "]", conn).ExecuteReader())
                    {
                        bExistData = reader.HasRows;
                    }

                    if (!bExistData) { continue; }

                    // The key is the full TABLE_NAME, used later in the SELECT. The shown text is
                    // the part before '$' with quotes removed, so 'My Sheet$' is shown as My
                    // Sheet.
                    cmbSheet.Items.Add(new KeyValuePair<string, string>(sheets.Rows[i]["TABLE_NAME"].ToString(), arrOne[0].Replace("'", "").Trim()));
                }

                // The first listed sheet is selected, and the click handler loads this sheet
                // directly.
                cmbSheet.SelectedIndex = 0;

                conn.Close();
            }
            catch (InvalidOperationException)
            {
                MsgBox.ShowInformation(Properties.Resources.Str04426);

                // AccessDatabaseEngine.exe 설치파일 다운로드
                Process.Start("http://www.vendor.example/download/util/AccessDatabaseEngine.exe");
                return false;
            }
            catch (System.Exception _e)
            {
                MsgBox.ShowInformation(_e.Message);
                return false;
            }
            finally
            {
                // Closed on every path, so a failed read does not keep the file locked.
                if (conn != null) { conn.Close(); }
            }

            return true;
        }

        /// <summary>
        /// The code '-1' filter is used to get hills_product's column layout for the buffer; any
        /// row that matches would also be kept and would count as an existing code.
        /// </summary>
        private void SetUpLoadDataTable()
        {
            m_dtTable_UpLoad = null;

            string strQuery = "SELECT * FROM hills_product where code = '-1'";
            m_dtTable_UpLoad = GVar.Db.GetDataTable(strQuery, true);
        }


        // 엑셀 파일 불러오기
        private bool LoadExcelSheet()
        {
            // 순번 재임시
            int _ordercnt = 0;
            OleDbConnection conn = null;

            try
            {
                if (!this.IsValidExcelFile())
                {
                    return false;
                }

                conn = new OleDbConnection(GMod.GetExcelConnectString(m_FilePath));
                conn.Open();

                // SelectedValue is the full TABLE_NAME key stored by InitExcelSheet.
                OleDbCommand cmdSelect = new OleDbCommand("SELECT * FROM [" + cmbSheet.SelectedValue.ToString() + "]", conn);

                OleDbDataAdapter Adapter = new OleDbDataAdapter();
                Adapter.SelectCommand = cmdSelect;

                DataTable dtDummy = new DataTable();
                Adapter.Fill(dtDummy);

                conn.Close();

                if ((dtDummy != null)
                    && (dtDummy.Rows.Count > 0)
                    )
                {
                    foreach (DataRow _row in dtDummy.Rows)
                    {
                        // 빈값 건너뛴다.
                        if (_row[0].ToString().Trim() == "") { continue; }
                        // Quotes are doubled to fit DataTable.Select expression syntax, and codes
                        // already in the buffer are skipped.
                        if (m_dtTable_UpLoad.Select(" code = '" + _row[0].ToString().Replace("'", "''") + "'").Length > 0) { continue; }

                        _ordercnt++;

                        DataRow _nRow = m_dtTable_UpLoad.NewRow();

                        // 필드순서대로
                        _nRow["code"] = _row[0].ToString();
                        _nRow["name"] = string.Empty;
                        _nRow["ordercnt"] = _ordercnt;

                        m_dtTable_UpLoad.Rows.Add(_nRow);
                    }
                }
            }
            catch (System.Exception _e)
            {
                MsgBox.ShowInformation(_e.Message);
                return false;
            }
            finally
            {
                if (conn != null) { conn.Close(); }
            }

            return true;
        }

        /// <summary>
        /// Checks again that the file still exists and that a sheet is selected before the sheet is
        /// read.
        /// </summary>
        private bool IsValidExcelFile()
        {
            if ((m_FilePath == null) || (m_FilePath == string.Empty) || !File.Exists(m_FilePath))
            {
                MsgBox.ShowInformation(Properties.Resources.Str04392);
                return false;
            }

            if ((cmbSheet == null) || (cmbSheet.SelectedItem == null))
            {
                MsgBox.ShowInformation(Properties.Resources.Str04403);
                return false;
            }

            return true;
        }

        #endregion

        #region 상품리스트 엑셀 업로드 갱신처리

        private void ProdNewUpload()
        {
            StringBuilder query = new StringBuilder();
            StringBuilder allQuery = new StringBuilder();

            DataRow nRow;


            // 상품리스트 비우기
            string strQuery = string.Empty;

            // The whole list is cleared before any insert, so the uploaded sheet replaces the list
            // rather than merging into it. The delete and the inserts run in one transaction, so a
            // failed insert leaves the old list as it was.
            strQuery = "DELETE FROM hills_product";

            GVar.Db.ExecuteNonQuerySilent("START TRANSACTION");
            GVar.Db.ExecuteNonQuerySilent(strQuery);

            // Wait dialog shown over the main window while the rows are inserted.
            WaitDialog progress = new WaitDialog(Application.Current.MainWindow, "상품정보 신규갱신중..");

            allQuery.Clear();
            // Header ending in an open parenthesis; each row adds its values and the closing
            // parenthesis.
            string headerInsertSql = string.Format("INSERT INTO {0} (code, name, ordercnt, data_created) VALUES (", "hills_product");
            allQuery.Append(headerInsertSql);

            // 상품리스트 업로드
            for (int i = 0; i < m_dtTable_UpLoad.Rows.Count; ++i)
            {
                query.Clear();

                nRow = m_dtTable_UpLoad.Rows[i];
                // Values are appended in the header's column order, followed by NOW() for
                // data_created.
                GVar.Db.InsertAppendA(query, nRow["code"]);
                GVar.Db.InsertAppendA(query, nRow["name"]);

                GVar.Db.InsertAppendN(query, nRow["ordercnt"]);
                query.Append(", NOW()");
                query.Append(")");

                // On MySQL, rows are gathered into one multi-row VALUES list joined by "), (", and
                // the buffer is flushed only after it grows past 700000 characters. On other
                // databases the buffer is run on every pass once it holds a row, so each INSERT
                // carries one row. For three rows on MySQL, the final call runs one statement with
                // three tuples.
                if (GVar.Db.DataBaseKind != Database.DbTypes.MySql || allQuery.Length > 700000)
                {
                    if (allQuery.ToString() != headerInsertSql)
                    {
                        // Zero affected rows is treated as a failure, the same as a negative
                        // result.
                        if (GVar.Db.ExecuteNonQuery(allQuery.ToString()) <= 0)
                        {
                            // A failed statement stops the upload. The final call below still
                            // runs whatever is buffered, and a failure there rolls back.
                            break;
                        }

                        allQuery.Clear();
                        allQuery.Append(headerInsertSql);
                    }
                }
                else
                {
                    if (i > 0)
                    {
                        allQuery.Append(", (");
                    }
                }

                allQuery.Append(query.ToString());
            }

            // The buffer always holds at least one tuple here, because the caller requires at
            // least one upload row; a failure rolls back the delete together with the inserts.
            if (GVar.Db.ExecuteNonQuery(allQuery.ToString()) <= 0)
            {
                GVar.Db.ExecuteNonQuerySilent("ROLLBACK");
                progress.Close();
                return;
            }

            GVar.Db.ExecuteNonQuerySilent("COMMIT");
            progress.Close();


            // 화면 재조회
            this.RefreshSheet();


            // 동기화
            dataGrid1.SelectAll();
            this.ProdSyncMain();
        }

        #endregion
    }

    // 엑셀내보내기
    public partial class HillsProductManageWindow : Window
    {
        /// <summary>
        /// Exports the product grid's contents to Excel through the shared GMod routine.
        /// </summary>
        private void btnExcel_Click(object sender, RoutedEventArgs e)
        {
            GMod.ExportToExcel(dataGrid_Prod);
        }
    }
}
