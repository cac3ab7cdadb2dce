/*
 * ResultBase extended with the typed payload that the WebApiService parsers fill.
 */
namespace GarbeRex.Models
{
    public class ResultGeneric<T> : ResultBase
    {
        public T Result { get; set; }
    }
}
