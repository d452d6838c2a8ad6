/*
 * Common response envelope; Data holds endpoint-specific payloads, null on failure.
 */
namespace MouseLink.Server.Api
{
    public class MA_ResultModel
    {
        public bool Success { set; get; } = false;
        public string? Message { set; get; } = null;
        public object? Data { set; get; } = null;
    }
}
