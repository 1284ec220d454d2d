/*
 * A base form for the application's windows and dialogs. A static field remembers the first form
 * opened through its ShowDialog. While that form is open, Show on any PromoBaseForm opens modally
 * instead, and the field is cleared when that form closes. Shown forms are added to
 * OpenWindowsCollection and removed on close. Text assignments are translated outside design mode,
 * SetText skips translation, and SaveTheThings saves the form's top-level layout controls through
 * a service.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Beldelin.Library.VisualElements.LayoutControl;
using Beldelin.PromotionalOffice.Branding;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraEditors;

namespace Beldelin.Library.VisualElements
{
    public class PromoBaseForm : XtraForm
    {
        #region fields

        /// <summary>
        /// Shared by all PromoBaseForm instances; null means no form registered through ShowDialog
        /// is open.
        /// </summary>
        private static Form modalForm = null;

        private readonly IBranding _branding;

        private IContainer components;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses DefaultBranding.Default; the protected constructor takes another branding, and null
        /// leaves the icon unchanged.
        /// </summary>
        public PromoBaseForm() : this(DefaultBranding.Default)
        {
        }

        protected PromoBaseForm(IBranding branding)
        {
            _branding = branding;
            InitializeComponent();
            MdiController.SetMdi(this);

            if (this._branding != null)
            {
                Icon = this._branding.ProgrammIcon;
            }

            // Forms open centered on their parent and are kept out of the taskbar.
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            this.Load += new EventHandler(PromoBaseForm_Load);
            this.Closing += new CancelEventHandler(this.PromoBaseForm_Closing);
            this.FormClosed += new FormClosedEventHandler(PromoBaseForm_FormClosed);
        }

        #endregion

        #region Properties

        public IBranding Branding
        {
            get
            {
                return _branding; 
            }
        }

        /// <summary>
        /// Returns the current title, which the Text setter has already translated.
        /// </summary>
        public string LayoutFileName
        {
            get
            {
                return Text;
            }
        }

        #endregion

        #region Methods

        #region Show

        /// <summary>
        /// Hides Form.Show, so calls made through a plain Form reference reach the base method and
        /// skip this check.
        /// </summary>
        public new void Show()
        {
            // While a registered modal form is open, this form is shown as a dialog instead of
            // modeless.
            if (modalForm != null)
            {
                this.ShowDialog();
            }
            else
            {
                base.Show();
            }
        }

        public new void Show(IWin32Window window)
        {
            if (modalForm != null)
            {
                this.ShowDialog(window);
            }
            else
            {
                base.Show(window);
            }
        }

        #endregion Show

        #region ShowDialog

        public new DialogResult ShowDialog()
        {
            // Only the first dialog is registered, so nested dialogs leave the field pointing at
            // the outer one.
            if (modalForm == null)
            {
                modalForm = this;
            }
            // A form with an MdiParent cannot be shown modally, so the MDI link is removed first.
            this.MdiParent = null;
            return base.ShowDialog();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Only the registered form clears the field, so closing a nested dialog keeps it set.
            if (modalForm == this)
            {
                modalForm = null;
            }
            base.OnClosed(e);
        }

        public new DialogResult ShowDialog(IWin32Window owner)
        {
            if (modalForm == null)
            {
                modalForm = this;
            }
            this.MdiParent = null;
            return base.ShowDialog(owner);
        }

        #endregion ShowDialog

        protected override void OnShown(EventArgs e)
        {
            // Also clears MdiParent for forms shown modally by other means.
            if (Modal == true)
            {
                MdiParent = null;
            }
            // Each shown form is tracked, and OnFormClosed removes it again.
            OpenWindowsCollection.AddWindow(this);
            base.OnShown(e);
        }

        /// <summary>
        /// remove the element from the collection
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            OpenWindowsCollection.RemoveWindow(this);
            base.OnFormClosed(e);
        }

        private void PromoBaseForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void PromoBaseForm_Closing(object sender, CancelEventArgs e)
        {
            // Detaches the handlers attached in the constructor once closing begins.
            Load -= new EventHandler(PromoBaseForm_Load);
            Closing -= new CancelEventHandler(this.PromoBaseForm_Closing);
            FormClosed -= new FormClosedEventHandler(PromoBaseForm_FormClosed);
        }

        public static void SaveTheThings(PromoBaseForm form)
        {
            IPromoLayoutPersistenceManager layoutManager =
               POServiceProvider.GetService<IPromoLayoutPersistenceManager>();
            // Only direct children of the form are checked.
            foreach (Control control in form.Controls)
            {
                if (control is PromoLayoutControl)
                {
                    layoutManager.SaveLayoutControl((PromoLayoutControl)control);
                }
            }
        }
       
        private void PromoBaseForm_Load(object sender, EventArgs e)
        {
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set 
            {
                // In the designer the raw value is kept, so the designer stores the key.
                if (DesignMode == true)
                {
                    base.Text = value;
                    return;
                }
                // Outside design mode the stored title is already translated, so reading Text
                // returns the translated text.
                base.Text = TranslatorClass.GetLanguageString(value);
            }
        }

        protected static bool IsCurrentFormTheModalForm(Form form)
        {
            // True when no modal form is registered or when form is that registered form.
            return modalForm == null || modalForm == form;
        }

        /// <summary>
        /// Sets the title without translation, for text that is already final.
        /// </summary>
        public void SetText(string text)
        {
            base.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Text = "PromoBaseForm";
        }

        #endregion
    }
}
