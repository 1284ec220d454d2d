/*
 * Modal dialog with a checked list box for choosing which entries of a full list are associated
 * with an owner list. The static wrappers build the dialog, optionally subscribe a save handler
 * and show it modally. Save raises SaveButtonClick and closes with the Submit reason. Every other
 * close keeps the Cancel reason, and FormClosing then runs CleanupList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Non-generic class whose generic methods forward to AddAssociation&lt;T, C&gt;; its first
    /// overload also requires T1 to be a PromoBaseLinkList.
    /// </summary>
    public class AddAssociation
    {
        public static void ShowAssociationWindow<T1, T2>(T1 currentList, T1 fullList,
                                                         EventHandler<AssociationArguments> OnSaveEventHandler)
            where T1 : PromoBaseLinkList<T1, T2>
            where T2 : DisposableBusinessBase<T2>, ILinkedTable
        {
            AddAssociation<T1, T2>.ShowAssociationWindow(currentList, fullList, OnSaveEventHandler);
        }

        public static void ShowAssociationWindow<T1, T2>(T1 currentList, T1 fullList)
            where T1 : DisposableBusinessListBase<T1, T2>
            where T2 : DisposableBusinessBase<T2>, ILinkedTable
        {
            AddAssociation<T1, T2>.ShowAssociationWindow(currentList, fullList);
        }
    }

    public partial class AddAssociation<T, C> : XtraForm where T : DisposableBusinessListBase<T, C>
                                                           where C : DisposableBusinessBase<C>, ILinkedTable
    {
        #region Class Private Vars

        private readonly T _fullList;
        private readonly T _ownerList;
        private readonly List<long> idList;
        /// <summary>
        /// Set to true only as the constructor's last step, so IsInitialized reports false during
        /// InitializeComponent and SynchronizeListView.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Starts as Cancel, so any close that does not go through the Save button, such as the
        /// title-bar close, counts as a cancel.
        /// </summary>
        private WindowClosingReason closeReason = WindowClosingReason.Cancel;

        #endregion

        #region Constructor & Initialization

        public AddAssociation(T ownerList, T fullList)
        {
            _ownerList = ownerList;
            _fullList = fullList;

            // Read before the controls exist, so the IDs reflect the owner list as it was when the
            // dialog opened.
            idList = GetAllId(_ownerList);

            InitializeComponent();

            SynchronizeListView();

            checkedListBoxControl1.ResumeLayout();
            // Replaces the designer's untranslated title with the translated one.
            Text = TranslatorClass.GetLanguageString("Assign");
            isInitialized = true;
        }

        public static void ShowAssociationWindow(T currentList, T fullList,
                                                 EventHandler<AssociationArguments> OnSaveButtonClickHandler)
        {
            var associationWindow = new AddAssociation<T, C>(currentList, fullList);

            if (OnSaveButtonClickHandler != null)
            {
                associationWindow.SaveButtonClick += OnSaveButtonClickHandler;
            }

            associationWindow.ShowDialog();
        }

        public static void ShowAssociationWindow(T currentList, T fullList)
        {
            ShowAssociationWindow(currentList, fullList, null);
        }

        #endregion

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Handlers run before Close, while the dialog is still open and before FormClosing.
            OnSaveButtonClicked();
            Close(WindowClosingReason.Submit);
        }

        #region Events

        public event EventHandler<AssociationArguments> SaveButtonClick;

        private void OnSaveButtonClicked()
        {
            EventHandler<AssociationArguments> handler = SaveButtonClick;
            if (handler != null)
                handler(this, new AssociationArguments());
        }

        #endregion

        private bool IsInitialized()
        {
            return isInitialized;
        }

        #region Fenstersteuerung

        /// <summary>
        /// Beim schliessen des Fensters wird nachgeschaut ob es abgebrochen wurde.
        /// </summary>
        private void Close(WindowClosingReason reason)
        {
            closeReason = reason;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close(WindowClosingReason.Cancel);
        }

        private void AddAssociation_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a Cancel close reaches CleanupList; after Save the reason is Submit and this
            // step is skipped.
            if (closeReason == WindowClosingReason.Cancel)
                CleanupList();
        }

        #endregion

        #region Designer

        private IContainer components;
        private CheckedListBoxControl checkedListBoxControl1;
        private PromoSimpleButton btnCancel;
        private PromoSimpleButton btnSave;

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when called from Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the list box displays Description, uses ID as its value, checks on
        /// click and sorts ascending. Cancel also carries DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkedListBoxControl1 = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.btnCancel = new PromoSimpleButton();
            this.btnSave = new PromoSimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListBoxControl1
            // 
            this.checkedListBoxControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxControl1.CheckOnClick = true;
            this.checkedListBoxControl1.DisplayMember = "Description";
            this.checkedListBoxControl1.HotTrackItems = true;
            this.checkedListBoxControl1.Location = new System.Drawing.Point(12, 12);
            this.checkedListBoxControl1.Name = "checkedListBoxControl1";
            this.checkedListBoxControl1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.checkedListBoxControl1.Size = new System.Drawing.Size(379, 440);
            this.checkedListBoxControl1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.checkedListBoxControl1.TabIndex = 0;
            this.checkedListBoxControl1.ValueMember = "ID";
            this.checkedListBoxControl1.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.checkedListBoxControl1_ItemCheck);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(316, 460);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Abbrechen";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(235, 460);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "&Speichern";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // AddAssociation
            // 
            this.ClientSize = new System.Drawing.Size(403, 495);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.checkedListBoxControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddAssociation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Assign";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddAssociation_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
