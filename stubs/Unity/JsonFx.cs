// Stand-in for JsonFx.Json (imported by the front end, no member used).
namespace JsonFx.Json
{
    public class JsonReader
    {
    }
}
