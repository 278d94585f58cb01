/*
 * Result typed as object, so any JSON result shape deserializes without a model.
 */
namespace QualaRa.Model.JsonBase
{
    public class Json_ResponseResultDefault : Json_ResponseResultBase<object>
    {
    }
}
