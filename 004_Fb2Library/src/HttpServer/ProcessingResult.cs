/*
 * Request processing outcomes: Continue (0), SendResponse (1) or Abort (2).
 */
namespace HttpServer
{
    public enum ProcessingResult
    {
        Continue=0,
        SendResponse,
        Abort
    }
}
