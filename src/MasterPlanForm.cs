/*
 * Runs the master production plan bill form: a list page whose grid (devGridView1) shows bills
 * found by the filter, and an edit page with one header, a goods-detail grid and a size-detail
 * grid, all backed by the shared DataSet _DsMain. Focusing a list row calls ShowData, which
 * reloads that bill and copies it into _DsMain in place, so the bindings made once in
 * SetDataBinding stay valid. Toolbar handlers move CurrentEditStatus between Browse, New and
 * Modify, and SetControlStatus then locks or unlocks controls. Goods rows arrive by typing,
 * barcode scans, import or the pmViewer1 grid, and each path resets row flags and fills price,
 * delivery date and supplier. The Load handler must run ToolbarSetting before anything reads
 * _BarManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip.BillExchange;
using Torvoza.Eip.ReportManager;
using Torvoza.Fgs.Agent;
using Regent;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;

namespace Torvoza.Eip
{
    /// <summary>
    /// 主生产计划单
    /// </summary>
    public class MasterPlanForm : FormBillNormal
    {
        /// <summary>
        /// Working copy of the displayed bill, holding the MAINTABLE header (at most one row),
        /// GOODDETAILTABLE and SIZEDETAIL. ShowData creates it on its first call and afterwards
        /// only refills it. It is never replaced, because the header editors are bound to its
        /// MAINTABLE and would lose their bindings on a new instance.
        /// </summary>
        private DataSet _DsMain;
        private const string MAINTABLE = "MasterPlan";
        private const string GOODDETAILTABLE = "MasterPlanGoods";
        private const string SIZEDETAIL = "MasterPlanDetail";

        /// <summary>
        /// Key column shared by the header, the list grid and the goods rows. It is used to look
        /// up, focus and delete list rows and to pass the bill id to the shared helpers.
        /// </summary>
        private const string BILLID = "MasterPlanID";
        private const string GOODSDETAILID = "MasterPlanGoodsID";
        private const string ModuleName = "主生产计划单";
        private const string FileName = "Torvoza.Eip.MasterPlan.dll";
        private const string ModuleID = "MasterPlan";
        private DataTable _DtImportInfo;
        /// <summary>
        /// Largest number of size columns, read from CacheManager in the Load handler. It stays 0
        /// until then, and is passed to the helpers that append quantity columns to SIZEDETAIL and
        /// that purge empty rows.
        /// </summary>
        private int _MaxSizeCount = 0;
        string LanguageModuleID = "MasterPlanForm";
        /// <summary>
        /// Supplier list loaded once by InitData. It validates Supply_No typed into the goods grid,
        /// supplies the default supplier in SetSupply, and is the source table of the supplier
        /// picker.
        /// </summary>
        private DataTable _DtSupply;
        /// <summary>
        /// Bill id given to the second constructor. When it is not blank, the Load handler searches
        /// for just that bill, focuses it and opens the edit tab.
        /// </summary>
        private string _MasterPlan;//打开带参数的窗体

        LinkControlManager linkManager = new LinkControlManager();

        private TextEdit txtMasterPlanID;
        private TextEdit txtManual_ID;
        private DateEdit deDate;
        private CheckEdit chkPosted;
        private MemoEdit txtRemark;
        private DevGridControl dgSizeDetail;
        private DevGridView gvSizeDetail;
        private DevGridControl dgGoodsDetail;
        private DevGridView gvGoodsDetail; 
        private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraEditors.SimpleButton btnFind; 
        private GoodsIntegrateInputer goodsIntegrateInputer1;
        private MasterPlanFilter masterPlanFilter1;
        private DevExpress.XtraEditors.PanelControl panelControl2;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private LinkLabel linkLabel1;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage3;
        private SplitContainerControl splitContainerControl1;
        /// <summary>
        /// Stays null until InitPmViwer assigns it from BusinessControlComm.InitPmViewerControl,
        /// which runs near the end of the Load handler. Only InitPmViewerData and InitPmViwer test
        /// it for null; the Save, New, ShowData and scan paths use it directly.
        /// </summary>
        private PmViewer pmViewer1 = null;
        private Label label5;
        private TextEdit txtGoodsDate;
        /// <summary>
        /// Button editor placed on the Supply_No column by dgGoodsDetail_DataSourceChanged.
        /// InitData wires its button to the supplier picker.
        /// </summary>
        private RepositoryItemButtonEdit buttonEdit = new RepositoryItemButtonEdit();
        private SimpleButton btnToPurchase;
        /// <summary>
        /// Created by ToolbarSetting during Load. SetControlStatus, ShowOperatInfo, the
        /// print-enable calls and both focus handlers dereference it, so they depend on Load having
        /// run first.
        /// </summary>
        private ToolbarManager _BarManager = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls and wires list focus, list data-source and scan-completed events.
        /// Toolbar, status bar, data and the pmViewer1 grid are set up later in the Load handler,
        /// not here.
        /// </summary>
        public MasterPlanForm()
        {
            InitializeComponent();

            this.devGridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(devGridView1_FocusedRowChanged);
            this.devGridControl1.DataSourceChanged += new EventHandler(devGridControl1_DataSourceChanged);

            goodsIntegrateInputer1.barcodeScan1.ScanCompleted += new EventHandler<EventArgs>(barcodeScan1_ScanCompleted);
        }

        /// <summary>
        /// Same wiring as the parameterless constructor. It also keeps billID so the Load handler
        /// can open that bill directly instead of waiting for a search.
        /// </summary>
        public MasterPlanForm(string billID)
        {
            InitializeComponent();
            this.devGridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(devGridView1_FocusedRowChanged);
            this.devGridControl1.DataSourceChanged += new EventHandler(devGridControl1_DataSourceChanged);

            goodsIntegrateInputer1.barcodeScan1.ScanCompleted += new EventHandler<EventArgs>(barcodeScan1_ScanCompleted);
            _MasterPlan = billID;
        }

        /// <summary>
        /// ShowData with an empty id reads BILLID from the newly focused list row, so the edit page
        /// always follows the list. Cancel calls this handler directly with null arguments to
        /// reload the focused bill. Afterwards the print-template items are enabled or disabled for
        /// the current edit status.
        /// </summary>
        void devGridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            ShowData("");
            BusinessCommon.SetPrintManageButtonEnable(CurrentEditStatus, (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Print)).DropDownControl);
        }
        /// <summary>
        /// Runs whenever the list grid receives a new source (search, a newly saved bill, or a
        /// preset bill on load). It restores the user's saved layout first, then sets the captions
        /// and fits the column widths.
        /// </summary>
        void devGridControl1_DataSourceChanged(object sender, EventArgs e)
        {
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, devGridView1, devGridView1.Name);
            // The field and caption arrays pair by index, twelve entries each, so a field and its
            // caption must always be added or removed together.
            GenericCommon.GridViewSetCaption(devGridView1, "", new string[] { BILLID, "PlanDate", "Posted", "GoodsDate", "Operator", "OperatorName", "PostUser", "PostUserName", "Manual_ID", "Quantity", "Flag", "Remark" }
                , new string[] { "单号", "日期", "审核", "货期", "制单人", "制单人名称", "审核人", "审核人名称", "手工单号", "数量", "已完成", "备注" });

            GenericCommon.GridViewBestFitColumns(devGridView1);
        }
        string GetCaption(string id)
        {
            return LanguageManager.GetLanguage(LanguageModuleID, id);
        }

        /// <summary>
        /// Creates _BarManager and attaches a handler to each toolbar item. It must run before
        /// SetControlStatus, ShowOperatInfo and the print-enable calls, all of which read
        /// _BarManager.
        /// </summary>
        private void ToolbarSetting()
        {
            _BarManager = new Torvoza.Controls.ToolbarManager(barNavigation, imageList1, barStatus);
            _BarManager.InitToolbarNormal();
            _BarManager.InsertToolBarItem(ToolbarItems.Separator, ToolbarItems.Determin);
            // Starts a visual group at the first link of the Determin item. Determin is reused
            // below as the manual-finish button.
            _BarManager.GetBarItem(ToolbarItems.Determin).Links[0].BeginGroup = true;
            _BarManager.GetBarItem(ToolbarItems.SelectFormat).Visibility = BarItemVisibility.Never;

            _BarManager.GetBarItem(ToolbarItems.Save).ItemClick += new ItemClickEventHandler(ToolbarSave_Click);
            _BarManager.GetBarItem(ToolbarItems.New).ItemClick += new ItemClickEventHandler(ToolbarNew_Click);
            _BarManager.GetBarItem(ToolbarItems.Modify).ItemClick += new ItemClickEventHandler(ToolbarModify_Click);
            _BarManager.GetBarItem(ToolbarItems.Delete).ItemClick += new ItemClickEventHandler(ToolbarDelete_Click);
            _BarManager.GetBarItem(ToolbarItems.Cancel).ItemClick += new ItemClickEventHandler(ToolbarCancel_Click);
            _BarManager.GetBarItem(ToolbarItems.Post).ItemClick += new ItemClickEventHandler(ToolbarPost_Click);
            _BarManager.GetBarItem(ToolbarItems.Print).ItemClick += new ItemClickEventHandler(ToolbarPrintPreview_Click);

            // Items 0 and 1 of the Print drop-down are wired to preview and design. A missing
            // drop-down is skipped, but a drop-down with fewer than two links would throw on the
            // index.
            PopupMenu pm = (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Print)).DropDownControl;
            if (pm != null)
            {
                pm.ItemLinks[0].Item.ItemClick += new ItemClickEventHandler(ToolbarPrintPreview_Click);
                pm.ItemLinks[1].Item.ItemClick += new ItemClickEventHandler(ToolbarPrintDesign_Click);
            }

            // For the Import drop-down, item 0 is single import and item 1 is batch import.
            // Clicking the Import button itself also runs single import.
            pm = (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Import)).DropDownControl;
            if (pm != null)
            {
                pm.ItemLinks[0].Item.ItemClick += new ItemClickEventHandler(ToolbarImport_Click);
                pm.ItemLinks[1].Item.ItemClick += new ItemClickEventHandler(this.ToolbarBatchImport_Click);
            }
            _BarManager.GetBarItem(ToolbarItems.Import).ItemClick += new ItemClickEventHandler(ToolbarImport_Click);

            //打印
            BusinessCommon.InitButtonItemPrint("MasterPlan", _BarManager, new ItemClickEventHandler(ToolbarPrintPreview_Click), new ItemClickEventHandler(barButtonItem_ItemClick));

            // Clicking the Export button itself exports with sizes vertical. In the drop-down,
            // item 0 exports horizontally and item 1 vertically.
            _BarManager.GetBarItem(ToolbarItems.Export).ItemClick += new ItemClickEventHandler(ToolbarVerticalExport_Click);
            pm = (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Export)).DropDownControl;
            if (pm != null)
            {
                pm.ItemLinks[0].Item.ItemClick += new ItemClickEventHandler(ToolbarHorizontalExport_Click);
                pm.ItemLinks[1].Item.ItemClick += new ItemClickEventHandler(ToolbarVerticalExport_Click);
            }

            // Determin becomes the manual-finish command. The "Charge" glyph key is assigned to
            // imageList1 in InitializeComponent.
            _BarManager.GetBarItem(ToolbarItems.Determin).Caption = LanguageManager.GetLanguage("", "", "完成");
            _BarManager.GetBarItem(ToolbarItems.Determin).Glyph = this.imageList1.Images["Charge"];
            _BarManager.GetBarItem(ToolbarItems.Determin).ItemClick += new ItemClickEventHandler(ToolbarFinishFlag_Click);
            // Without the MasterPlanComplete right the finish button is never shown.
            // SetControlStatus and ShowOperatInfo still set its enabled state.
            _BarManager.GetBarItem(ToolbarItems.Determin).Visibility = AccessRightManager.IsHaveRight("MasterPlanComplete") ? BarItemVisibility.Always : BarItemVisibility.Never;
            //权限
            AccessRightManager.SetAccessRight(this._BarManager, ModuleID);
        }
        /// <summary>
        /// Opens the print-template manager, using print data fetched with an empty id as its
        /// design data source. Afterwards it rebuilds the Print menu so any templates added or
        /// removed in the dialog show up.
        /// </summary>
        void barButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ModuleBillPrintManageForm BillPrintForm = new ModuleBillPrintManageForm();
            BillPrintForm.ModuleID = ModuleID;
            BillPrintForm.DesignDataSource1 = MasterPlan.GetPrintDataByID("");
            BillPrintForm.ShowDialog();
            BusinessCommon.InitButtonItemPrint("MasterPlan", _BarManager, new ItemClickEventHandler(ToolbarPrintPreview_Click), new ItemClickEventHandler(barButtonItem_ItemClick));
        }
        private void InitContextMenu()
        {
            // Layout saving covers three grids, and the view array and name array pair by index.
            // Picture display is attached to the goods grid only.
            ContextMenuManager contextMenu = new ContextMenuManager(this.popupMenuContext, this);
            contextMenu.InitSavePropertis(this.Name, GlobalObject.UserID, new DevGridView[] { devGridView1, gvGoodsDetail, gvSizeDetail }, new string[] { devGridView1.Name, gvGoodsDetail.Name, gvSizeDetail.Name });
            contextMenu.InitShowPicture(gvGoodsDetail);
        }
        /// <summary>
        /// 初始化状态栏
        /// </summary>
        private void InitStatusBar()
        {
            BusinessCommon.BillInitStatusBar(_BarManager, barStatus);
        }
        #region 工具栏

        /// <summary>
        /// Runs after ImportHelper.BillImport reports success into the _DsMain tables described by
        /// Export. Every goods row then gets ModifyLock, Check and Flag reset to 0. Rows without a
        /// usable delivery date get the plan date plus the lead days.
        /// </summary>
        private void ToolbarImport_Click(object sender, ItemClickEventArgs e)
        {
            if (ImportHelper.BillImport(Export()))
            {
                if (this._DsMain == null || this._DsMain.Tables[GOODDETAILTABLE] == null) return;
                string deliveryDate = string.Empty;
                // Lead days come from the hidden txtGoodsDate, whose n0 mask and KeyPress filter
                // admit only whole numbers.
                int goodsDate = ConvertService.ConvertToInt(this.txtGoodsDate.Text);
                // With deDate empty, deliveryDate stays empty and rows without a date keep no
                // date.
                if (deDate.Text.Length > 0)
                {
                    deliveryDate = deDate.DateTime.AddDays(goodsDate).ToShortDateString();
                }
                foreach (DataRow r in _DsMain.Tables[GOODDETAILTABLE].Select())
                {
                    r["ModifyLock"] = 0;
                    r["Check"] = 0;
                    r["Flag"] = 0;
                    // Only rows whose date converts to DateTime.MinValue get the default, so dates
                    // that came in with the import are kept. Example: plan date D with 7 lead days
                    // gives D+7 as a short date string.
                    if (r["Deliver_Date"] == null || ConvertService.ConvertToDateTime(r["Deliver_Date"]) == DateTime.MinValue)
                    {
                        if (deliveryDate.Length > 0)
                            r["Deliver_Date"] = deliveryDate;
                    }
                }
                // Called with null arguments to refresh the size grid and picture for the focused
                // goods row, as a real focus change would.
                this.gvGoodsDetail_FocusedRowChanged(null,null);
                BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "导入", txtMasterPlanID.Text.Trim(), "");
            }
        }
        /// <summary>
        /// 批量导入
        /// </summary>
        private void ToolbarBatchImport_Click(object sender, ItemClickEventArgs e)
        {
            // Batch import runs entirely in its own dialog, keyed by ModuleID and the form
            // caption, and does not touch _DsMain.
            BillBatchImportForm BatchFrom = new BillBatchImportForm(ModuleID, this.Text);
            BatchFrom.ShowDialog();
        }

        private void ToolbarHorizontalExport_Click(object sender, ItemClickEventArgs e)
        {
            ExportHelper.BillExportHorz(Export());
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "尺码横排", txtMasterPlanID.Text.Trim(), "");
        }

        private void ToolbarVerticalExport_Click(object sender, ItemClickEventArgs e)
        {
            ExportHelper.BillExportVertical(Export());
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "尺码竖排", txtMasterPlanID.Text.Trim(), "");
        }
        /// <summary>
        /// Describes _DsMain to the shared import and export helpers: table names, key and date
        /// fields, the current bill id and the caption. Import writes into the same DataSet this
        /// object points at.
        /// </summary>
        private BillInfo Export()
        {
            BillInfo info = new BillInfo();
            info.DsMain = _DsMain;
            info.BillDateFieldName = "PlanDate";
            info.BillIDFieldName = BILLID;
            info.BillID = txtMasterPlanID.Text.Trim();
            info.GoodsDetailIDFieldName = GOODSDETAILID;
            info.GoodsDetailTableName = GOODDETAILTABLE;
            info.MainTableName = MAINTABLE;
            info.SizeDetailTableName = SIZEDETAIL;
            info.BillCaption = LanguageManager.GetLanguage("", "", ModuleName);
            return info;            
        }

        /// <summary>
        /// RejectChanges rolls the tables back to the last AcceptChanges, which ShowData performs
        /// after every load. The focus handler then reloads the focused list bill from the server,
        /// so a discarded new bill gives way to the bill that was focused before.
        /// </summary>
        private void ToolbarCancel_Click(object sender, ItemClickEventArgs e)
        {
            if (XtraMessageBox.Show("数据未保存，是否撤消？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                _DsMain.RejectChanges();
                CurrentEditStatus = EditStatus.Browse;
                SetControlStatus(CurrentEditStatus);
                devGridView1_FocusedRowChanged(null, null);
            }
        }

        /// <summary>
        /// Posting checks in order: deleted, already posted, user confirmation, header validation.
        /// The server post follows, and ShowData reloads the bill so chkPosted and the toolbar show
        /// the new state.
        /// </summary>
        private void ToolbarPost_Click(object sender, ItemClickEventArgs e)
        {
            //是否已删除
            if (Generic.IsDeleted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
            {
                BusinessCommon.ShowMessage("此单据已删除，请重新做单！", "");
                return;
            }
            //是否已审核
            if (!BusinessCommon.BillCheckIsPosed(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim(), false))
            {
                return;
            }
            //检查
            if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "PleaseConfirmIsPosted", "是否确认审核？"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (!ValidatorForSaveAndPost(ValidatorType.Post))
                {
                    return;
                }
                // Validation runs with ValidatorType.Post. That currently differs from Save only
                // by the type value passed to Validator.
                MasterPlan.Post(txtMasterPlanID.Text, GlobalObject.UserID);
                this.ShowData(txtMasterPlanID.Text.Trim());
                BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "审核", txtMasterPlanID.Text.Trim(), "");
            }
        }

        /// <summary>
        /// Saving commits pending edits, validates, stamps the modifier when in Modify, and saves
        /// the set. It then reloads from the server and, for a new bill, adds it to the list and
        /// focuses it.
        /// </summary>
        private void ToolbarSave_Click(object sender, ItemClickEventArgs e)
        {
            // Pending cell edits in the goods grid and pmViewer1, and the current header binding
            // edit, are pushed into _DsMain first. Otherwise the value still in an open editor
            // would be missed by the checks and the save.
            gvGoodsDetail.PostEditor();
            this.pmViewer1.PostEditor();
            this.BindingContext[_DsMain.Tables[MAINTABLE]].EndCurrentEdit();
            // Runs after the editors are committed so BillSetPmDetail sees the final pmViewer1
            // values, and before validation reads _DsMain.
            BusinessControlComm.BillSetPmDetail(_DsMain, pmViewer1);
            if (!CheckBeforeSave())
            {
                return;
            } 
            DataRow r = _DsMain.Tables[MAINTABLE].Rows[0];
            bool isModify = false;
            if (CurrentEditStatus == EditStatus.Modify)
            {
                isModify = true;
                BusinessCommon.SetModi_OperatorAndDate(r);
            }
            // A blank lead-days box is stored as DBNull rather than as empty text.
            if (string.IsNullOrEmpty(txtGoodsDate.Text))
                _DsMain.Tables[MAINTABLE].Rows[0]["GoodsDate"] = DBNull.Value;
            // Every row is marked Unchanged before the set goes to MasterPlan.Save. The save is
            // told what to do by isModify and the id, not by the row states.
            _DsMain.AcceptChanges();
            string Id = MasterPlan.Save(_DsMain, isModify, txtMasterPlanID.Text, GlobalObject.UserID);
            // "新增状态" is the placeholder that ToolbarNew_Click writes. Only in that case is the id
            // returned by Save copied into the box before the reload.
            if (txtMasterPlanID.Text.Trim() == "新增状态")
            {
                txtMasterPlanID.Text = Id;
            }
            this.ShowData(txtMasterPlanID.Text.Trim());
            // For a new bill, a row with id, date and posted flag is added to the list source.
            // When the helper returns null, the list is left unchanged; the new id is then focused
            // if present.
            if (CurrentEditStatus == EditStatus.New)
            {
                DataTable dt = BusinessCommon.BillListAddNewRow(this.DataSource, Id, BILLID, typeof(MasterPlan), new string[] { BILLID, "PlanDate", "Posted" }, new object[] { Id, deDate.DateTime, chkPosted.Checked });
                if (dt != null)
                    this.DataSource = dt;
                BusinessCommon.SetGirdViewFocusRow(devGridView1, BILLID, Id);
            }
            CurrentEditStatus = EditStatus.Browse;
            SetControlStatus(CurrentEditStatus);
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "保存", txtMasterPlanID.Text.Trim(), "");
        }

        /// <summary>
        /// Delete uses the same deleted and posted guards as Modify. The log entry is written
        /// before the server delete. The list row is then removed, and ShowData("") loads whichever
        /// row gains focus.
        /// </summary>
        private void ToolbarDelete_Click(object sender, ItemClickEventArgs e)
        {
            //是否已删除
            if (Generic.IsDeleted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
            {
                BusinessCommon.ShowMessage("此单据已删除，请重新做单！", "");
                return;
            }
            //是否已审核
            if (!BusinessCommon.BillCheckIsPosed(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim(), false))
            {
                return;
            }
            if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "PleaseConfirmIsDelete", "请确认是否删除？"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "删除", txtMasterPlanID.Text.Trim(), "");
                MasterPlan.DeleteByID(txtMasterPlanID.Text.Trim(), GlobalObject.UserID);
                BusinessCommon.DeleteListRow(devGridView1, BILLID, txtMasterPlanID.Text);
                this.ShowData("");
            }
        }

        /// <summary>
        /// When nothing has been loaded yet, ShowData("") first creates _DsMain and its bindings,
        /// so the table operations below have tables to work on. The status is set before
        /// SetControlStatus so editors unlock.
        /// </summary>
        private void ToolbarNew_Click(object sender, ItemClickEventArgs e)
        {
            if (_DsMain == null)
            {
                ShowData("");
            }
            CurrentEditStatus = EditStatus.New;
            SetControlStatus(CurrentEditStatus);
            
            // Index 1 is the edit page, the same tab the Load handler opens for a preset bill.
            this.xtraTabControl1.SelectedTabPageIndex = 1;

            // The header is replaced by one fresh row, which the bound editors pick up, and both
            // detail tables are emptied.
            _DsMain.Tables[MAINTABLE].Rows.Clear();
            DataRow r = _DsMain.Tables[MAINTABLE].NewRow();
            _DsMain.Tables[MAINTABLE].Rows.Add(r);
            _DsMain.Tables[GOODDETAILTABLE].Clear();
            _DsMain.Tables[SIZEDETAIL].Clear();
            r["Operator"] = GlobalObject.UserID;
            r["Posted"] = false;
            // The plan date comes from the server date, not the local clock.
            deDate.DateTime = Generic.GetServerDate().Date;
            txtManual_ID.Focus();
            gvGoodsDetail.NewRow();
            ShowOperatInfo();
            // Placeholder id that ToolbarSave_Click replaces with the id returned by the server.
            txtMasterPlanID.Text = "新增状态";
            BusinessControlComm.ResetPmViewer(pmViewer1);
            // After the reset, pmViewer1 is loaded with the detail for an empty id, but only if it
            // is not yet initialized.
            InitPmViewerData("");
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "新增", txtMasterPlanID.Text.Trim(), "");
        }

        /// <summary>
        /// Same deleted and posted guards as Delete, then edit mode on the edit tab. Modi_Operator
        /// is stamped only if the header table has that column.
        /// BusinessCommon.SetModi_OperatorAndDate stamps the row again at save time.
        /// </summary>
        private void ToolbarModify_Click(object sender, ItemClickEventArgs e)
        {
            //是否已删除
            if (Generic.IsDeleted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
            {
                BusinessCommon.ShowMessage("此单据已删除，请重新做单！", "");
                return;
            }
            //是否已审核
            if (!BusinessCommon.BillCheckIsPosed(MAINTABLE, BILLID, txtMasterPlanID.Text, false))
            {
                return;
            }
            CurrentEditStatus = EditStatus.Modify;
            SetControlStatus(CurrentEditStatus);
            xtraTabControl1.SelectedTabPageIndex = 1;
            txtManual_ID.Focus();
            if (_DsMain != null && _DsMain.Tables[MAINTABLE].Rows.Count > 0)
            {
                if (_DsMain.Tables[MAINTABLE].Columns.Contains("Modi_Operator"))
                    _DsMain.Tables[MAINTABLE].Rows[0]["Modi_Operator"] = GlobalObject.UserID;
            }
            ShowOperatInfo();
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "修改", txtMasterPlanID.Text.Trim(), "");
        }

        /// <summary>
        /// An empty Tag means the main Print button was clicked. With more than one template on
        /// file, the drop-down opens for the user to choose and nothing prints; otherwise the
        /// default template is used.
        /// </summary>
        private void ToolbarPrintPreview_Click(object sender, ItemClickEventArgs e)
        {
            bool isUseDefault = false;
            if (e.Item.Tag == null || string.IsNullOrEmpty(e.Item.Tag.ToString()))//判断是否是默认模版打印
            {
                DataTable dt = BusinessCommon.GetTemplateData(ModuleID);
                if (dt != null && dt.Rows.Count > 1)
                {
                    PopupMenu pm = (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Print)).DropDownControl;
                    pm.ShowPopup(Control.MousePosition);
                    return;
                }
                else
                {
                    isUseDefault = true;
                }
            }
            string strFileName = string.Empty;
            // Tag "默认" or the default case picks the bundled MasterPlan.repx. Any other Tag is a
            // file name under PrintSchema, so Tag "A.repx" opens StartupPath\PrintSchema\A.repx.
            if (ConvertService.ConvertToString(e.Item.Tag).Trim() == "默认" || isUseDefault)
                strFileName = Application.StartupPath + "\\PrintSchema\\ReportSchema\\MasterPlan.repx";
            else
                strFileName = Application.StartupPath + "\\PrintSchema\\" + e.Item.Tag.ToString();
            DataSet dsPrint = MasterPlan.GetPrintDataByID(txtMasterPlanID.Text.Trim());
            #region 公共打印方法[]
            // Keyed by right name. Without MasterPlanShowPurPrice, these price and amount fields
            // are blanked in the print data, the same right that hides them in the goods grid.
            Dictionary<string, List<string>> listHidePriceFields = new Dictionary<string, List<string>>()
            {
                {"MasterPlanShowPurPrice",  new List<string>{"Discount","Price","UnitPrice","Amount","ExpectedPrice","ExpectedAmount"} }
            };
            BusinessCommon.HidePriceFieldsValueByRightWhenPrint(dsPrint, listHidePriceFields);
            #endregion
            // Reprint bookkeeping is updated before the preview opens.
            BusinessCommon.BillPrintRePrintUpdate(dsPrint, ModuleID, txtMasterPlanID.Text);
            SizeManager.Preview(strFileName, dsPrint);
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "打印预览", txtMasterPlanID.Text.Trim(), "");
        }

        /// <summary>
        /// The designer gets print data fetched with an empty id, so it receives the schema only.
        /// </summary>
        private void ToolbarPrintDesign_Click(object sender, ItemClickEventArgs e)
        {
            string strFileName = Application.StartupPath + "\\PrintSchema\\ReportSchema\\MasterPlan.repx";
            DataSet dsPrint = MasterPlan.GetPrintDataByID("");
            SizeManager.DesignReport(strFileName, dsPrint);
            BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "打印设计", txtMasterPlanID.Text.Trim(), "");
        }
        #endregion
        #region 验证
        /// <summary>
        /// On Modify, the deleted and posted checks are repeated on the server, since the bill's
        /// state can change after Modify was pressed. Then a date later than today is refused, and
        /// finally the header validator runs.
        /// </summary>
        private bool CheckBeforeSave()
        {
            if (CurrentEditStatus == EditStatus.Modify)
            {
                //是否已删除
                if (Generic.IsDeleted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
                {
                    BusinessCommon.ShowMessage("此单据已删除，请重新做单！", "");
                    return false;
                }
                //是否已审核
                if (!BusinessCommon.BillCheckIsPosed(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim(), false))
                {
                    return false;
                }
            }
            //单据日期是否大于今天
            if (BusinessCommon.CheckBillDateOverNow(deDate.DateTime))
            {
                return false;
            }
            return ValidatorForSaveAndPost(ValidatorType.Save);
        }

        /// <summary>
        /// Fills the shared validator parameters and validates only the MAINTABLE header.
        /// IsJzModify is always false here, and the switch on type sets no extra options.
        /// </summary>
        private bool ValidatorForSaveAndPost(ValidatorType type)
        {
            ValidatorParameters parm = new ValidatorParameters();
            parm.ModuleID = ModuleID;
            parm.Form = this;
            parm.DsMain = _DsMain;
            parm.LanguageModuleID = LanguageModuleID;
            parm.BillDateControlName = deDate.Name;
            parm.ValidatorType = type;
            parm.BillIDField = BILLID;
            parm.BillID = txtMasterPlanID.Text;
            parm.MainTable = MAINTABLE;
            parm.IsJzModify = false;
            parm.CurrentEditStatus = CurrentEditStatus;
            switch (type)
            {
                case ValidatorType.Save:
                    break;
                case ValidatorType.Post:
                    break;
            }

            //主表
            if (!Validator.ValidateForSave(parm, _DsMain.Tables[MAINTABLE]))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 控制控件的状态
        /// <summary>
        /// Maps the edit status to the bool overload, then updates the toolbar, pmViewer1
        /// editability and the print-template items. In Modify, the plan date stays read-only
        /// without AllowEditBillBuildDate; in New it stays editable.
        /// </summary>
        private void SetControlStatus(EditStatus currentEditStatus)
        {
            switch (currentEditStatus)
            {
                case EditStatus.Browse:
                    SetControlStatus(false);
                    break;
                case EditStatus.Modify:
                    SetControlStatus(true);
                    deDate.Properties.ReadOnly = !AccessRightManager.IsHaveRight("AllowEditBillBuildDate");
                    break;
                case EditStatus.New:
                    SetControlStatus(true);
                    break;
            }
            _BarManager.SetBarItemStatus(currentEditStatus);
            BusinessControlComm.SetPmGridViewControlEditStatus(pmViewer1, currentEditStatus);
            BusinessCommon.SetPrintManageButtonEnable(CurrentEditStatus, (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Print)).DropDownControl);
        } 
        /// <summary>
        /// The controls array is exempt from the generic toggle over tableLayoutPanel1 and is
        /// handled explicitly below. While editing, the list grid, Find and To-Purchase are
        /// disabled so the bill cannot be switched mid-edit.
        /// </summary>
        private void SetControlStatus(bool edit)
        {
            Control[] controls = new Control[] { chkPosted, this.dgGoodsDetail, this.dgSizeDetail, this.devGridControl1, goodsIntegrateInputer1, btnFind, btnToPurchase, txtMasterPlanID, masterPlanFilter1 };//将不需设置的控件放入controls中
            GenericCommon.SetControlStatus(tableLayoutPanel1.Controls, edit, controls);
            gvGoodsDetail.OptionsBehavior.Editable = edit;
            devGridControl1.Enabled = !edit;
            btnFind.Enabled = !edit;
            btnToPurchase.Enabled = !edit;

            goodsIntegrateInputer1.SetControlStatus(edit);
            // The finish button is enabled only when not editing, a header row is loaded and its
            // Flag is false.
            if (!edit && _DsMain != null && _DsMain.Tables[MAINTABLE].Rows.Count > 0)
                _BarManager.SetBarItemEnable(ToolbarItems.Determin, !ConvertService.ConvertToBool(_DsMain.Tables[MAINTABLE].Rows[0]["Flag"]));
            else
                _BarManager.SetBarItemEnable(ToolbarItems.Determin, false);

        }
        #endregion
        #region Binding
        /// <summary>
        /// Gives both grids and the link column to BillShowDetail so the size grid follows the
        /// focused goods row.
        /// </summary>
        private void ShowDetail()
        {
            BusinessCommon.BillShowDetail(gvGoodsDetail, gvSizeDetail, GOODSDETAILID);
        }

        /// <summary>
        /// Snapshots the visible size rows, opens the size dialog for the focused goods row, then
        /// snapshots again. ClearPmDataWhenQuantityModify compares the two and may clear pmViewer1
        /// data.
        /// </summary>
        public void OpenSizeDetailForm()
        {
            DataTable OldData = BusinessCommon.GetBillSizeDetailGridViewFilteredData(gvSizeDetail);

            BusinessControlComm businessControlComm = new BusinessControlComm();
            businessControlComm.OpenSizeDetailFormEvent += new EventHandler<CommonCustomerEventArgs>(businessControlComm_OpenSizeDetailFormEvent);
            businessControlComm.OpenSizeDetailForm(gvGoodsDetail, gvSizeDetail, _DsMain.Tables[SIZEDETAIL], CurrentEditStatus, GOODSDETAILID);

            DataTable dtNewSizeData = BusinessCommon.GetBillSizeDetailGridViewFilteredData(gvSizeDetail);
            // 判断是否清空PM数据
            BusinessControlComm.ClearPmDataWhenQuantityModify(OldData, dtNewSizeData, pmViewer1);
        }
        private void businessControlComm_OpenSizeDetailFormEvent(object sender, CommonCustomerEventArgs e)
        {
        }
        /// <summary>
        /// Shows operator info in the status bar. The finish button rule matches SetControlStatus,
        /// but it is judged by CurrentEditStatus being Browse.
        /// </summary>
        private void ShowOperatInfo()
        {
            BusinessCommon.BillShowOperatInfo(_BarManager, _DsMain.Tables[MAINTABLE], CurrentEditStatus);
            if (CurrentEditStatus == EditStatus.Browse && _DsMain != null && _DsMain.Tables[MAINTABLE].Rows.Count > 0)
                _BarManager.SetBarItemEnable(ToolbarItems.Determin, !ConvertService.ConvertToBool(_DsMain.Tables[MAINTABLE].Rows[0]["Flag"]));
            else
                _BarManager.SetBarItemEnable(ToolbarItems.Determin, false);
        }

        /// <summary>
        /// Binds the header editors to MAINTABLE columns and is called only when _DsMain is first
        /// created. A second call would try to bind the same EditValue properties again, which
        /// WinForms rejects with an exception.
        /// </summary>
        private void SetDataBinding()
        {
            DataTable dt = _DsMain.Tables[MAINTABLE];
            this.txtMasterPlanID.DataBindings.Add("EditValue", dt, BILLID);
            this.deDate.DataBindings.Add("EditValue", dt, "PlanDate");
            this.txtManual_ID.DataBindings.Add("EditValue", dt, "Manual_ID");
            this.txtRemark.DataBindings.Add("EditValue", dt, "Remark");
            this.chkPosted.DataBindings.Add("EditValue", dt, "Posted");
            this.txtGoodsDate.DataBindings.Add("EditValue", dt, "GoodsDate");
        }
        /// <summary>
        /// 按单号查找显示单据
        /// </summary>
        /// <param name="ID"></param>
        public void ShowData(string ID)
        {
            // An explicit ID wins. Otherwise the focused list row's BILLID is used, and with an
            // empty list the id stays empty.
            string id = "";
            if (!string.IsNullOrEmpty(ID))
            {
                id = ID;
            }
            else
            {
                if (devGridView1.RowCount > 0)
                {
                    id = ConvertService.ConvertToString(devGridView1.GetFocusedRowCellValue(BILLID));
                }
            }

            DataSet ds = MasterPlan.SelectByID(id);
            // 显示最新数据
            if (_DsMain == null || _DsMain.Tables[MAINTABLE] == null)
            {
                _DsMain = ds.Copy();
                SetDataBinding();
            }
            else
            {
                if (ds.Tables[MAINTABLE].Rows.Count > 0)
                {
                    if (_DsMain.Tables[MAINTABLE].Rows.Count == 0)
                    {
                        DataRow newrow = _DsMain.Tables[MAINTABLE].NewRow();
                        _DsMain.Tables[MAINTABLE].Rows.Add(newrow);
                    }
                    GenericCommon.CopyDataRow(_DsMain.Tables[MAINTABLE].Rows[0], ds.Tables[MAINTABLE].Rows[0]);
                }
                else
                {//删除时
                    _DsMain.Tables[MAINTABLE].Rows.Clear();
                }
            }
            ShowOperatInfo();
            #region 调整Columns的位置
            // Adds computed columns once; the Contains checks stop duplicates on later loads. They
            // recompute when a price or quantity changes, so a DpPrice of 120 with Quantity 3
            // gives DpAmount 360.
            if (!_DsMain.Tables[GOODDETAILTABLE].Columns.Contains("DpAmount"))
            {
                _DsMain.Tables[GOODDETAILTABLE].Columns.Add("DpAmount", typeof(decimal), "DpPrice * Quantity");
            }
            if (!_DsMain.Tables[GOODDETAILTABLE].Columns.Contains("Amount"))
            {
                _DsMain.Tables[GOODDETAILTABLE].Columns.Add("Amount", typeof(decimal), "Price * Quantity");
            }
            if (!_DsMain.Tables[GOODDETAILTABLE].Columns.Contains("ExpectedAmount"))
            {
                _DsMain.Tables[GOODDETAILTABLE].Columns.Add("ExpectedAmount", typeof(decimal), "ExpectedPrice * Quantity");
            }
            // Moves each name or amount column right after its code or price column; the grid's
            // default column order follows these ordinals. All named columns must exist in the
            // returned schema.
            _DsMain.Tables[GOODDETAILTABLE].Columns["Goods_Name"].SetOrdinal(_DsMain.Tables[GOODDETAILTABLE].Columns["Goods_No"].Ordinal + 1);
            _DsMain.Tables[GOODDETAILTABLE].Columns["DpAmount"].SetOrdinal(_DsMain.Tables[GOODDETAILTABLE].Columns["DpPrice"].Ordinal + 1);
            _DsMain.Tables[GOODDETAILTABLE].Columns["Amount"].SetOrdinal(_DsMain.Tables[GOODDETAILTABLE].Columns["Price"].Ordinal + 1);
            _DsMain.Tables[GOODDETAILTABLE].Columns["ExpectedAmount"].SetOrdinal(_DsMain.Tables[GOODDETAILTABLE].Columns["ExpectedPrice"].Ordinal + 1);

            _DsMain.Tables[GOODDETAILTABLE].Columns["Supply_Abv"].SetOrdinal(_DsMain.Tables[GOODDETAILTABLE].Columns["Supply_No"].Ordinal + 1);

            _DsMain.Tables[SIZEDETAIL].Columns["Color"].SetOrdinal(_DsMain.Tables[SIZEDETAIL].Columns["ColorID"].Ordinal + 1);
            #region 增加Column
            // Appends size quantity columns up to _MaxSizeCount, so the Load handler must have set
            // it before the first load.
            BusinessCommon.BillDetailTableAppendQtyColumn(_DsMain.Tables[SIZEDETAIL], _MaxSizeCount);
            #endregion
            #endregion
            // Detail rows are replaced by the server rows. Merge into the existing tables keeps
            // the computed and size columns added above.
            _DsMain.Tables[GOODDETAILTABLE].Clear();
            _DsMain.Tables[GOODDETAILTABLE].Merge(ds.Tables[GOODDETAILTABLE]);
            dgGoodsDetail.DataSource = _DsMain.Tables[GOODDETAILTABLE];

            _DsMain.Tables[SIZEDETAIL].Clear();
            _DsMain.Tables[SIZEDETAIL].Merge(ds.Tables[SIZEDETAIL]);
            dgSizeDetail.DataSource = _DsMain.Tables[SIZEDETAIL];
            ShowDetail();

            #region 多模式录单
            // After the reset, the tab handler reloads pmViewer1 data when its tab is selected.
            // The handler ignores its arguments, so null arguments are allowed.
            BusinessControlComm.ResetPmViewer(pmViewer1);
            this.xtraTabControl2_SelectedPageChanged(null, null);//初始化多模式录单
            #endregion

            // Marks the loaded data Unchanged; Cancel's RejectChanges rolls back to this point.
            _DsMain.AcceptChanges();
        }
        #endregion
        #region 商品明细表事件
        /// <summary>
        /// Quantity is not editable in the grid. Double-clicking its cell opens the size dialog
        /// instead.
        /// </summary>
        private void gvGoodsDetail_DoubleClick(object sender, EventArgs e)
        {
            if (dgGoodsDetail.DataSource == null) return;
            //双击转到尺码录入
            if (gvGoodsDetail.FocusedColumn.FieldName.Equals("Quantity"))
            {
                OpenSizeDetailForm();
            }
        }
        private void gvGoodsDetail_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            ShowDetail();
            BusinessControlComm.ShowPicture(true, this.gvGoodsDetail);
        }

        /// <summary>
        /// Needs a focused goods row. If the user declines clearing pmViewer1 data, nothing
        /// changes. Otherwise the helper resolves the entered goods number, the row flags are
        /// reset, and for a resolved number the price, delivery date and supplier are filled.
        /// </summary>
        public void EnterToGetGoodsIDNew()
        {
            string oldGoodsNo = ConvertService.ConvertToString(gvGoodsDetail.GetFocusedDataRow()["Goods_No"]);
            if (!BusinessControlComm.IsClearPmDataWhenGoodsModify(oldGoodsNo, "", pmViewer1)) return;
            string strInputGoodsNo = BusinessControlComm.EnterToGetGoodsIDNew(gvGoodsDetail, _DsMain.Tables[SIZEDETAIL], BILLID, txtMasterPlanID.Text, GOODSDETAILID);
            DataRow r = gvGoodsDetail.GetFocusedDataRow();//获得当前行
            r["ModifyLock"] = 0;
            r["Check"] = 0;
            r["Flag"] = 0;
            if (!string.IsNullOrWhiteSpace(strInputGoodsNo))
            {
                // decimal.MinusOne tells SetPrice to look the price up by the purchase-price
                // option instead of using a given value.
                SetPrice(gvGoodsDetail.GetFocusedDataRow(), strInputGoodsNo, decimal.MinusOne);

                SetDeliverDate(gvGoodsDetail.GetFocusedDataRow());
                SetSupply(gvGoodsDetail.GetFocusedDataRow());
            }
            ShowDetail();
        }

        private void gvGoodsDetail_KeyDown(object sender, KeyEventArgs e)
        {
            BusinessCommon.BillGoodsDetailKeyDown(gvGoodsDetail, e);
        }
        /// <summary>
        /// Size rows are deleted from the last index down so earlier indexes stay valid as rows are
        /// removed. pmViewer1 data is then cleared. Returning true lets the goods row be deleted.
        /// </summary>
        private bool gvGoodsDetail_BeforeDeleteRow(int rowHandle)
        {
            //删掉该行后连体删除尺码表
            for (int i = gvSizeDetail.RowCount - 1; i >= 0; i--)
            {
                gvSizeDetail.DeleteRow(i);
            }
            BusinessControlComm.ClearPmData(pmViewer1);//商品明细有数据变化清除pm录入数据 
            return true;
        }
        //单元格验证检查
        private void gvGoodsDetail_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            // The focused row is read before validation so the old goods number can be restored.
            DataRow dr = gvGoodsDetail.GetFocusedDataRow();
            if (gvGoodsDetail.FocusedColumn.FieldName == "Goods_No")
            {
                string oldGoodsNo = ConvertService.ConvertToString(dr["Goods_No"]);
                string inputGoodsNo = ConvertService.ConvertToString(e.Value);
                // If the user refuses to clear pmViewer1 data, the edit is reverted to the old
                // goods number.
                if (!BusinessControlComm.IsClearPmDataWhenGoodsModify(oldGoodsNo, inputGoodsNo, pmViewer1))
                {
                    e.Value = oldGoodsNo;
                    return;
                }
                BusinessCommon businessCommon = new BusinessCommon();
                // When the shared validator rejects the goods number, it has already handled the
                // editor value, and no defaults are applied.
                if (!businessCommon.BillGoodsNoValidatingEditor(e, gvGoodsDetail, _DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], txtMasterPlanID.Text, BILLID, GOODSDETAILID))
                {
                    return;
                }

                // A changed goods number resets the row's flags, then fills price, delivery date
                // and supplier, refreshes the size grid and shows the picture.
                dr["ModifyLock"] = 0;
                dr["Check"] = 0;
                dr["Flag"] = 0;

                SetPrice(gvGoodsDetail.GetFocusedDataRow(), inputGoodsNo.Trim(), decimal.MinusOne);

                SetDeliverDate(gvGoodsDetail.GetFocusedDataRow());
                SetSupply(gvGoodsDetail.GetFocusedDataRow());
                ShowDetail();
                BusinessControlComm.ShowPicture(true, this.gvGoodsDetail);
            }
            else if (gvGoodsDetail.FocusedColumn.FieldName == "Price" || gvGoodsDetail.FocusedColumn.FieldName == "ExpectedPrice")
            {
                // Typed prices are rounded with the purchase-price format before they reach the
                // row.
                decimal vlaue = ConvertService.ConvertToDecimal(e.Value);
                vlaue = BusinessCommon.BillFormatPurchasePriceDecimal(vlaue);
                e.Value = vlaue;
            }
        }
        /// <summary>
        /// A typed Supply_No must exist in _DtSupply. Quotes are doubled for the filter syntax, so
        /// O'Brien becomes 'O''Brien'. An unknown value clears both supplier cells and shows a
        /// message; a known one is rewritten with the list's stored number and short name.
        /// </summary>
        private void gvGoodsDetail_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if(e.Column.FieldName == "Supply_No")
            {
                DataRow dr = this.gvGoodsDetail.GetFocusedDataRow();
                if (string.IsNullOrWhiteSpace(dr["Supply_No"].ToString())) return;
                DataRow[] drs = this._DtSupply.Select(string.Format("Supply_No = '{0}'", dr["Supply_No"].ToString().Replace("'", "''")));
                if(drs.Length == 0)
                {
                    dr["Supply_No"] = "";
                    dr["Supply_Abv"] = "";
                    BusinessCommon.ShowMessage("不存在该供应商！", "提示");
                    return;
                }
                dr["Supply_No"] = drs[0]["Supply_No"].ToString();
                dr["Supply_Abv"] = drs[0]["Supply_Abv"].ToString();
            }

            // Every column except Goods_No refreshes the current row through UpdateCurrentGridRow;
            // Goods_No is handled in ValidatingEditor.
            if (e.Column.FieldName != "Goods_No")
            {
                BusinessCommon.UpdateCurrentGridRow(gvGoodsDetail);
            }
        }
       
        /// <summary>
        /// A negative quantity removes stock. The scan is cancelled if the goods number is not in
        /// the bill, if there is no size row for the color and long, or if the size cell would drop
        /// below zero. Example: a cell of 3 with a single scan of -1 leaves 2 and passes. A pm scan
        /// of -2 whose PmRow size value is 2 gives 3 + (-2 × 2) = -1 and is cancelled.
        /// </summary>
        void barcodeScan1_ScanCompleted(object sender, EventArgs e)
        {
            bool isAddGoods = false;
            // Empty goods and size rows are purged first so the lookups below do not match blanks.
            BusinessCommon.BillCheckEmptyRows(_DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], GOODSDETAILID, _MaxSizeCount);
            #region 判断输入错误情况
            if (goodsIntegrateInputer1.barcodeScan1.Quantity < 0)
            {
                DataRow[] goodDrs = _DsMain.Tables[GOODDETAILTABLE].Select("Goods_No = '" + goodsIntegrateInputer1.barcodeScan1.GoodsNo.Replace("'", "''") + "'");
                if (goodDrs.Length == 0)
                {
                    ((CommonCustomerEventArgs)e).Cancel = true; return;//商品编号错误
                }
                string mainID = goodDrs[0][GOODSDETAILID].ToString();
                string colorID = goodsIntegrateInputer1.barcodeScan1.ColorID.Replace("'", "''");
                string longNo = goodsIntegrateInputer1.barcodeScan1.LongNo.Replace("'", "''");
                string sizeField = goodsIntegrateInputer1.barcodeScan1.SizeFieldName;
                // The filter names the link column as MasterPlanGoodsID, matching GOODSDETAILID.
                // mainID is read from the table itself, while colorID and longNo had their quotes
                // doubled above.
                DataRow[] sizeDrs = _DsMain.Tables[SIZEDETAIL].Select(string.Format("MasterPlanGoodsID='{0}' AND ColorID = '{1}' AND Long = '{2}'", mainID, colorID, longNo));
                if (sizeDrs.Length == 0)
                {
                    ((CommonCustomerEventArgs)e).Cancel = true; return;//尺码明细表数据错误
                }
                if ((ConvertService.ConvertToInt(sizeDrs[0][sizeField]) + goodsIntegrateInputer1.barcodeScan1.Quantity * (goodsIntegrateInputer1.barcodeScan1.IsPmScan ? ConvertService.ConvertToInt(goodsIntegrateInputer1.barcodeScan1.PmRow[sizeField]) : 1)) < 0)
                {
                    ((CommonCustomerEventArgs)e).Cancel = true; return;//尺码明细表数数量不正确
                }
            }
            #endregion

            DataRow r1 = null, r2 = null;
            // A pm scan merges its row into pmViewer1. A plain scan first asks whether to clear
            // pmViewer1 data and stops if the user refuses. Both paths return the goods row in r1
            // and whether it was newly added.
            if (goodsIntegrateInputer1.barcodeScan1.IsPmScan)
            {
                PmController.BillGetDataByPmScan(_DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], goodsIntegrateInputer1.barcodeScan1.PmRow, txtMasterPlanID.Text, BILLID, GOODSDETAILID, ref r1, ref r2, ref isAddGoods);
                pmViewer1.MergeDataSource(goodsIntegrateInputer1.barcodeScan1.PmRow);
            }
            else
            {
                if (!BusinessControlComm.IsClearPmDataByScan(pmViewer1)) return;
                BusinessCommon.BillGetDataByBarcodeScan(_DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], goodsIntegrateInputer1.barcodeScan1.Row, goodsIntegrateInputer1.barcodeScan1.IsByNeatCodeScan, txtMasterPlanID.Text, BILLID, GOODSDETAILID, ref r1, ref r2, ref isAddGoods);
            }
            
            //商品明细主表聚焦到取得的数据行
            this.gvGoodsDetail.FocusedRowHandle = gvGoodsDetail.GetRowHandle(_DsMain.Tables[GOODDETAILTABLE].Rows.IndexOf(r1));
            // Only a newly added goods row gets reset flags, DpPrice from the scan source, a
            // delivery date, a price and a supplier. An existing row keeps its values.
            if (isAddGoods)//新增商品才允许修改
            {
                r1["ModifyLock"] = 0;
                r1["Check"] = 0;
                r1["Flag"] = 0;

                r1["DpPrice"] = goodsIntegrateInputer1.barcodeScan1.IsPmScan ? goodsIntegrateInputer1.barcodeScan1.PmRow["DpPrice"] : goodsIntegrateInputer1.barcodeScan1.Row["DpPrice"];
                SetDeliverDate(r1);
                SetPrice(r1, ConvertService.ConvertToString(r1["Goods_No"]), decimal.MinusOne);
                SetSupply(gvGoodsDetail.GetFocusedDataRow());
            }
        }
        /// <summary>
        /// Any priceInput other than -1 is used as is. For -1, option GetPurchasePriceType chooses:
        /// "1" takes MachiningPrice from the plan, "2" or "3" take MachiningPrice plus
        /// MaterialPrice (30 + 45 = 75), "4" takes WholeSalePrice, and any other value leaves 0.
        /// </summary>
        private void SetPrice(DataRow currentRow, string goodsNo, decimal priceInput)
        {
            decimal price = new decimal();
            if (priceInput != decimal.MinusOne)
            {
                price = priceInput;
            }
            else
            {
                DataTable dt;
                string priceType = Regent.Generic.GlobalRegent.CacheManager.GetOption("GetPurchasePriceType").Trim();
                switch (priceType)
                {
                    case "1":
                        dt = Plan.SelectPlanByGoodsNo(goodsNo);//检查是否存在计划单
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            price = ConvertService.ConvertToDecimal(dt.Rows[0]["MachiningPrice"]);//取加工费
                        }
                        break;
                    case "2":
                    case "3":
                        dt = Plan.SelectPlanByGoodsNo(goodsNo);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            price = ConvertService.ConvertToDecimal(dt.Rows[0]["MachiningPrice"]) + ConvertService.ConvertToDecimal(dt.Rows[0]["MaterialPrice"]);//计划单中加工费+面料费
                        }
                        break;
                    case "4":
                        #region 按批发价
                        DataTable dtWholeSalePrice = Torvoza.Fgs.Agent.Goods.Select(goodsNo, null, "WholeSalePrice");
                        if (GenericCommon.IsHasRow(dtWholeSalePrice))
                            price = ConvertService.ConvertToDecimal(dtWholeSalePrice.Rows[0]["WholeSalePrice"]);
                        break;
                        #endregion
                }
                // A price still 0 falls back to the wholesale price when option
                // PurchasePriceGetInPriceForZero is "1". Type "4" is excluded because it has
                // already read the wholesale price.
                if (price == 0 && Regent.Generic.GlobalRegent.CacheManager.GetOption("PurchasePriceGetInPriceForZero") == "1" && priceType != "4")
                {
                    #region 当采购价为零时，取批发价
                    DataTable dtWs = Torvoza.Fgs.Agent.Goods.Select(goodsNo, null, "WholeSalePrice");
                    if (GenericCommon.IsHasRow(dtWs))
                        price = ConvertService.ConvertToDecimal(dtWs.Rows[0]["WholeSalePrice"]);
                    #endregion
                }

            }
            // Price gets the purchase-price rounding, while ExpectedPrice keeps the unrounded
            // value.
            currentRow["Price"] = BusinessCommon.BillFormatPurchasePriceDecimal(price);
            currentRow["ExpectedPrice"] = price;
        }
        /// <summary>
        /// Fills only a missing date, one that converts to DateTime.MinValue or MaxValue.
        /// Deliver_Date and ExpectedDeliver_Date both become the plan date plus the lead days, so
        /// 10 lead days from plan date D gives D+10 as a short date string.
        /// </summary>
        private void SetDeliverDate(DataRow currentRow)
        {
            if (ConvertService.ConvertToDateTime(currentRow["deliver_date"]).Equals(DateTime.MaxValue) || ConvertService.ConvertToDateTime(currentRow["deliver_date"]).Equals(DateTime.MinValue))
            {
                currentRow["Deliver_Date"] = deDate.DateTime.AddDays(ConvertService.ConvertToInt(this.txtGoodsDate.Text)).ToShortDateString();
                currentRow["ExpectedDeliver_Date"] = currentRow["Deliver_Date"];
            }
        }

        /// <summary>
        /// Runs only when the row has no supplier. It reads the goods record's Supply_No, which
        /// requires that goods record to exist, and applies it only if that supplier is in
        /// _DtSupply.
        /// </summary>
        private void SetSupply(DataRow currentRow)
        {
            if (string.IsNullOrWhiteSpace(ConvertService.ConvertToString(currentRow["Supply_No"])))
            {
                //[Goods]商品资料 Supply_No
                string Supply_No = ConvertService.ConvertToString(Generic.SelectTableDataByID("Goods", "Supply_No", "Goods_no", ConvertService.ConvertToString(currentRow["Goods_No"])).Rows[0]["Supply_No"]).Trim();
                DataRow[] drs = this._DtSupply.Select(string.Format("Supply_No = '{0}'", Supply_No));
                if (drs.Length == 0) return;
                currentRow["Supply_No"] = drs[0]["Supply_No"].ToString();
                currentRow["Supply_Abv"] = drs[0]["Supply_Abv"].ToString();
            }

        }
        private void boxScan1_ScanCompletedByBox(object sender, EventArgs e)
        {
        }

        #endregion
        /// <summary>
        /// Loads pmViewer1 data for the current bill, then cancels the pm scan when
        /// CheckBillInputNotByPmMode reports the goods detail for that check.
        /// </summary>
        private void barcodeScan1_ScanPmBefore(object sender, CommonCustomerEventArgs e)
        {
            InitPmViewerData(txtMasterPlanID.Text);
            if (BusinessControlComm.CheckBillInputNotByPmMode(_DsMain.Tables[GOODDETAILTABLE],this.pmViewer1))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Loads data only when pmViewer1 exists and is not yet initialized, so repeated calls
        /// leave loaded data untouched.
        /// </summary>
        private void InitPmViewerData(string id)
        {
            if (this.pmViewer1 != null && !this.pmViewer1.IsInit)
            {
                DataSet ds = PmDetail.SelectPmDetailByID(PmBill.MasterPlan, id);
                pmViewer1.DataSource = ds.Tables[0];
            }
        }

        #region DevGridView设置
        /// <summary>
        /// Runs when the goods grid gets a new source. It restores the saved layout, sets sixteen
        /// paired captions and turns off the footer summaries. It hides keys and internal flags,
        /// and shows prices only with MasterPlanShowPurPrice.
        /// </summary>
        private void dgGoodsDetail_DataSourceChanged(object sender, EventArgs e)
        {
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, gvGoodsDetail, gvGoodsDetail.Name);
            LanguageManager.GridViewSetCaption(gvGoodsDetail, LanguageModuleID,
                new string[] { "Goods_No","Goods_Name","Quantity","Deliver_Date","DpPrice","DpAmount","Item","Pattern","Explain","Price","Amount","ExpectedPrice","ExpectedAmount","ExpectedDeliver_Date","Supply_No","Supply_Abv"},
                new string[] { "货号","货品名称","数量","交货日期","吊牌价","吊牌额","项目","款型","说明","采购价","金额","期望采购价","期望金额","期望交期","确认供应商编号","确认供应商简称"});
            
            gvGoodsDetail.Columns["Quantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;
            gvGoodsDetail.Columns["DpAmount"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;
            gvGoodsDetail.Columns["Amount"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;
            gvGoodsDetail.Columns["ExpectedAmount"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.None;

            gvGoodsDetail.Columns[BILLID].Visible = false;
            gvGoodsDetail.Columns[GOODSDETAILID].Visible = false;

            gvGoodsDetail.Columns["ModifyDate"].Visible = false;
            gvGoodsDetail.Columns["UnitPrice"].Visible = false;
            gvGoodsDetail.Columns["Check"].Visible = false;
            gvGoodsDetail.Columns["Flag"].Visible = false;
            gvGoodsDetail.Columns["Purchase_ID"].Visible = false;
            gvGoodsDetail.Columns["ModifyLock"].Visible = false;
            gvGoodsDetail.Columns["Size_Class"].Visible = false;
            
            gvGoodsDetail.Columns.ColumnByFieldName("DpPrice").Visible = BusinessCommon.BillIsShowDpPrice();
            // The DpAmount column follows DpPrice's visibility.
            gvGoodsDetail.Columns.ColumnByFieldName("DpAmount").Visible = gvGoodsDetail.Columns.ColumnByFieldName("DpPrice").Visible;
            bool hadprice = AccessRightManager.IsHaveRight("MasterPlanShowPurPrice");
            gvGoodsDetail.Columns.ColumnByFieldName("Price").Visible = hadprice;
            gvGoodsDetail.Columns.ColumnByFieldName("Amount").Visible = hadprice;
            gvGoodsDetail.Columns.ColumnByFieldName("ExpectedPrice").Visible = hadprice;
            gvGoodsDetail.Columns.ColumnByFieldName("ExpectedAmount").Visible = hadprice;
            //设置不可修改
            foreach (DevExpress.XtraGrid.Columns.GridColumn col in gvGoodsDetail.Columns)
            {
                // Only these seven fields are editable in the grid. Quantity changes go through
                // the size dialog, and the amounts are computed columns.
                if (col.FieldName == "Goods_No" || col.FieldName == "Explain" || col.FieldName == "Price" || col.FieldName == "ExpectedPrice" || col.FieldName == "ExpectedDeliver_Date" || col.FieldName == "Supply_No" || col.FieldName == "Deliver_Date")
                {
                    col.OptionsColumn.AllowEdit = true;
                }
                else
                {
                    col.OptionsColumn.AllowEdit = false;
                }
            }

            // Supply_No uses the button editor that opens the supplier picker.
            gvGoodsDetail.Columns["Supply_No"].ColumnEdit = buttonEdit;
        }

        private void dgSizeDetail_DataSourceChanged(object sender, EventArgs e)
        {
            // Shared browse settings for the size grid come first, then the user's saved layout.
            // AutoId is hidden afterwards so the saved layout cannot reveal it.
            BusinessCommon.BillBrowseDetailGridSetting(gvSizeDetail, GOODSDETAILID);
            PropertisManager.GetGridViewPropertis(this.Name, GlobalObject.UserID, gvSizeDetail, gvSizeDetail.Name);
            
            gvSizeDetail.Columns["AutoId"].Visible = false;
        }
        #endregion
        #region 查询按钮
        private void btnFind_Click(object sender, EventArgs e)
        {
            //设置数据源
            this.DataSource = MasterPlan.Find(masterPlanFilter1.GetFilter());
            #region 控制打印模版
            BusinessCommon.SetPrintManageButtonEnable(CurrentEditStatus, (PopupMenu)((BarButtonItem)_BarManager.GetBarItem(ToolbarItems.Print)).DropDownControl);
            #endregion
        }
        #endregion
        #region 快捷按钮
        /// <summary>
        /// Order matters: toolbar before anything that reads _BarManager, then status bar, context
        /// menu, the control state and the supplier list. _MaxSizeCount is set before the
        /// preset-bill search, whose list fill can trigger ShowData. pmViewer1 is created before
        /// that search as well.
        /// </summary>
        private void MasterPlanForm_Load(object sender, EventArgs e)
        {
            ToolbarSetting();
            InitStatusBar();
            InitContextMenu();
            SetControlStatus(CurrentEditStatus);
            SetGridViewState(0);
            InitData();
            xtraTabControl1.SelectedTabPageIndex = 0;
            _MaxSizeCount = CacheManager.MaxSizeCount;
            _DtImportInfo = BusinessCommon.BillCreateImportInfoTable(_MaxSizeCount);
            this.txtGoodsDate.KeyPress += delegate(object s, KeyPressEventArgs k)
            {
                // Lead days accept only digits, backspace (\x0008) and Enter (\x000D). Every other
                // key is swallowed.
                if (!char.IsNumber(k.KeyChar) && k.KeyChar != '\x0008' && k.KeyChar != '\x000D')
                    k.Handled = true;
                else
                    k.Handled = false;
            };
            InitPmViwer();
            // A preset bill is found with a filter on user number and bill id, focused in the
            // list, and shown on the edit tab.
            if (!string.IsNullOrWhiteSpace(_MasterPlan))
            {
                DataSet dsFilter = BusinessCommon.GetFilterDataSet();
                BusinessCommon.AddFilter("__userno", GlobalObject.UserID, dsFilter.Tables[0]);
                BusinessCommon.AddFilter("masterplanid", _MasterPlan, dsFilter.Tables[0]);
                this.DataSource = MasterPlan.Find(dsFilter);
                BusinessCommon.SetGirdViewFocusRow(devGridView1, BILLID, _MasterPlan);
                xtraTabControl1.SelectedTabPageIndex = 1;
            }
        }
        /// <summary>
        /// 初始化ProPlus5.0多模式录入控件
        /// </summary>
        private void InitPmViwer()
        {
            // Enables pm and neat-code scanning on the scanner and creates pmViewer1. Its handlers
            // are attached only when creation returns a viewer.
            goodsIntegrateInputer1.barcodeScan1.ScanPmBefore += new EventHandler<CommonCustomerEventArgs>(barcodeScan1_ScanPmBefore);
            goodsIntegrateInputer1.barcodeScan1.IsSupportPmMode = true;
            goodsIntegrateInputer1.barcodeScan1.IsSupportNeatCodeMode = true;
            pmViewer1 = BusinessControlComm.InitPmViewerControl(this);
            if (pmViewer1 != null)
            {
                pmViewer1.GetPmData += new EventHandler<CommonCustomerEventArgs>(pmViewer1_GetPmData);
                pmViewer1.PmValidateEditor += new EventHandler<CommonCustomerEventArgs>(pmViewer1_ValidateEditor);
                pmViewer1.PmBeforeDeleteRow += new KeyEventHandler(pmViewer1GridView1_BeforeDeleteRow);
                pmViewer1.PmSynchronizeToBillDetail += new EventHandler<CommonCustomerEventArgs>(pmViewer1_PmSynchronizeToBillDetail);
            }
        }

        private void pmViewer1_GetPmData(object sender, CommonCustomerEventArgs e)
        {
            //拉取后台数据
            string masterPlanId = txtMasterPlanID.Text;
            // In New status, the id passed is a freshly generated Guid string rather than the
            // placeholder text in txtMasterPlanID.
            if (CurrentEditStatus == EditStatus.New)
            {
                masterPlanId = Guid.NewGuid().ToString();//为配合后台获取数据
            }
            DataSet ds = PmDetail.SelectPmDetailByID(PmBill.MasterPlan, masterPlanId);
            pmViewer1.DataSource = ds.Tables[0];
        }
        //PM数据源集合改变时，检查[商品明细中是否已经有数据],若有则将单据锁定在ProPlus5.0录入模式 
        private void pmViewer1_ValidateEditor(object sender, CommonCustomerEventArgs e)
        {
            // The edit is cancelled when CheckBillInputNotByPmMode reports the goods detail.
            if (BusinessControlComm.CheckBillInputNotByPmMode(_DsMain.Tables[GOODDETAILTABLE],this.pmViewer1))
            {
                e.Cancel = true;
            }
        }
        void pmViewer1GridView1_BeforeDeleteRow(object sender, KeyEventArgs e)
        {
            // Removes the goods and size rows tied to the deleted pmViewer1 row, then purges
            // leftover empty rows, which per-cell updates do not check.
            BusinessControlComm.DeleteRowsFromGoodsDetailByPmViewer(e, this._DsMain.Tables[GOODDETAILTABLE], this._DsMain.Tables[SIZEDETAIL], GOODSDETAILID, this.pmViewer1);
            //这边需要强行检查Size表是否有多余数据， 因为没必要每次最小单元格更改都去做完整性检查
            BusinessCommon.BillCheckEmptyRows(_DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], GOODSDETAILID, _MaxSizeCount);
        }
        private void pmViewer1_PmSynchronizeToBillDetail(object sender, CommonCustomerEventArgs e)
        {
            // Copies pmViewer1 rows into the goods and size tables. The callback resets each goods
            // row's flags and always overwrites Deliver_Date with plan date plus lead days, unlike
            // SetDeliverDate, which fills only missing dates.
            PmController.PmDetailSynchronizeToBillDetail(_DsMain.Tables[GOODDETAILTABLE], _DsMain.Tables[SIZEDETAIL], txtMasterPlanID.Text, BILLID, GOODSDETAILID, e,
                delegate(DataRow drGoods, string goodsNo)
                {
                    drGoods["ModifyLock"] = 0;
                    drGoods["Check"] = 0;
                    drGoods["Flag"] = 0;
                    drGoods["Deliver_Date"] = deDate.DateTime.AddDays(ConvertService.ConvertToInt(this.txtGoodsDate.Text)).ToShortDateString();
                }, "");
        }
        #endregion
        #region 快捷键处理
        //切换明细界面
        private void MasterPlanForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set, so the form sees keys first. Every key except F2 is offered to
            // the goods inputer's SwitchInput.
            if (e.KeyCode != Keys.F2)
                goodsIntegrateInputer1.SwitchInput(e);

            // F8 shows or hides the size panel of the split container. F7 shows or hides the goods
            // inputer.
            if (e.KeyCode == Keys.F8)
            {
                if (splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Panel1)
                {
                    splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Both;
                }
                else
                {
                    splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
                }
            }
            else if (e.KeyCode == Keys.F7)
            {
                if (goodsIntegrateInputer1.Visible) goodsIntegrateInputer1.Visible = false;
                else goodsIntegrateInputer1.Visible = true;
            }
        }

        /// <summary>
        /// A new goods row starts in the Goods_No column and gets the default delivery date.
        /// </summary>
        private void gvGoodsDetail_InitNewRow(object sender, DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
        {
            gvGoodsDetail.FocusedColumn = gvGoodsDetail.Columns["Goods_No"];
            //设置交货日期
            SetDeliverDate(gvGoodsDetail.GetFocusedDataRow());
        }

        #endregion
        #region 辅助方法

        //各列宽度设置
        private void SetGridViewState(int viewState)
        {
            #region view_s 一般模式
            // Applies the standard bill grid settings to the goods grid; viewState does not change
            // the result.
            GenericCommon.SetBillGridView(gvGoodsDetail);

            #endregion
        }

        private void tableLayoutPanel1_MouseUp(object sender, MouseEventArgs e)
        {
            // A right click on the header panel opens the context menu, except in design mode or
            // when ShowContextMenu is off.
            if (e.Button == MouseButtons.Right)
            {
                if (!DesignMode && ShowContextMenu)
                {
                    popupMenuContext.ShowPopup(MousePosition);
                }
            }
        }

        private void xtraTabControl2_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // Reloads pmViewer1 data when the pmViewer1 tab is selected. ShowData also calls this
            // handler with null arguments.
            if (this.xtraTabControl2.SelectedTabPage.Name.Equals("xtraTabPagePmViewer", StringComparison.OrdinalIgnoreCase))
            {
                //如果切换到‘ProPlus录单’选项页，重新拉取数据，解决单据显示失败问题
                InitPmViewerData(this.txtMasterPlanID.Text);
            }
        }

        #region 工具栏手工完成
        /// <summary>
        /// Requires a bill id and the user's confirmation. If the server Flag is false, the bill
        /// must be posted, and then it is flagged finished, reloaded and logged. If the server
        /// already has Flag set, nothing is sent, and the success message below still appears.
        /// </summary>
        private void ToolbarFinishFlag_Click(object sender, ItemClickEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtMasterPlanID.Text)) return;
            if (XtraMessageBox.Show(LanguageManager.GetLanguage("", "", "是否确认手工完成？"), LanguageManager.GetLanguage("Common", "Message"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (!ConvertService.ConvertToBool(Generic.GetScaleData(MAINTABLE, BILLID, this.txtMasterPlanID.Text, "Flag")))
                {
                    if (!Generic.IsPosted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
                    {
                        BusinessCommon.ShowMessage("该单据未审核，不能手工完成！", "");
                        return;
                    }
                    Torvoza.Fgs.Agent.MasterPlan.FinishFlag(txtMasterPlanID.Text, GlobalObject.UserID);
                    this.ShowData(txtMasterPlanID.Text.Trim());
                    BusinessCommon.RecordOperateLogData(0, FileName, ModuleName, "手工完成", txtMasterPlanID.Text.Trim(), "");
                }
                XtraMessageBox.Show("手工完成成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        #endregion

        #endregion

        #region 转采购单按钮
        /// <summary>
        /// Converting to a purchase needs a selected bill that is posted and not finished on the
        /// server, plus the MasterPlanToPurchase module right. The conversion form opens as a
        /// plugin child of this form's MDI parent, with the bill id as its argument.
        /// </summary>
        private void btnToPurchase_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtMasterPlanID.Text))
            {
                BusinessCommon.ShowMessage("请先选择单据！", "");
                return;
            }
            if (!Generic.IsPosted(MAINTABLE, BILLID, txtMasterPlanID.Text.Trim()))
            {
                BusinessCommon.ShowMessage("该单未审核，不能转采购单！", "");
                return;
            }
            if (ConvertService.ConvertToBool(Generic.GetScaleData(MAINTABLE, BILLID, this.txtMasterPlanID.Text, "Flag")))
            {
                BusinessCommon.ShowMessage("该单已完成，不能转采购单！", "");
                return;
            }
            if (AccessRightManager.IsHaveRightByUIModule("MasterPlanToPurchase"))
                BusinessCommon.OpenFormByCheckPlugin("Torvoza.Eip.MasterPlanToPurchaseForm", "Torvoza.Eip.MasterPlanToPurchase.dll", new Type[] { typeof(string) }, new object[] { txtMasterPlanID.Text }, this.MdiParent,false);
            else
                BusinessCommon.ShowMessage("没有智能配货模块权限", "");

        }

        #endregion
        private void InitData()
        {
            // Supplier list for the current user, used by validation, SetSupply and the picker.
            _DtSupply = BusinessCommon.GetSupplierList(GlobalObject.UserID, true, null);


            // Wired once here; InitData runs only from the Load handler, so the picker handler is
            // not duplicated.
            buttonEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(buttonEdit_ButtonClick);
        }
        /// <summary>
        /// 供应商按钮
        /// </summary>
        void buttonEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Picks a supplier from _DtSupply and writes both cells through SetRowCellValue. That
            // fires gvGoodsDetail_CellValueChanged, which checks Supply_No against the same list
            // again.
            SelectForm form = new SelectForm();
            form.FilterFieldID = "Supply_No";
            form.FilterTagID = "供应商";
            form.FilterTable = this._DtSupply;
            form.FieldCaptionList = new string[] { "供应商编号", "供应商简称", "供应商名称" };
            form.FieldList = new string[] { "Supply_No", "Supply_Abv", "Supply_Na" };
            if (form.ShowDialog() == DialogResult.OK)
            {
                DataRow r = form.DataRowReturn;
                gvGoodsDetail.SetRowCellValue(gvGoodsDetail.FocusedRowHandle, "Supply_No", r["Supply_No"]);
                gvGoodsDetail.SetRowCellValue(gvGoodsDetail.FocusedRowHandle, "Supply_Abv", r["Supply_Abv"]);
            }
        }

        //交货日期有变动
        private void deDate_Validated(object sender, EventArgs e)
        {
            // A changed plan date or lead-day count re-dates every goods row through
            // ChangeDeliveryDate.
            ChangeDeliveryDate();
        }

        private void txtGoodsDate_Validated(object sender, EventArgs e)
        {
            ChangeDeliveryDate();
        }

        /// <summary>
        /// Acts only in New or Modify, and only with a plan date. It overwrites every goods row's
        /// Deliver_Date, unlike import, which fills only missing dates, and it leaves
        /// ExpectedDeliver_Date alone. Example: plan date D with 5 lead days sets all rows to D+5.
        /// </summary>
        private void ChangeDeliveryDate()
        {
            if (this.CurrentEditStatus != EditStatus.Modify && this.CurrentEditStatus != EditStatus.New) return;
            if (this._DsMain == null || this._DsMain.Tables[GOODDETAILTABLE] == null) return;
            int goodsDate = ConvertService.ConvertToInt(this.txtGoodsDate.Text);
            if (deDate.Text.Length > 0)
            {
                string deliveryDate = deDate.DateTime.AddDays(goodsDate).ToShortDateString();
                foreach(DataRow r in _DsMain.Tables[GOODDETAILTABLE].Select())
                {
                    r["Deliver_Date"] = deliveryDate;
                }
            }
        }

        /// <summary>
        /// Disposes the designer components container, then lets the base form dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. panelControl1, xtraTabControl1, the tab pages, imageList1 and the popup
        /// menus come from the base form and are only adjusted here. The goods grid's events are
        /// wired here, and txtGoodsDate and label5 start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterPlanForm));
            this.txtMasterPlanID = new DevExpress.XtraEditors.TextEdit();
            this.deDate = new DevExpress.XtraEditors.DateEdit();
            this.goodsIntegrateInputer1 = new Torvoza.Eip.GoodsIntegrateInputer();
            this.dgSizeDetail = new Torvoza.Controls.DevGridControl();
            this.gvSizeDetail = new Torvoza.Controls.DevGridView();
            this.txtManual_ID = new DevExpress.XtraEditors.TextEdit();
            this.dgGoodsDetail = new Torvoza.Controls.DevGridControl();
            this.gvGoodsDetail = new Torvoza.Controls.DevGridView();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.chkPosted = new DevExpress.XtraEditors.CheckEdit();
            this.txtRemark = new DevExpress.XtraEditors.MemoEdit();
            this.btnFind = new DevExpress.XtraEditors.SimpleButton();
            this.masterPlanFilter1 = new Torvoza.Eip.MasterPlanFilter();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.panelControl3 = new DevExpress.XtraEditors.PanelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.txtGoodsDate = new DevExpress.XtraEditors.TextEdit();
            this.xtraTabControl2 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.btnToPurchase = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMasterPlanID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgSizeDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSizeDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtManual_ID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGoodsDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGoodsDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPosted.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).BeginInit();
            this.panelControl3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtGoodsDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl2)).BeginInit();
            this.xtraTabControl2.SuspendLayout();
            this.xtraTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.masterPlanFilter1);
            this.panelControl1.Controls.Add(this.panelControl2);
            this.panelControl1.Margin = new System.Windows.Forms.Padding(2);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 27);
            this.xtraTabControl1.Margin = new System.Windows.Forms.Padding(2);
            this.xtraTabControl1.Size = new System.Drawing.Size(763, 481);
            this.xtraTabControl1.TabIndex = 0;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.xtraTabControl2);
            this.xtraTabPage2.Controls.Add(this.goodsIntegrateInputer1);
            this.xtraTabPage2.Controls.Add(this.panelControl3);
            this.xtraTabPage2.Margin = new System.Windows.Forms.Padding(2);
            this.xtraTabPage2.Size = new System.Drawing.Size(757, 449);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Margin = new System.Windows.Forms.Padding(2);
            this.xtraTabPage1.Size = new System.Drawing.Size(761, 473);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Images.SetKeyName(0, "First");
            this.imageList1.Images.SetKeyName(1, "Previous");
            this.imageList1.Images.SetKeyName(2, "Next");
            this.imageList1.Images.SetKeyName(3, "Last");
            this.imageList1.Images.SetKeyName(4, "New");
            this.imageList1.Images.SetKeyName(5, "Modify");
            this.imageList1.Images.SetKeyName(6, "Delete");
            this.imageList1.Images.SetKeyName(7, "Save");
            this.imageList1.Images.SetKeyName(8, "Cancel");
            this.imageList1.Images.SetKeyName(9, "Find");
            this.imageList1.Images.SetKeyName(10, "Print");
            this.imageList1.Images.SetKeyName(11, "Post");
            this.imageList1.Images.SetKeyName(12, "Exit");
            this.imageList1.Images.SetKeyName(13, "GoodsSize");
            this.imageList1.Images.SetKeyName(14, "Info");
            this.imageList1.Images.SetKeyName(15, "Barcode");
            this.imageList1.Images.SetKeyName(16, "Copy");
            this.imageList1.Images.SetKeyName(17, "Export");
            this.imageList1.Images.SetKeyName(18, "Import");
            this.imageList1.Images.SetKeyName(19, "AssignSize");
            this.imageList1.Images.SetKeyName(20, "Disabled");
            this.imageList1.Images.SetKeyName(21, "Charge");
            // 
            // txtMasterPlanID
            // 
            this.txtMasterPlanID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtMasterPlanID.EnterMoveNextControl = true;
            this.txtMasterPlanID.Location = new System.Drawing.Point(67, 3);
            this.txtMasterPlanID.Margin = new System.Windows.Forms.Padding(2);
            this.txtMasterPlanID.Name = "txtMasterPlanID";
            this.txtMasterPlanID.Properties.ReadOnly = true;
            this.txtMasterPlanID.Size = new System.Drawing.Size(78, 20);
            this.txtMasterPlanID.TabIndex = 0;
            // 
            // deDate
            // 
            this.deDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deDate.EditValue = null;
            this.deDate.EnterMoveNextControl = true;
            this.deDate.Location = new System.Drawing.Point(215, 3);
            this.deDate.Margin = new System.Windows.Forms.Padding(2);
            this.deDate.Name = "deDate";
            this.deDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.deDate.Size = new System.Drawing.Size(78, 20);
            this.deDate.TabIndex = 1;
            this.deDate.Validated += new System.EventHandler(this.deDate_Validated);
            // 
            // goodsIntegrateInputer1
            // 
            this.goodsIntegrateInputer1.Dock = System.Windows.Forms.DockStyle.Top;
            this.goodsIntegrateInputer1.Location = new System.Drawing.Point(0, 79);
            this.goodsIntegrateInputer1.Margin = new System.Windows.Forms.Padding(2);
            this.goodsIntegrateInputer1.Name = "goodsIntegrateInputer1";
            this.goodsIntegrateInputer1.Size = new System.Drawing.Size(757, 33);
            this.goodsIntegrateInputer1.TabIndex = 1;
            this.goodsIntegrateInputer1.UseBoxScan = false;
            // 
            // dgSizeDetail
            // 
            this.dgSizeDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgSizeDetail.EmbeddedNavigator.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.dgSizeDetail.EmbeddedNavigator.Appearance.BackColor2 = System.Drawing.Color.Transparent;
            this.dgSizeDetail.EmbeddedNavigator.Appearance.BorderColor = System.Drawing.Color.Transparent;
            this.dgSizeDetail.EmbeddedNavigator.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dgSizeDetail.EmbeddedNavigator.Appearance.ForeColor = System.Drawing.Color.Transparent;
            this.dgSizeDetail.EmbeddedNavigator.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dgSizeDetail.Location = new System.Drawing.Point(0, 0);
            this.dgSizeDetail.MainView = this.gvSizeDetail;
            this.dgSizeDetail.Margin = new System.Windows.Forms.Padding(2);
            this.dgSizeDetail.Name = "dgSizeDetail";
            this.dgSizeDetail.Size = new System.Drawing.Size(753, 69);
            this.dgSizeDetail.TabIndex = 0;
            this.dgSizeDetail.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvSizeDetail});
            this.dgSizeDetail.DataSourceChanged += new System.EventHandler(this.dgSizeDetail_DataSourceChanged);
            // 
            // gvSizeDetail
            // 
            this.gvSizeDetail.AllowAddRow = true;
            this.gvSizeDetail.AllowDeleteRow = true;
            this.gvSizeDetail.AllowSetEditColumnColor = true;
            this.gvSizeDetail.DisplayZeros = false;
            this.gvSizeDetail.GridControl = this.dgSizeDetail;
            this.gvSizeDetail.Name = "gvSizeDetail";
            this.gvSizeDetail.OptionsBehavior.Editable = false;
            this.gvSizeDetail.OptionsCustomization.AllowSort = false;
            this.gvSizeDetail.OptionsNavigation.AutoFocusNewRow = true;
            this.gvSizeDetail.OptionsNavigation.EnterMoveNextColumn = true;
            this.gvSizeDetail.OptionsSelection.InvertSelection = true;
            this.gvSizeDetail.OptionsView.ColumnAutoWidth = false;
            this.gvSizeDetail.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvSizeDetail.OptionsView.ShowFooter = true;
            this.gvSizeDetail.OptionsView.ShowGroupPanel = false;
            this.gvSizeDetail.ShowDeleteMessage = true;
            // 
            // txtManual_ID
            // 
            this.txtManual_ID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtManual_ID.EnterMoveNextControl = true;
            this.txtManual_ID.Location = new System.Drawing.Point(363, 3);
            this.txtManual_ID.Margin = new System.Windows.Forms.Padding(2);
            this.txtManual_ID.Name = "txtManual_ID";
            this.txtManual_ID.Size = new System.Drawing.Size(78, 20);
            this.txtManual_ID.TabIndex = 2;
            // 
            // dgGoodsDetail
            // 
            this.dgGoodsDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.BackColor2 = System.Drawing.Color.Transparent;
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.BorderColor = System.Drawing.Color.Transparent;
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.ForeColor = System.Drawing.Color.Transparent;
            this.dgGoodsDetail.EmbeddedNavigator.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dgGoodsDetail.Location = new System.Drawing.Point(0, 0);
            this.dgGoodsDetail.MainView = this.gvGoodsDetail;
            this.dgGoodsDetail.Margin = new System.Windows.Forms.Padding(2);
            this.dgGoodsDetail.Name = "dgGoodsDetail";
            this.dgGoodsDetail.Size = new System.Drawing.Size(753, 179);
            this.dgGoodsDetail.TabIndex = 0;
            this.dgGoodsDetail.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvGoodsDetail,
            this.gridView2});
            this.dgGoodsDetail.DataSourceChanged += new System.EventHandler(this.dgGoodsDetail_DataSourceChanged);
            // 
            // gvGoodsDetail
            // 
            this.gvGoodsDetail.AllowAddRow = true;
            this.gvGoodsDetail.AllowDeleteRow = true;
            this.gvGoodsDetail.AllowSetEditColumnColor = true;
            this.gvGoodsDetail.DisplayZeros = false;
            this.gvGoodsDetail.GridControl = this.dgGoodsDetail;
            this.gvGoodsDetail.Name = "gvGoodsDetail";
            this.gvGoodsDetail.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            this.gvGoodsDetail.OptionsCustomization.AllowSort = false;
            this.gvGoodsDetail.OptionsNavigation.AutoFocusNewRow = true;
            this.gvGoodsDetail.OptionsNavigation.EnterMoveNextColumn = true;
            this.gvGoodsDetail.OptionsSelection.InvertSelection = true;
            this.gvGoodsDetail.OptionsView.ColumnAutoWidth = false;
            this.gvGoodsDetail.OptionsView.ShowFooter = true;
            this.gvGoodsDetail.OptionsView.ShowGroupPanel = false;
            this.gvGoodsDetail.ShowDeleteMessage = true;
            this.gvGoodsDetail.DoubleClick += new System.EventHandler(this.gvGoodsDetail_DoubleClick);
            this.gvGoodsDetail.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gvGoodsDetail_ValidatingEditor);
            this.gvGoodsDetail.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gvGoodsDetail_KeyDown);
            this.gvGoodsDetail.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvGoodsDetail_FocusedRowChanged);
            this.gvGoodsDetail.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gvGoodsDetail_InitNewRow);
            this.gvGoodsDetail.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvGoodsDetail_CellValueChanged);
            this.gvGoodsDetail.BeforeDeleteRow += new Torvoza.Controls.DevGridView.OnBeforeDeleteRowEventHander(this.gvGoodsDetail_BeforeDeleteRow);
            // 
            // gridView2
            // 
            this.gridView2.GridControl = this.dgGoodsDetail;
            this.gridView2.Name = "gridView2";
            // 
            // chkPosted
            // 
            this.chkPosted.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkPosted.Location = new System.Drawing.Point(568, 3);
            this.chkPosted.Margin = new System.Windows.Forms.Padding(2);
            this.chkPosted.Name = "chkPosted";
            this.chkPosted.Properties.AllowFocused = false;
            this.chkPosted.Properties.Caption = "审核";
            this.chkPosted.Properties.ReadOnly = true;
            this.chkPosted.Size = new System.Drawing.Size(52, 18);
            this.chkPosted.TabIndex = 4;
            this.chkPosted.TabStop = false;
            // 
            // txtRemark
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.txtRemark, 5);
            this.txtRemark.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRemark.EditValue = "";
            this.txtRemark.EnterMoveNextControl = true;
            this.txtRemark.Location = new System.Drawing.Point(67, 29);
            this.txtRemark.Margin = new System.Windows.Forms.Padding(2);
            this.txtRemark.Name = "txtRemark";
            this.txtRemark.Size = new System.Drawing.Size(553, 46);
            this.txtRemark.TabIndex = 5;
            // 
            // btnFind
            // 
            this.btnFind.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnFind.Image = ((System.Drawing.Image)(resources.GetObject("btnQuery.Image")));
            this.btnFind.Location = new System.Drawing.Point(2, 2);
            this.btnFind.Margin = new System.Windows.Forms.Padding(2);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 28);
            this.btnFind.TabIndex = 42;
            this.btnFind.Text = "查询(&Q)";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // masterPlanFilter1
            // 
            this.masterPlanFilter1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.masterPlanFilter1.dtFilter = null;
            this.masterPlanFilter1.EnableIXtraResizeableControlInterfaceProxy = false;
            this.masterPlanFilter1.FilterData = null;
            this.masterPlanFilter1.Location = new System.Drawing.Point(2, 2);
            this.masterPlanFilter1.Margin = new System.Windows.Forms.Padding(2, 5, 2, 5);
            this.masterPlanFilter1.ModuleID = null;
            this.masterPlanFilter1.Name = "masterPlanFilter1";
            this.masterPlanFilter1.Size = new System.Drawing.Size(825, 79);
            this.masterPlanFilter1.TabIndex = 48;
            this.masterPlanFilter1.UserID = null;
            // 
            // panelControl2
            // 
            this.panelControl2.Controls.Add(this.btnToPurchase);
            this.panelControl2.Controls.Add(this.btnFind);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControl2.Location = new System.Drawing.Point(2, 81);
            this.panelControl2.Margin = new System.Windows.Forms.Padding(2);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(825, 32);
            this.panelControl2.TabIndex = 0;
            // 
            // panelControl3
            // 
            this.panelControl3.Controls.Add(this.tableLayoutPanel1);
            this.panelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl3.Location = new System.Drawing.Point(0, 0);
            this.panelControl3.Margin = new System.Windows.Forms.Padding(2);
            this.panelControl3.Name = "panelControl3";
            this.panelControl3.Size = new System.Drawing.Size(757, 79);
            this.panelControl3.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 8;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 24.93888F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.18337F));
            this.tableLayoutPanel1.Controls.Add(this.txtMasterPlanID, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.deDate, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtManual_ID, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.chkPosted, 7, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtRemark, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label5, 6, 0);
            this.tableLayoutPanel1.Controls.Add(this.linkLabel1, 7, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtGoodsDate, 6, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(753, 75);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tableLayoutPanel1_MouseUp);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 25);
            this.label1.TabIndex = 33;
            this.label1.Text = "计划单号";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Right;
            this.label2.Location = new System.Drawing.Point(147, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 25);
            this.label2.TabIndex = 33;
            this.label2.Text = "计划日期";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Right;
            this.label3.Location = new System.Drawing.Point(295, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 25);
            this.label3.TabIndex = 33;
            this.label3.Text = "手工单号";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Right;
            this.label4.Location = new System.Drawing.Point(43, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(18, 50);
            this.label4.TabIndex = 33;
            this.label4.Text = "备注";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Right;
            this.label5.Location = new System.Drawing.Point(443, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(34, 25);
            this.label5.TabIndex = 35;
            this.label5.Text = "交期";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label5.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.linkLabel1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(19)))), ((int)(((byte)(39)))));
            this.linkLabel1.Location = new System.Drawing.Point(749, 25);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(1, 50);
            this.linkLabel1.TabIndex = 34;
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGoodsDate
            // 
            this.txtGoodsDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtGoodsDate.Location = new System.Drawing.Point(479, 29);
            this.txtGoodsDate.Margin = new System.Windows.Forms.Padding(2);
            this.txtGoodsDate.Name = "txtGoodsDate";
            this.txtGoodsDate.Properties.Mask.EditMask = "n0";
            this.txtGoodsDate.Size = new System.Drawing.Size(264, 20);
            this.txtGoodsDate.TabIndex = 36;
            this.txtGoodsDate.Visible = false;
            this.txtGoodsDate.Validated += new System.EventHandler(this.txtGoodsDate_Validated);
            // 
            // xtraTabControl2
            // 
            this.xtraTabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl2.Location = new System.Drawing.Point(0, 112);
            this.xtraTabControl2.Margin = new System.Windows.Forms.Padding(2);
            this.xtraTabControl2.Name = "xtraTabControl2";
            this.xtraTabControl2.SelectedTabPage = this.xtraTabPage3;
            this.xtraTabControl2.Size = new System.Drawing.Size(757, 337);
            this.xtraTabControl2.TabIndex = 2;
            this.xtraTabControl2.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage3});
            this.xtraTabControl2.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.xtraTabControl2_SelectedPageChanged);
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Controls.Add(this.splitContainerControl1);
            this.xtraTabPage3.Margin = new System.Windows.Forms.Padding(2);
            this.xtraTabPage3.Name = "xtraTabPage3";
            this.xtraTabPage3.Size = new System.Drawing.Size(753, 304);
            this.xtraTabPage3.Text = "明细";
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.dgGoodsDetail);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.dgSizeDetail);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(753, 304);
            this.splitContainerControl1.SplitterPosition = 115;
            this.splitContainerControl1.TabIndex = 0;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // btnToPurchase
            // 
            this.btnToPurchase.Location = new System.Drawing.Point(80, 2);
            this.btnToPurchase.Margin = new System.Windows.Forms.Padding(2);
            this.btnToPurchase.Name = "btnToPurchase";
            this.btnToPurchase.Size = new System.Drawing.Size(72, 28);
            this.btnToPurchase.TabIndex = 43;
            this.btnToPurchase.Text = "转采购单";
            this.btnToPurchase.Click += new System.EventHandler(this.btnToPurchase_Click);
            // 
            // MasterPlanForm
            // 
            this.ClientSize = new System.Drawing.Size(763, 537);
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MasterPlanForm";
            this.Text = ModuleName;
            this.Load += new System.EventHandler(this.MasterPlanForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MasterPlanForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMasterPlanID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgSizeDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSizeDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtManual_ID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGoodsDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvGoodsDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPosted.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl3)).EndInit();
            this.panelControl3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtGoodsDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl2)).EndInit();
            this.xtraTabControl2.ResumeLayout(false);
            this.xtraTabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
