/*
 * Shows a grid of ValueExpression rows and moves them through a regular-expression workflow driven
 * by toolbar buttons. Mode decides which buttons and check columns are shown, and every SetMode
 * call disables the later steps again. In Generate mode the load-data button builds a combined
 * expression into DataMatch and the memo box and enables the generate button. The generate button
 * matches each row's own Pattern against its ExpressionString and enables the constants button.
 * That button matches DataMatch against each row's Data and enables the load-test button. Test
 * mode instead applies ResultRegularExpression to every row, while double-click and the clear
 * button open dialogs over the focused or selected rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using PatternBuilder.BusinessLayer;
using PatternBuilder.BusinessLayer.Entities;
using PatternBuilder.BusinessLayer.RegularExpression;
using PatternBuilder.BusinessLayer.RegularExpression.Generator;
using PatternBuilder.BusinessLayer.Services;
using PatternBuilder.Core.Entities.Data;
using PatternBuilder.Core.Entities.Data.PropertyObjects;
using PatternBuilder.Core.Helpers;
using PatternBuilder.Core.Trees;
using PatternBuilder.Dictionaries;
using PatternBuilder.Dictionaries.Entity;
using PatternBuilder.Resources;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.RegularExpressions
{
    public partial class GeneratePattern : UserControl
    {
        #region Variable

        #region Private

	    /// <summary>
	    /// Starts at the enum's default value until a caller sets Mode; the constructor applies
	    /// that value before any caller can.
	    /// </summary>
	    private ModePatternControlType m_mode;
        /// <summary>
        /// Written only by the load-data handler and read by the constants handler, which passes it
        /// to the Regex constructor, so that order must hold.
        /// </summary>
        private string m_dataMatch;
        private string m_resultRegex;
        private string m_constantPartOfExpression;

        #endregion

        #region Protected



        #endregion

        #region Public

        /// <summary>
        /// Bound to the grid through bindingSource_ExpControl; a caller that replaces or fills this
        /// list must call RefreshDatasource before the grid shows the change.
        /// </summary>
        public List<ValueExpression> ValuesExpression = new List<ValueExpression>();

        #endregion

        #region Components Designer

        private System.ComponentModel.IContainer components;

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private System.Windows.Forms.BindingSource bindingSource_ExpControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnRowId;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnRData;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnExpressionString;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnExtractedData;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnHeaderType;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnRDataType;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnCheckForDelete;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraBars.BarButtonItem barButtonClearFields;
        private DevExpress.XtraBars.BarButtonItem barButtonLoadDataResult;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnUseAsSource1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnUseAsSource2;
        private DevExpress.XtraBars.BarButtonItem barButtonItemGenerateExpr;
        private DevExpress.XtraBars.BarButtonItem barButtonLoadTest;
        private DevExpress.XtraEditors.MemoEdit memoEditConstantExpression;
        private DevExpress.XtraEditors.LabelControl labelConstantExpression;
        private BarButtonItem barButtonConstants;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Runs SetMode twice, once directly and once inside RefreshDatasource; both calls leave
        /// the same toolbar and column state.
        /// </summary>
        public GeneratePattern()
		{
			InitializeComponent();
			SetMode(Mode);
			RefreshDatasource();
		}

        #endregion

        #region Public Method

	    /// <summary>
	    /// Built as ConstantPartOfExpression, then a group from RegexpConstuctor.AddGroup, then the
	    /// generated body.
	    /// </summary>
	    private string DataMatch
	    {
            get { return m_dataMatch; }
            set { m_dataMatch = value; }
	    }

	    /// <summary>
	    /// Used only in Test mode: the generate handler compiles it for every row and skips all
	    /// rows while it is null or empty.
	    /// </summary>
	    public string ResultRegularExpression
	    {
            get { return m_resultRegex; }
            set { m_resultRegex = value; }
	    }

        /// <summary>
        /// Prepended to DataMatch by the load-data handler; a null value concatenates as an empty
        /// string.
        /// </summary>
        public string ConstantPartOfExpression
        {
            get { return m_constantPartOfExpression; }
            set { m_constantPartOfExpression = value; }
        }
        
        /// <summary>
        /// Setting the mode reapplies SetMode at once, which also disables the generate, constants
        /// and load-test buttons, so switching modes restarts the workflow.
        /// </summary>
        public ModePatternControlType Mode
		{
			get
			{
				return m_mode;
			}
			set
			{
				m_mode = value;
			    SetMode(Mode);
			}
		}

	    /// <summary>
	    /// Constructor and Test share one branch, so only Generate shows the clear button, the
	    /// load-data button and the three check columns.
	    /// </summary>
	    private void SetMode(ModePatternControlType mode)
	    {
	        switch (mode)
	        {
	            case ModePatternControlType.Generate:
                    barButtonClearFields.Visibility = BarItemVisibility.Always;
                    barButtonLoadDataResult.Visibility = BarItemVisibility.Always;

                    barButtonItemGenerateExpr.Visibility = BarItemVisibility.Always;
                    gridColumnCheckForDelete.Visible = true;
                    gridColumnUseAsSource2.Visible = true;
                    gridColumnUseAsSource1.Visible = true;
	                break;
	            case ModePatternControlType.Constructor:
	            case ModePatternControlType.Test:
	                barButtonClearFields.Visibility = BarItemVisibility.Never;
	                barButtonLoadDataResult.Visibility = BarItemVisibility.Never;
                    
                    barButtonItemGenerateExpr.Visibility = BarItemVisibility.Always;

	                gridColumnCheckForDelete.Visible = false;
	                gridColumnUseAsSource2.Visible = false;
	                gridColumnUseAsSource1.Visible = false;
	                break;
	        }

	        // Outside Generate mode, these lines hide the three check columns and the clear
	        // button; the generate, constants and load-test buttons are disabled in every mode, so
	        // each call to SetMode resets the toolbar to its first step.
	        if (mode != ModePatternControlType.Generate)
	        {
	            gridColumnCheckForDelete.Visible = false;
	            gridColumnUseAsSource2.Visible = false;
	            gridColumnUseAsSource1.Visible = false;

                barButtonClearFields.Visibility = BarItemVisibility.Never;
	        }
            barButtonItemGenerateExpr.Enabled = false;
            barButtonConstants.Enabled = false;
            barButtonLoadTest.Enabled = false;

            InitColumnsIndex();
	    }

        /// <summary>
        /// Gives the shown columns consecutive positions and -1 to hidden ones. In Generate mode
        /// the order is row id 0, result 1, pattern 2, header 3, data type 4, delete 5 and the two
        /// source columns 6 and 7; in other modes only 0 to 4 are used. gridColumnRData gets no
        /// index here and stays hidden.
        /// </summary>
        private void InitColumnsIndex()
        {
            int index = 0;
            gridColumnRowId.VisibleIndex = index++;
            gridColumnExpressionString.VisibleIndex = index++;
            gridColumnExtractedData.VisibleIndex = index++;
            gridColumnHeaderType.VisibleIndex = index++;
            gridColumnRDataType.VisibleIndex = index++;
            gridColumnCheckForDelete.VisibleIndex = gridColumnCheckForDelete.Visible ? index++ : -1;
            gridColumnUseAsSource1.VisibleIndex = gridColumnUseAsSource2.Visible ? index++ : -1;
            gridColumnUseAsSource2.VisibleIndex = gridColumnUseAsSource1.Visible ? index++ : -1;
        }

        /// <summary>
        /// Rebinds the binding source to the current ValuesExpression instance, so a list swapped
        /// in by a caller is picked up, then resets the toolbar through SetMode.
        /// </summary>
        public void RefreshDatasource()
        {
            this.bindingSource_ExpControl.DataSource = ValuesExpression;
            gridControl1.RefreshDataSource();

            SetMode(Mode);
        }

        #endregion

        #region Private Method

	    /// <summary>
	    /// Splits each row's ExpressionString into tokens and gives every row a pattern built from
	    /// its own token count. It returns the same construct built from the largest count. For
	    /// example, "12/05 a-b" splits into 12, 05, a and b, giving a count of 4.
	    /// </summary>
	    private string CreateRegularExpressionFromSource(List<RegexpTree> selectedGenerators)
	    {
	        char[] separators = new char[] { ' ', '-', '/'}; 
            RegexpBaseCollection regexpBaseCollection = new RegexpBaseCollection(selectedGenerators);
            

	        List<RegexpRelationItem> listarr = new List<RegexpRelationItem>();
	        RegexpRelationItem regexpRelation = new RegexpRelationItem();
	        

	        RegexProperties properties = new RegexProperties();
            Regexp defaultRegexp = new Regexp();
            RegexHelper.ApplyRegexPropertiesToRegex(defaultRegexp.Expression, properties);

	        int maxLenArray = 0;
	        RegexpTree resultTreeChildren = new RegexpTree();
            resultTreeChildren.CreateItem();
	        foreach (ValueExpression valuses in this.ValuesExpression)
	        {
	            // Separators are space, dash and slash, and empty pieces are dropped, so runs such
	            // as "a  -b" still yield two tokens and an empty string yields zero.
	            var checkExpression = valuses.ExpressionString.Split(separators, StringSplitOptions.RemoveEmptyEntries);
	            if (checkExpression.Length > maxLenArray)
	            {
	                maxLenArray = checkExpression.Length;
	            }

                // Overwrites the row's Pattern, which the generate handler later compiles in
                // Generate mode.
                valuses.Pattern = RegexpConstuctor.AddQuantifiers("(.*)", 0, 0, checkExpression.Length) + ".";
	        }

	        RegexpPattern pattern = new RegexpPattern(new Regexp());
            return RegexpConstuctor.AddQuantifiers("(.*)", 0, 0, maxLenArray) + ".";
	    }

        private string CreateConstantPart(List<Regexp> all)
        {
            return String.Empty;
        }

        /// <summary>
        /// Enables the constants step, then fills each row's ResultString by joining the text of
        /// every match, back to back; rows with no match get an empty string. Compilation uses
        /// IgnoreCase and a one-second match timeout, after which .NET throws
        /// RegexMatchTimeoutException.
        /// </summary>
        private void barButtonItemGenerateExpr_ItemClick(object sender, ItemClickEventArgs e)
        {
            barButtonConstants.Enabled = true;
            switch (this.Mode)
            {

                case ModePatternControlType.Generate:
                    foreach (var valuses in ValuesExpression)
                    {
                        // Each row is compiled from its own Pattern, so rows can yield different
                        // results.
                        var regex = new Regex(valuses.Pattern, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                        var coll = regex.Matches(valuses.ExpressionString);
                        valuses.ResultString = string.Empty;
                        if (coll.Count > 0)
                        {
                            foreach (Match mat in coll)
                            {
                                valuses.ResultString += mat.Value;
                            }
                        }
                    }
                    break;

                // One shared Regex is compiled from ResultRegularExpression and also copied into
                // each row's Pattern, so the pattern column shows what was applied.
                case ModePatternControlType.Test:
                {
                    if (!String.IsNullOrEmpty(this.ResultRegularExpression))
                    {
                        var regex = new Regex(this.ResultRegularExpression, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                        foreach (var valuses in ValuesExpression)
                        {
                            valuses.Pattern = ResultRegularExpression;
                            var coll = regex.Matches(valuses.ExpressionString);
                            valuses.ResultString = string.Empty;
                            if (coll.Count > 0)
                            {
                                foreach (Match mat in coll)
                                {
                                    valuses.ResultString += mat.Value;
                                }
                            }
                        }
                    }
                 
                    break;
                }
                case ModePatternControlType.Constructor:
                default:
                    break;
            }
            gridControl1.RefreshDataSource();
        }

        /// <summary>
        /// Opens the pattern designer modally with a fresh, empty RawData list; the using block
        /// disposes the dialog once it closes.
        /// </summary>
        private void barButtonLoadTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (PatternDesinger loader = new PatternDesinger(false))
            {
                var items = new List<RawData>();
                loader.MatchDatasExample = items;
                loader.ShowDialog();
            }
        }

        /// <summary>
        /// Enables the generate step, loads every stored expression and the expression trees
        /// through a regexp service, then builds DataMatch and shows it in the read-only memo box.
        /// </summary>
        private void barButtonLoadDataResult_ItemClick(object sender, ItemClickEventArgs e)
        {
            string result = string.Empty;
            bool onlyManual = false;
            
            List<Regexp> all = new List<Regexp>();
            List<Regexp> listnotusingformatch = new List<Regexp>();
            List<Regexp> listusingformatch = new List<Regexp>();
            List<Regexp> listbase = new List<Regexp>();


            all = new List<Regexp>();
            Dictionary<Guid, RegexpTree> regexpTrees = new Dictionary<Guid, RegexpTree>();
            barButtonItemGenerateExpr.Enabled = true;
            var regexpService = ServiceFactory.CreateRegexpService(true);
            // The service is disposed in finally, so it is released even if a query throws.
            try
            {
                regexpService.GetVisibleRegexpList(Guid.Empty);

                all = regexpService.GetAllRegexpes();

                listnotusingformatch.AddRange(all.Where(d => d.ProjectId == null && d.Expression != string.Empty));
                listusingformatch.AddRange(all.Where(d => d.ProjectId != null && d.UseForMatch == false && d.Expression != string.Empty));
                listbase.AddRange(all.Where(d => d.ProjectId != null && d.UseForMatch == true && d.Expression != string.Empty));
                regexpTrees = regexpService.GetRegexpTrees();
            }
            finally
            {
                regexpService.Dispose();
            }

            
            // Each pass overwrites onlyManual, so the last row decides. With rows ending in "x1"
            // then "ab", the flag is false. With no rows it stays false and the tree-based builder
            // runs.
            foreach (var valuses in this.ValuesExpression)
            {
                onlyManual = valuses.ExpressionString.Any(Char.IsNumber);
            }
            // A digit in the deciding row routes to the data-match builder with all loaded
            // expressions; otherwise the tree values are passed to
            // CreateRegularExpressionFromSource.
            result = onlyManual
                                ? this.CreateRegularExpressionFromDataMatch(all)
                                : this.CreateRegularExpressionFromSource(regexpTrees.Values.ToList());
            

            // string.Empty.Length is 0, so the third argument to AddGroup is zero.
            this.DataMatch = this.ConstantPartOfExpression + RegexpConstuctor.AddGroup(string.Empty, @"*\s", string.Empty.Length) + result;
            this.memoEditConstantExpression.Text = this.DataMatch;

            this.gridControl1.RefreshDataSource();
        }

        /// <summary>
        /// Enables the load-test step. In Generate mode it applies DataMatch to each row's Data
        /// field, not ExpressionString, joining the matches into ResultString as the generate
        /// handler does; other modes only refresh the grid.
        /// </summary>
        private void barButtonConstants_ItemClick(object sender, ItemClickEventArgs e)
        {
            barButtonLoadTest.Enabled = true;
            switch (this.Mode)
            {
                case ModePatternControlType.Generate:
                    // Needs DataMatch set by the load-data handler; the Regex constructor throws
                    // ArgumentNullException on null.
                    var regex = new Regex(this.DataMatch, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));
                    foreach (var valuses in ValuesExpression)
                    {
                        var coll = regex.Matches(valuses.Data);
                        valuses.ResultString = string.Empty;
                        if (coll.Count > 0)
                        {
                            foreach (Match mat in coll)
                            {
                                valuses.ResultString += mat.Value;
                            }
                        }
                    }
                    break;
                case ModePatternControlType.Constructor:
                case ModePatternControlType.Test:
                default:
                    break;
            }

            this.gridControl1.RefreshDataSource();
        }

        /// <summary>
        /// Disposes the designer container when one exists, then lets the base control release the
        /// child controls.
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
        /// Builds the toolbar of five buttons with ids 0 to 4, the grid and the memo box. The
        /// result column binds ResultString and the pattern column binds Pattern, while the row-id
        /// and delete columns have no field and get their text from CustomDrawCell or stay empty.
        /// </summary>
        private void InitializeComponent()
        {
            this.barManager1 = new DevExpress.XtraBars.BarManager();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barButtonClearFields = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonLoadDataResult = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemGenerateExpr = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonConstants = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonLoadTest = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.bindingSource_ExpControl = new System.Windows.Forms.BindingSource();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnRowId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnRData = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnExpressionString = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnExtractedData = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnHeaderType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnRDataType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnCheckForDelete = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridColumnUseAsSource1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnUseAsSource2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.labelConstantExpression = new DevExpress.XtraEditors.LabelControl();
            this.memoEditConstantExpression = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ExpControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditConstantExpression.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonClearFields,
            this.barButtonLoadDataResult,
            this.barButtonItemGenerateExpr,
            this.barButtonLoadTest, this.barButtonConstants});
            this.barManager1.MaxItemId = 5;
            // 
            // bar2
            // 
            this.bar2.BarName = "Operation";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonClearFields),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonLoadDataResult),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemGenerateExpr),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonConstants),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonLoadTest)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DisableClose = true;
            this.bar2.OptionsBar.DisableCustomization = true;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.DrawSizeGrip = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Operation";
            // 
            // barButtonClearFields
            // 
            this.barButtonClearFields.Caption = "Сформировать выражение";
            this.barButtonClearFields.Id = 0;
            this.barButtonClearFields.ImageOptions.Image = PatternBuilder.Properties.Resources.add;
            this.barButtonClearFields.Name = "barButtonClearFields";
            this.barButtonClearFields.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonClearFields.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonClearFields.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonClearFields_ItemClick);
            // 
            // barButtonLoadDataResult
            // 
            this.barButtonLoadDataResult.Caption = "Выполнить";
            this.barButtonLoadDataResult.Id = 1;
            this.barButtonLoadDataResult.ImageOptions.Image = PatternBuilder.Properties.Resources.Arrow_right;
            this.barButtonLoadDataResult.Name = "barButtonLoadDataResult";
            this.barButtonLoadDataResult.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonLoadDataResult.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonLoadDataResult_ItemClick);
            // 
            // barButtonItemGenerateExpr
            // 
            this.barButtonItemGenerateExpr.Caption = "Конфигурация генерации";
            this.barButtonItemGenerateExpr.Id = 2;
            this.barButtonItemGenerateExpr.ImageOptions.Image = PatternBuilder.Properties.Resources.configure;
            this.barButtonItemGenerateExpr.Name = "barButtonItemGenerateExpr";
            this.barButtonItemGenerateExpr.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonItemGenerateExpr.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemGenerateExpr_ItemClick);
            // 
            // barButtonConstants
            // 
            this.barButtonConstants.Caption = "Выделить константы";
            this.barButtonConstants.Id = 4;
            this.barButtonConstants.Name = "barButtonConstants";
            this.barButtonConstants.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonConstants_ItemClick);
            // 
            // barButtonLoadTest
            // 
            this.barButtonLoadTest.Caption = "Загрузить данные для теста";
            this.barButtonLoadTest.Id = 3;
            this.barButtonLoadTest.ImageOptions.Image = PatternBuilder.Properties.Resources.vista_upload;
            this.barButtonLoadTest.Name = "barButtonLoadTest";
            this.barButtonLoadTest.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barButtonLoadTest.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonLoadTest_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(712, 31);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 271);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(712, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 31);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 240);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(712, 31);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 240);
            // 
            // gridControl1
            // 
            this.gridControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridControl1.DataSource = this.bindingSource_ExpControl;
            this.gridControl1.Location = new System.Drawing.Point(0, 31);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.MenuManager = this.barManager1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.gridControl1.Size = new System.Drawing.Size(712, 190);
            this.gridControl1.TabIndex = 4;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridControl1.DoubleClick += new System.EventHandler(this.gridControl1_DoubleClick);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnRowId,
            this.gridColumnRData,
            this.gridColumnExpressionString,
            this.gridColumnExtractedData,
            this.gridColumnHeaderType,
            this.gridColumnRDataType,
            this.gridColumnCheckForDelete,
            this.gridColumnUseAsSource1,
            this.gridColumnUseAsSource2});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.ReadOnly = true;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView1.OptionsFilter.AllowMRUFilterList = false;
            this.gridView1.OptionsView.ShowAutoFilterRow = true;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
            this.gridView1.CalcRowHeight += new DevExpress.XtraGrid.Views.Grid.RowHeightEventHandler(this.gridView1_CalcRowHeight);
            // 
            // gridColumnRowId
            // 
            this.gridColumnRowId.Caption = PatternBuilder.Resources.Resources.SourceID;
            this.gridColumnRowId.MaxWidth = 40;
            this.gridColumnRowId.Name = "gridColumnRowId";
            this.gridColumnRowId.Visible = true;
            this.gridColumnRowId.VisibleIndex = 0;
            this.gridColumnRowId.Width = 30;
            // 
            // gridColumnRData
            // 
            this.gridColumnRData.Caption = "Data";
            this.gridColumnRData.FieldName = "Data";
            this.gridColumnRData.Name = "gridColumnRData";
            this.gridColumnRData.Width = 125;
            // 
            // gridColumnExpressionString
            // 
            this.gridColumnExpressionString.Caption = PatternBuilder.Resources.Resources.ExpressionString;
            this.gridColumnExpressionString.FieldName = "ResultString";
            this.gridColumnExpressionString.Name = "gridColumnExpressionString";
            this.gridColumnExpressionString.Visible = true;
            this.gridColumnExpressionString.VisibleIndex = 1;
            this.gridColumnExpressionString.Width = 125;
            // 
            // gridColumnExtractedData
            // 
            this.gridColumnExtractedData.Caption = PatternBuilder.Resources.Resources.FoundedExpr;
            this.gridColumnExtractedData.FieldName = "Pattern";
            this.gridColumnExtractedData.Name = "gridColumnExtractedData";
            this.gridColumnExtractedData.Visible = true;
            this.gridColumnExtractedData.VisibleIndex = 2;
            this.gridColumnExtractedData.Width = 125;
            // 
            // gridColumnHeaderType
            // 
            this.gridColumnHeaderType.Caption = PatternBuilder.Resources.Resources.Header;
            this.gridColumnHeaderType.FieldName = "HeaderType";
            this.gridColumnHeaderType.Name = "gridColumnHeaderType";
            this.gridColumnHeaderType.Visible = true;
            this.gridColumnHeaderType.VisibleIndex = 3;
            this.gridColumnHeaderType.Width = 125;
            // 
            // gridColumnRDataType
            // 
            this.gridColumnRDataType.Caption = PatternBuilder.Resources.Resources.SourceType;
            this.gridColumnRDataType.FieldName = "Data";
            this.gridColumnRDataType.Name = "gridColumnRDataType";
            this.gridColumnRDataType.Visible = true;
            this.gridColumnRDataType.VisibleIndex = 4;
            this.gridColumnRDataType.Width = 125;
            // 
            // gridColumnCheckForDelete
            // 
            this.gridColumnCheckForDelete.Caption = "Remove Row Src";
            this.gridColumnCheckForDelete.ColumnEdit = this.repositoryItemCheckEdit1;
            this.gridColumnCheckForDelete.Name = "gridColumnCheckForDelete";
            this.gridColumnCheckForDelete.Visible = true;
            this.gridColumnCheckForDelete.VisibleIndex = 5;
            this.gridColumnCheckForDelete.Width = 129;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Caption = "Check";
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            //
            // gridColumnUseAsSource1
            //
            this.gridColumnUseAsSource1.Caption = "Usually should be Source";
            this.gridColumnUseAsSource1.ColumnEdit = this.repositoryItemCheckEdit1;
            this.gridColumnUseAsSource1.FieldName = "UseExprAsMtch"; 
            this.gridColumnUseAsSource1.Name = "gridColumnUseAsSource1";
            this.gridColumnUseAsSource1.Visible = true;
            this.gridColumnUseAsSource1.VisibleIndex = 6;
            // 
            // gridColumnUseAsSource2
            // 
            this.gridColumnUseAsSource2.Caption = "Not Handled";
            this.gridColumnUseAsSource2.ColumnEdit = this.repositoryItemCheckEdit1;
            this.gridColumnUseAsSource2.FieldName = "NotHandled";
            this.gridColumnUseAsSource2.Name = "gridColumnUseAsSource2";
            this.gridColumnUseAsSource2.Visible = true;
            this.gridColumnUseAsSource2.VisibleIndex = 7;
            // 
            // labelConstantExpression
            // 
            this.labelConstantExpression.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelConstantExpression.Location = new System.Drawing.Point(3, 240);
            this.labelConstantExpression.Name = "labelConstantExpression";
            this.labelConstantExpression.Size = new System.Drawing.Size(77, 13);
            this.labelConstantExpression.TabIndex = 9;
            this.labelConstantExpression.Text = "Общее выражение";
            // 
            // memoEditConstantExpression
            // 
            this.memoEditConstantExpression.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditConstantExpression.Location = new System.Drawing.Point(88, 226);
            this.memoEditConstantExpression.MenuManager = this.barManager1;
            this.memoEditConstantExpression.Name = "memoEditConstantExpression";
            this.memoEditConstantExpression.Properties.ReadOnly = true;
            this.memoEditConstantExpression.Size = new System.Drawing.Size(621, 40);
            this.memoEditConstantExpression.TabIndex = 14;
            // 
            // GeneratePattern
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.memoEditConstantExpression);
            this.Controls.Add(this.labelConstantExpression);
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "GeneratePattern";
            this.Size = new System.Drawing.Size(712, 271);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ExpControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditConstantExpression.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Replaces the unbound row-id cell text with a 1-based position: handle 0 shows "1".
        /// Negative handles, such as the auto-filter row, are left alone.
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
		{
			if (e.Column == this.gridColumnRowId && e.RowHandle >= 0)
				e.DisplayText = (e.RowHandle + 1).ToString();
		}

		/// <summary>
		/// Sizes only rows that are SourceRowData; other rows keep the grid's default height.
		/// </summary>
		private void gridView1_CalcRowHeight(object sender, RowHeightEventArgs e)
		{
			var data = gridView1.GetRow(e.RowHandle);
			if (data != null && data is SourceRowData)
			{
				var rowData = (SourceRowData) data;
				var g = gridView1.GetViewInfo().GInfo.Graphics;
				// Measures the row's Data twice in a row, wrapped to the result column's width.
				var size = this.gridView1.PaintAppearance.Row.CalcTextSizeInt(g, rowData.DataRow.Data + rowData.DataRow.Data, this.gridColumnExpressionString.Width);
				// The second estimate is one empty-text line height times the whole part of 7
				// times the data length divided by the column width. For 50 characters at width
				// 125 that is 350 / 125 = 2.8, truncated to 2 lines.
				var height = Math.Max(size.Height,
					this.gridView1.PaintAppearance.Row.CalcTextSizeInt(gridView1.GetViewInfo().GInfo.Graphics, string.Empty, 100).Height*
					(int) (((double) (7*rowData.DataRow.Data.Length))/((double) this.gridColumnExpressionString.Width)));


				// The taller of the two estimates is capped at 100 pixels.
				e.RowHeight = height > 100 ? 100 : height;
			}
		}

        /// <summary>
        /// Collects the selected rows as ValueExpression objects, skipping null rows, and returns
        /// an empty list when nothing is selected. The direct cast throws InvalidCastException for
        /// a row of another type.
        /// </summary>
        private List<ValueExpression> GetValuesToEdit()
        {
            var editElements = new List<ValueExpression>();
            if (gridView1.GetSelectedRows().Count() > 0)
            {
               
                foreach (var rowHandle in gridView1.GetSelectedRows())
                {

				var	identy = (ValueExpression) gridView1.GetRow(rowHandle);
                    if (identy != null)
                    {
                        editElements.Add(identy);
                    }
                    // Each selected row is redrawn as it is collected.
                    gridView1.RefreshRow(rowHandle);
                }
            }
            return editElements;
        }

        /// <summary>
        /// Passes the selected rows to the numeric-expression dialog and shows it modally.
        /// ValueExpression is a reference type, so the dialog works on the same objects the grid
        /// shows.
        /// </summary>
        private void barButtonClearFields_ItemClick(object sender, ItemClickEventArgs e)
		{
            var listPropertys = GetValuesToEdit();

			var setGroupLabeles = new EditNumericExpressionDialog {editElements = listPropertys};
			setGroupLabeles.ShowDialog();
		}

	    /// <summary>
	    /// Opens a token view for the focused row, passing its expression tokens, word split and
	    /// best tokens.
	    /// </summary>
	    private void gridControl1_DoubleClick(object sender, EventArgs e)
	    {
	        // With no focused row, or a row of another type, as yields null and no dialog opens.
	        var parseResult = gridView1.GetFocusedRow() as ValueExpression;
	        if (parseResult != null)
	        {
	            var observ = new ExpressionToken
	                         {
	                             ExpressionTokens = parseResult.ExpressionTokens,
	                             WordList = parseResult.WordSplit,
	                             BestTokens = parseResult.BestExpressionTokens
	                         };
	            observ.ShowDialog();
	        }
	    }

    }
}
