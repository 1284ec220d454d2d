namespace ZenteVel
{
    using DevExpress.XtraEditors;
    using Beldelin.Library.VisualElements.Editors;

    public partial class GetEmailNameDialog
    {
        private System.ComponentModel.IContainer components = null;

        private SimpleButton btnOk;
        private SimpleButton btnCancel;
        private LabelControl labelControl1;
        private TextEdit txtEmailName;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetEmailNameDialog));
            this.btnOk = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.txtEmailName = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEmailName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.AccessibleDescription = null;
            this.btnOk.AccessibleName = null;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.BackgroundImage = null;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleDescription = null;
            this.btnCancel.AccessibleName = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackgroundImage = null;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // labelControl1
            // 
            this.labelControl1.AccessibleDescription = null;
            this.labelControl1.AccessibleName = null;
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // txtEmailName
            // 
            resources.ApplyResources(this.txtEmailName, "txtEmailName");
            this.txtEmailName.BackgroundImage = null;
            this.txtEmailName.Name = "txtEmailName";
            this.txtEmailName.Properties.AccessibleDescription = null;
            this.txtEmailName.Properties.AccessibleName = null;
            this.txtEmailName.Properties.AutoHeight = ((bool)(resources.GetObject("txtEmailName.Properties.AutoHeight")));
            this.txtEmailName.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("txtEmailName.Properties.Mask.AutoComplete")));
            this.txtEmailName.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("txtEmailName.Properties.Mask.BeepOnError")));
            this.txtEmailName.Properties.Mask.EditMask = resources.GetString("txtEmailName.Properties.Mask.EditMask");
            this.txtEmailName.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("txtEmailName.Properties.Mask.IgnoreMaskBlank")));
            this.txtEmailName.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("txtEmailName.Properties.Mask.MaskType")));
            this.txtEmailName.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("txtEmailName.Properties.Mask.PlaceHolder")));
            this.txtEmailName.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("txtEmailName.Properties.Mask.SaveLiteral")));
            this.txtEmailName.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("txtEmailName.Properties.Mask.ShowPlaceHolders")));
            this.txtEmailName.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("txtEmailName.Properties.Mask.UseMaskAsDisplayFormat")));
            this.txtEmailName.Properties.NullValuePrompt = resources.GetString("txtEmailName.Properties.NullValuePrompt");
            this.txtEmailName.Properties.NullValuePromptShowForEmptyValue = ((bool)(resources.GetObject("txtEmailName.Properties.NullValuePromptShowForEmptyValue")));
            // 
            // GetEmailNameDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.txtEmailName);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetEmailNameDialog";
            ((System.ComponentModel.ISupportInitialize)(this.txtEmailName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
