/*
 * Import step that sends one DB2 query to update table statistics through
 * REORGCHK_UPDATE_STATISTICS.
 */
using BLToolkit.Data;
using Fb2Library.Import;

internal sealed class UpdateStatisticsCommand : UpdateStatisticsCommandBase {
	public override void Execute(DbManager dbManager, BatchImportContext context)
	{
		const string DB2_UPDATE_STATISTICS = "SELECT SUBSTR(PROCEDURE, 38), REORGCHK_UPDATE_STATISTICS('TABLE', SUBSTR(PROCEDURE, 38)) FROM SYSIBM.SYSPROCEDURES WHERE PROCEDURE LIKE '%.REORGCHK_UP_STATS' ORDER BY PROCEDURE";

		dbManager.SetCommand(DB2_UPDATE_STATISTICS);
		// Runs as a non-query, so the selected rows are discarded and only the side effects of the
		// function calls remain.
		dbManager.ExecuteNonQuery();
	}
}
