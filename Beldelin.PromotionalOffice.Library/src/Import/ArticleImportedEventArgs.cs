using System;

namespace Beldelin.PromotionalOffice.Library.Import {
    /// <summary>
    /// EventArgs, die eine Gesamtanzahl an Artikel enthält,
    /// bei bereits importierten Artikeln den Fortschritt,
    /// und eine Referenz zurück auf den ArticleCSVImporter-Sender.
    /// </summary>
    public class ArticleImportedEventArgs : EventArgs {
        private readonly ArticleCSVImporter sender;
        private readonly int count;
        private readonly int progress;

        /// <summary>
        /// Holds only the values it is given; Progress counts articles already imported and Count
        /// is the total, e.g. 40 of 200.
        /// </summary>
        public ArticleImportedEventArgs(ArticleCSVImporter sender, int count, int progress) {
            this.sender = sender;
            this.count = count;
            this.progress = progress;
        }

        public ArticleCSVImporter Sender {
            get { return sender; }
        }

        public int Progress {
            get { return progress; }
        }

        public int Count {
            get { return count; }
        }
    }
}
