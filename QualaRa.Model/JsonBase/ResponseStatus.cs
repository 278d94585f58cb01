/*
 * Two-state response outcome; Fail is 0, so an unset value defaults to Fail.
 */
namespace QualaRa.Model.JsonBase
{
    public enum ResponseStatus
    {
        Fail = 0,

        Success = 1,
    }
}
