/*
 * A grid control that registers the PromoGridView kind and makes it the default view for new
 * grids. RegisterAvailableViewsCore adds the registrator, and CreateDefaultView then asks for that
 * view by name. ExportToAnything lets the user pick a file and a format, then calls the matching
 * built-in export. Any error is shown in a message box instead of being thrown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.DataGrid
{
    [System.ComponentModel.ToolboxItem(true)]
    public class PromoGridControl : GridControl
    {
        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            base.RegisterAvailableViewsCore(collection);
            // The base call comes first, so the standard views stay available alongside the added
            // one.
            collection.Add(new PromoGridInfoRegistrator());
        }

        protected override BaseView CreateDefaultView()
        {
            // The name must equal PromoGridInfoRegistrator.ViewName, or no view can be created
            // under it.
            return CreateView("PromoGridView");
        }

        #region Export

        /// <summary>
        /// Exports Grid to desired Format
        /// </summary>
        /// <param name="title">optional title of the save dialog</param>
        public void ExportToAnything(string title = null)
        {
            try
            {
                using (var saveFile = new SaveFileDialog())
                {
                    saveFile.AddExtension = true;
                    // The filter order fixes the 1-based FilterIndex cases below: 1 is xls, 2 csv,
                    // 3 pdf, 4 xlsx. Reordering the filters requires reordering the cases.
                    saveFile.Filter = "Excel-File (*.xls)|*.xls|CSV-File (*.csv)|*.csv|PDF-File (*.pdf)|*.pdf|Excel-File (*.xlsx)|*.xlsx";
                    saveFile.FilterIndex = 1;
                    if (!string.IsNullOrEmpty(title))
                    {
                        saveFile.Title = title;
                    }

                    if (saveFile.ShowDialog() == DialogResult.OK)
                    {
                        switch (saveFile.FilterIndex)
                        {
                            case 1:
                                var options = new XlsExportOptions();
                                // Value mode writes cell values instead of their formatted display
                                // text.
                                options.TextExportMode = TextExportMode.Value;
                                ExportToXls(saveFile.FileName, options);
                                break;
                            case 2:
                                // The CSV output is semicolon-separated and UTF-8 encoded.
                                ExportToText(saveFile.FileName, new TextExportOptions(";", Encoding.UTF8));
                                break;
                            case 3:
                                ExportToPdf(saveFile.FileName);
                                break;
                            case 4:
                                var xlsxOptions = new XlsxExportOptions();
                                xlsxOptions.TextExportMode = TextExportMode.Value;
                                ExportToXlsx(saveFile.FileName, xlsxOptions);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, whether from the dialog or from writing the file, ends here. Only
                // the message is shown, under a translated "Error" caption.
                XtraMessageBox.Show(e.Message, TranslatorClass.GetLanguageString("Error"), MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
