// Stand-in for JsonFx.Json, the reader FeedbackSender reads Trello's replies with; parsing is handed on to System.Text.Json.
namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return System.Text.Json.JsonSerializer.Deserialize<T>(value);
        }
    }
}
