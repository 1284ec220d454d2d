// Plain stand-in for the Word interop written for this project: an in-memory word processor. A
// document is plain text with fields anchored at character positions; DOCPROPERTY fields show the
// document's custom properties when updated. Files are read and written as plain text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// An in-memory word processor: Documents.Open and Add register a Document and make it
    /// ActiveDocument. A document's text never changes, and Range.Text renders it lazily with each
    /// field's DisplayText. For DOCPROPERTY fields, Field.Update takes that text from
    /// CustomDocumentProperties.
    /// </summary>
    public enum WdWindowState
    {
        wdWindowStateNormal = 0,
        wdWindowStateMaximize = 1,
        wdWindowStateMinimize = 2
    }

    public enum WdFieldType
    {
        wdFieldEmpty = -1,
        wdFieldDocProperty = 85
    }

    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    public abstract class _Application
    {
        private Document activeDocument;

        protected _Application()
        {
            Documents = new Documents(this);
            COMAddIns = new COMAddIns();
            ComRuntime.RegisterActiveObject("Word.Application", this);
        }

        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;

        public Documents Documents { get; private set; }

        public COMAddIns COMAddIns { get; private set; }

        public bool Visible { get; set; }

        public WdWindowState WindowState { get; set; }

        /// <summary>
        /// The document last opened or added; throws while no document is open.
        /// </summary>
        public Document ActiveDocument
        {
            get
            {
                if (activeDocument == null)
                {
                    throw new COMException("This command is not available because no document is open.");
                }
                return activeDocument;
            }
            internal set { activeDocument = value; }
        }

        public Selection Selection
        {
            get { return ActiveDocument.Selection; }
        }

        /// <summary>
        /// Empty here; Word itself brings its window to the front.
        /// </summary>
        public void Activate()
        {
        }

        internal void OnDocumentBeforeSave(Document document, ref bool saveAsUI, ref bool cancel)
        {
            DocumentBeforeSave?.Invoke(document, ref saveAsUI, ref cancel);
        }
    }

    public class Application : _Application
    {
    }

    public class Documents : IEnumerable
    {
        private readonly _Application application;
        private readonly List<Document> documents = new List<Document>();

        internal Documents(_Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return documents.Count; }
        }

        /// <summary>
        /// Only FileName is used, and the file is read as plain text; Word would parse its document
        /// formats and honour the other options.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string fileName = FileName.ToString();
            return Register(new Document(application, fileName, File.ReadAllText(fileName)));
        }

        /// <summary>
        /// Template and the other arguments are ignored here, so every new document starts empty,
        /// while Word bases it on a template.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            return Register(new Document(application, null, string.Empty));
        }

        public IEnumerator GetEnumerator()
        {
            return documents.GetEnumerator();
        }

        private Document Register(Document document)
        {
            documents.Add(document);
            application.ActiveDocument = document;
            return document;
        }
    }

    public class Document
    {
        private readonly string text;

        internal Document(_Application application, string fullName, string text)
        {
            Application = application;
            FullName = fullName;
            this.text = text;
            CustomDocumentProperties = new DocumentProperties();
            Fields = new Fields(this);
            Selection = new Selection(this);
        }

        public _Application Application { get; private set; }

        /// <summary>
        /// The file the document was opened from or last saved to; null for a new document.
        /// </summary>
        public string FullName { get; private set; }

        /// <summary>
        /// The folder of <see cref="FullName" />; empty for a new document.
        /// </summary>
        public string Path
        {
            get { return FullName == null ? "" : System.IO.Path.GetDirectoryName(FullName); }
        }

        public object CustomDocumentProperties { get; private set; }

        public Fields Fields { get; private set; }

        internal Selection Selection { get; private set; }

        public Range Content
        {
            get { return Range(0, text.Length); }
        }

        /// <summary>
        /// Raises the host's DocumentBeforeSave; unless a handler cancels, writes the document to its
        /// file (a new document, never saved, has none to write to).
        /// </summary>
        public void Save()
        {
            bool saveAsUI = FullName == null;
            bool cancel = false;
            Application.OnDocumentBeforeSave(this, ref saveAsUI, ref cancel);
            // A never-saved document is not written and no Save As dialog appears, unlike Word,
            // which prompts for a file name.
            if (!cancel && FullName != null)
            {
                File.WriteAllText(FullName, Content.Text);
            }
        }

        /// <summary>
        /// FileFormat and the other options are ignored; the rendered text, field results included,
        /// is written as plain text.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            FullName = FileName.ToString();
            File.WriteAllText(FullName, Content.Text);
        }

        internal Range Range(int start, int end)
        {
            return new Range(this, start, end, () => Render(start, end));
        }

        /// <summary>
        /// The text between the positions with the fields anchored there shown as they are
        /// displayed; a field at the very end belongs to the range that reaches the end.
        /// </summary>
        private string Render(int start, int end)
        {
            var result = new StringBuilder();
            int position = start;
            foreach (Field field in Fields.Cast<Field>().Where(f => f.Position >= start && (f.Position < end || f.Position == end && end == text.Length)))
            {
                result.Append(text, position, field.Position - position).Append(field.DisplayText);
                position = field.Position;
            }
            return result.Append(text, position, end - position).ToString();
        }
    }

    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public int Start { get; set; }

        public int End { get; set; }

        public Range Range
        {
            get { return document.Range(Start, End); }
        }
    }

    public class Range
    {
        private readonly Func<string> text;

        internal Range(Document document, int start, int end, Func<string> text)
        {
            Document = document;
            Start = start;
            End = end;
            this.text = text;
        }

        public Document Document { get; private set; }

        public int Start { get; private set; }

        public int End { get; private set; }

        /// <summary>
        /// Read-only here; in Word a range's Text can also be set to change the document.
        /// </summary>
        public string Text
        {
            get { return text(); }
        }
    }

    public class Fields : IEnumerable
    {
        private readonly Document document;
        private readonly List<Field> fields = new List<Field>();

        internal Fields(Document document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public Field Item(int Index)
        {
            return fields[Index - 1];
        }

        /// <summary>
        /// Puts a field at the range's start (after fields already there) and updates it. A typed
        /// field's code is its keyword followed by the text.
        /// </summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            WdFieldType type = Type is WdFieldType ? (WdFieldType)Type : WdFieldType.wdFieldEmpty;
            string code = type == WdFieldType.wdFieldDocProperty ? "DOCPROPERTY " + Text : Convert.ToString(Text);
            if (PreserveFormatting is bool && (bool)PreserveFormatting)
            {
                code += @" \* MERGEFORMAT";
            }
            // Only Range.Start is used, so text the range covers stays, whereas Word replaces a
            // non-collapsed range with the field.
            var field = new Field(document, Range.Start, type, code);
            fields.Insert(fields.Count(f => f.Position <= Range.Start), field);
            field.Update();
            return field;
        }

        /// <summary>
        /// Updates every field; returns 0, or the 1-based index of the first field that failed.
        /// </summary>
        public int Update()
        {
            int failed = 0;
            for (int i = 0; i < fields.Count; i++)
            {
                if (!fields[i].Update() && failed == 0)
                {
                    failed = i + 1;
                }
            }
            return failed;
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }
    }

    public class Field
    {
        private readonly Document document;
        private readonly string code;
        private string result = string.Empty;

        internal Field(Document document, int position, WdFieldType type, string code)
        {
            this.document = document;
            Position = position;
            Type = type;
            this.code = code;
        }

        public WdFieldType Type { get; private set; }

        public bool ShowCodes { get; set; }

        public Range Code
        {
            get { return new Range(document, Position, Position, () => code); }
        }

        public Range Result
        {
            get { return new Range(document, Position, Position, () => result); }
        }

        internal int Position { get; private set; }

        internal string DisplayText
        {
            get { return ShowCodes ? "{ " + code + " }" : result; }
        }

        /// <summary>
        /// A DOCPROPERTY field takes the value of the named custom property; other fields keep
        /// their result.
        /// </summary>
        public bool Update()
        {
            string[] words = code.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Fields other than DOCPROPERTY report success without recalculating, unlike Word,
            // which evaluates every field type.
            if (words.Length < 2 || !string.Equals(words[0], "DOCPROPERTY", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            DocumentProperty property = ((DocumentProperties)document.CustomDocumentProperties)
                .Cast<DocumentProperty>()
                .FirstOrDefault(p => string.Equals(p.Name, words[1].Trim('"'), StringComparison.OrdinalIgnoreCase));
            result = property != null ? Convert.ToString(property.Value) : "Error! Unknown document property name.";
            return property != null;
        }
    }
}
