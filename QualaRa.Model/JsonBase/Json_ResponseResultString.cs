/*
 * Fixes the result type to string, for responses whose result is a JSON string.
 */
namespace QualaRa.Model.JsonBase
{
    public class Json_ResponseResultString : Json_ResponseResultBase<string>
    {
    }
}
