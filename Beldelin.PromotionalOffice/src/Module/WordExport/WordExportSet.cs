/*
 * Immutable pairing of a Word export item with a numeric id, both set once in the constructor and
 * exposed read-only.
 */
namespace Beldelin.PromotionalOffice.Module.WordExport{
    public class WordExportSet{
        private WordExportItem exportItem;
        private long id;

        public WordExportSet(WordExportItem exportItem, long id){
            this.exportItem = exportItem;
            this.id = id;
        }

        public WordExportItem ExportItem{
            get { return exportItem; }
        }

        public long Id{
            get { return id; }
        }
    }
}
