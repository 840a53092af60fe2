/*
 * A task token that discards step counts, progress reports and task completion, for use wherever a
 * token is required but nothing should be reported.
 */
using Fb2Library.Services;

internal sealed class NullTaskToken : AbstractTaskToken {
  #region Методы

  #region Переопределяемые

  public override void Step(int num) {
    // игнорируем.
  }

  public override void ReportProgress(double percentFinished) {
    // игнорируем.
  }

  public override void EndTask() {
  }

  #endregion Переопределяемые

  #endregion Методы
}
