namespace Beldelin.PromotionalOffice.Integration.Dialogs
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using Beldelin.Library.VisualElements.DataGrid;
    using Beldelin.Library.VisualElements.Editors;
    using Beldelin.Library.VisualElements.LayoutControl;

    partial class EditEmailForSaveDialog
    {
        private System.ComponentModel.IContainer components = null;
        private PromoGridControl promoGridControl1;
        private PromoGridView promoGridView1;
        private BindingSource emailBindingSource;
        private PromoGridView promoGridView2;
        private PromoGridColumn colFileName1;
        private PromoGridColumn colSelected1;
        private PromoGridColumn colFileName;
        private PromoGridColumn colSelected;
        private PromoSimpleButton btnOk;
        private PromoLayoutControl promoLayoutControl1;
        private PromoSimpleButton btnCancel;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private PromoLayoutControlItem promoLayoutControlItem2;
        private PromoLayoutControlItem promoLayoutControlItem3;
        private PromoLayoutControlItem promoLayoutControlItem1;
        private PromoEmptySpaceItem promoEmptySpaceItem1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEmailForSaveDialog));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.promoGridView2 = new PromoGridView();
            this.colFileName1 = new PromoGridColumn();
            this.colSelected1 = new PromoGridColumn();
            this.promoGridControl1 = new PromoGridControl();
            this.emailBindingSource = new BindingSource(this.components);
            this.promoGridView1 = new PromoGridView();
            this.colFileName = new PromoGridColumn();
            this.colSelected = new PromoGridColumn();
            this.btnOk = new PromoSimpleButton();
            this.promoLayoutControl1 = new PromoLayoutControl();
            this.btnCancel = new PromoSimpleButton();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.promoLayoutControlItem2 = new PromoLayoutControlItem();
            this.promoLayoutControlItem3 = new PromoLayoutControlItem();
            this.promoLayoutControlItem1 = new PromoLayoutControlItem();
            this.promoEmptySpaceItem1 = new PromoEmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.promoGridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControl1)).BeginInit();
            this.promoLayoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoEmptySpaceItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // promoGridView2
            // 
            resources.ApplyResources(this.promoGridView2, "promoGridView2");
            this.promoGridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFileName1,
            this.colSelected1});
            this.promoGridView2.GridControl = this.promoGridControl1;
            this.promoGridView2.Name = "promoGridView2";
            this.promoGridView2.OptionsDetail.ShowDetailTabs = false;
            // 
            // colFileName1
            // 
            resources.ApplyResources(this.colFileName1, "colFileName1");
            this.colFileName1.FieldName = "FileName";
            this.colFileName1.Name = "colFileName1";
            // 
            // colSelected1
            // 
            resources.ApplyResources(this.colSelected1, "colSelected1");
            this.colSelected1.FieldName = "Selected";
            this.colSelected1.Name = "colSelected1";
            // 
            // promoGridControl1
            // 
            resources.ApplyResources(this.promoGridControl1, "promoGridControl1");
            this.promoGridControl1.DataSource = this.emailBindingSource;
            // 
            // 
            // 
            this.promoGridControl1.EmbeddedNavigator.AccessibleDescription = resources.GetString("promoGridControl1.EmbeddedNavigator.AccessibleDescription");
            this.promoGridControl1.EmbeddedNavigator.AccessibleName = resources.GetString("promoGridControl1.EmbeddedNavigator.AccessibleName");
            this.promoGridControl1.EmbeddedNavigator.AllowHtmlTextInToolTip = ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("promoGridControl1.EmbeddedNavigator.AllowHtmlTextInToolTip")));
            this.promoGridControl1.EmbeddedNavigator.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("promoGridControl1.EmbeddedNavigator.Anchor")));
            this.promoGridControl1.EmbeddedNavigator.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("promoGridControl1.EmbeddedNavigator.BackgroundImage")));
            this.promoGridControl1.EmbeddedNavigator.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("promoGridControl1.EmbeddedNavigator.BackgroundImageLayout")));
            this.promoGridControl1.EmbeddedNavigator.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("promoGridControl1.EmbeddedNavigator.ImeMode")));
            this.promoGridControl1.EmbeddedNavigator.TextLocation = ((DevExpress.XtraEditors.NavigatorButtonsTextLocation)(resources.GetObject("promoGridControl1.EmbeddedNavigator.TextLocation")));
            this.promoGridControl1.EmbeddedNavigator.ToolTip = resources.GetString("promoGridControl1.EmbeddedNavigator.ToolTip");
            this.promoGridControl1.EmbeddedNavigator.ToolTipIconType = ((DevExpress.Utils.ToolTipIconType)(resources.GetObject("promoGridControl1.EmbeddedNavigator.ToolTipIconType")));
            this.promoGridControl1.EmbeddedNavigator.ToolTipTitle = resources.GetString("promoGridControl1.EmbeddedNavigator.ToolTipTitle");
            gridLevelNode1.LevelTemplate = this.promoGridView2;
            gridLevelNode1.RelationName = "Attachments";
            this.promoGridControl1.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.promoGridControl1.MainView = this.promoGridView1;
            this.promoGridControl1.Name = "promoGridControl1";
            this.promoGridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.promoGridView1,
            this.promoGridView2});
            // 
            // emailBindingSource
            // 
            this.emailBindingSource.DataSource = typeof(_Email);
            // 
            // promoGridView1
            // 
            resources.ApplyResources(this.promoGridView1, "promoGridView1");
            this.promoGridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFileName,
            this.colSelected});
            this.promoGridView1.GridControl = this.promoGridControl1;
            this.promoGridView1.Name = "promoGridView1";
            this.promoGridView1.OptionsDetail.ShowDetailTabs = false;
            // 
            // colFileName
            // 
            resources.ApplyResources(this.colFileName, "colFileName");
            this.colFileName.FieldName = "FileName";
            this.colFileName.Name = "colFileName";
            // 
            // colSelected
            // 
            resources.ApplyResources(this.colSelected, "colSelected");
            this.colSelected.FieldName = "Selected";
            this.colSelected.Name = "colSelected";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.IconType = Beldelin.Library.VisualElements.Editors.IconType.NoImage;
            this.btnOk.Name = "btnOk";
            this.btnOk.StyleController = this.promoLayoutControl1;
            // 
            // promoLayoutControl1
            // 
            resources.ApplyResources(this.promoLayoutControl1, "promoLayoutControl1");
            this.promoLayoutControl1.Controls.Add(this.btnCancel);
            this.promoLayoutControl1.Controls.Add(this.promoGridControl1);
            this.promoLayoutControl1.Controls.Add(this.btnOk);
            this.promoLayoutControl1.Name = "promoLayoutControl1";
            this.promoLayoutControl1.OptionsView.UseDefaultDragAndDropRendering = false;
            this.promoLayoutControl1.Root = this.layoutControlGroup1;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.IconType = Beldelin.Library.VisualElements.Editors.IconType.NoImage;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.StyleController = this.promoLayoutControl1;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.promoLayoutControlItem2,
            this.promoLayoutControlItem3,
            this.promoLayoutControlItem1,
            this.promoEmptySpaceItem1});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(738, 409);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // promoLayoutControlItem2
            // 
            this.promoLayoutControlItem2.AppearanceItemCaption.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promoLayoutControlItem2.AppearanceItemCaption.GradientMode")));
            this.promoLayoutControlItem2.AppearanceItemCaption.Image = ((System.Drawing.Image)(resources.GetObject("promoLayoutControlItem2.AppearanceItemCaption.Image")));
            this.promoLayoutControlItem2.AppearanceItemCaption.Options.UseTextOptions = true;
            this.promoLayoutControlItem2.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.promoLayoutControlItem2.Control = this.btnOk;
            resources.ApplyResources(this.promoLayoutControlItem2, "promoLayoutControlItem2");
            this.promoLayoutControlItem2.Location = new System.Drawing.Point(578, 363);
            this.promoLayoutControlItem2.Name = "promoLayoutControlItem2";
            this.promoLayoutControlItem2.Size = new System.Drawing.Size(140, 26);
            this.promoLayoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.promoLayoutControlItem2.TextToControlDistance = 0;
            this.promoLayoutControlItem2.TextVisible = false;
            // 
            // promoLayoutControlItem3
            // 
            this.promoLayoutControlItem3.AppearanceItemCaption.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promoLayoutControlItem3.AppearanceItemCaption.GradientMode")));
            this.promoLayoutControlItem3.AppearanceItemCaption.Image = ((System.Drawing.Image)(resources.GetObject("promoLayoutControlItem3.AppearanceItemCaption.Image")));
            this.promoLayoutControlItem3.AppearanceItemCaption.Options.UseTextOptions = true;
            this.promoLayoutControlItem3.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.promoLayoutControlItem3.Control = this.promoGridControl1;
            resources.ApplyResources(this.promoLayoutControlItem3, "promoLayoutControlItem3");
            this.promoLayoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.promoLayoutControlItem3.Name = "promoLayoutControlItem3";
            this.promoLayoutControlItem3.Size = new System.Drawing.Size(718, 363);
            this.promoLayoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.promoLayoutControlItem3.TextToControlDistance = 0;
            this.promoLayoutControlItem3.TextVisible = false;
            // 
            // promoLayoutControlItem1
            // 
            this.promoLayoutControlItem1.AppearanceItemCaption.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("promoLayoutControlItem1.AppearanceItemCaption.GradientMode")));
            this.promoLayoutControlItem1.AppearanceItemCaption.Image = ((System.Drawing.Image)(resources.GetObject("promoLayoutControlItem1.AppearanceItemCaption.Image")));
            this.promoLayoutControlItem1.AppearanceItemCaption.Options.UseTextOptions = true;
            this.promoLayoutControlItem1.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.promoLayoutControlItem1.Control = this.btnCancel;
            resources.ApplyResources(this.promoLayoutControlItem1, "promoLayoutControlItem1");
            this.promoLayoutControlItem1.Location = new System.Drawing.Point(460, 363);
            this.promoLayoutControlItem1.Name = "promoLayoutControlItem1";
            this.promoLayoutControlItem1.Size = new System.Drawing.Size(118, 26);
            this.promoLayoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.promoLayoutControlItem1.TextToControlDistance = 0;
            this.promoLayoutControlItem1.TextVisible = false;
            // 
            // promoEmptySpaceItem1
            // 
            this.promoEmptySpaceItem1.AllowHotTrack = false;
            resources.ApplyResources(this.promoEmptySpaceItem1, "promoEmptySpaceItem1");
            this.promoEmptySpaceItem1.Location = new System.Drawing.Point(0, 363);
            this.promoEmptySpaceItem1.Name = "promoEmptySpaceItem1";
            this.promoEmptySpaceItem1.Size = new System.Drawing.Size(460, 26);
            this.promoEmptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // EditEmailForSaveDialog
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.promoLayoutControl1);
            this.Icon = Properties.Resources.programmlogo_po_1;
            this.Name = "EditEmailForSaveDialog";
            this.Load += new System.EventHandler(this.EditEmailForSaveDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.promoGridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControl1)).EndInit();
            this.promoLayoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoLayoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.promoEmptySpaceItem1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
