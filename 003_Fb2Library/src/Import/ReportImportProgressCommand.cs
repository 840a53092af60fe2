using BLToolkit.Data;

namespace Fb2Library.Import {
    /// <summary>
    /// A marker in the command stream: the batch runner reads Progress out of RecordCount records
    /// from it; it changes nothing in the database.
    /// </summary>
    public class ReportImportProgressCommand : AbstractImportCommand {
        private readonly int recordCount;
        private readonly int progress;

        public ReportImportProgressCommand(int recordCount, int progress) {
            this.recordCount = recordCount;
            this.progress = progress;
        }

        public int RecordCount {
            get { return this.recordCount; }
        }

        public int Progress {
            get { return this.progress; }
        }

        public override void Execute(DbManager db, BatchImportContext context) {
        }
    }
}
