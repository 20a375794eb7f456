// Stand-in for the Windows Runtime JSON API, which cannot be had here: it reads the JSON with
// Newtonsoft's JToken.
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public enum JsonValueType
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object
    }

    public interface IJsonValue
    {
        JsonValueType ValueType { get; }
        JsonArray GetArray();
        JsonObject GetObject();
        double GetNumber();
        string GetString();
    }

    public class JsonValue : IJsonValue
    {
        internal readonly JToken Token;

        internal JsonValue(JToken token)
        {
            Token = token;
        }

        internal static IJsonValue Wrap(JToken token)
        {
            if (token is JObject obj)
                return new JsonObject(obj);
            if (token is JArray array)
                return new JsonArray(array);
            return new JsonValue(token ?? JValue.CreateNull());
        }

        public JsonValueType ValueType
        {
            get
            {
                switch (Token.Type)
                {
                    case JTokenType.Boolean: return JsonValueType.Boolean;
                    case JTokenType.Integer:
                    case JTokenType.Float: return JsonValueType.Number;
                    case JTokenType.String: return JsonValueType.String;
                    case JTokenType.Array: return JsonValueType.Array;
                    case JTokenType.Object: return JsonValueType.Object;
                    default: return JsonValueType.Null;
                }
            }
        }

        /// <summary>
        /// A value of another kind throws InvalidCastException in this stub, not the error the
        /// Windows class raises for a wrong-type call.
        /// </summary>
        public JsonArray GetArray() => (JsonArray)this;

        public JsonObject GetObject() => (JsonObject)this;

        public double GetNumber() => Token.Value<double>();

        public string GetString() => Token.Value<string>();
    }

    public sealed class JsonObject : JsonValue
    {
        internal JsonObject(JObject obj) : base(obj)
        {
        }

        public static JsonObject Parse(string input) => new JsonObject(JObject.Parse(input));

        /// <summary>
        /// A missing key gives a value of type Null in this stub, whereas the Windows JsonObject
        /// lookup throws for an absent key.
        /// </summary>
        public IJsonValue this[string key] => Wrap(Token[key]);
    }

    public sealed class JsonArray : JsonValue
    {
        internal JsonArray(JArray array) : base(array)
        {
        }

        public IJsonValue this[int index] => Wrap(Token[index]);
    }
}
