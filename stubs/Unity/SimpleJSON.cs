// Stand-in for the SimpleJSON parser, on System.Text.Json. A missing element or member is a node that
// compares equal to null, prints as "" and gives the same for its own [ ].
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {

public class JSONNode {
    static readonly JsonSerializerOptions plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly JsonNode node;
    internal JSONNode(JsonNode node) => this.node = node;

    public JSONNode this[int i] => new(node switch {
        JsonArray a when i >= 0 && i < a.Count => a[i],
        JsonObject o when i >= 0 && i < o.Count => o.ElementAt(i).Value,
        _ => null,
    });
    public JSONNode this[string key] => new(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);
    public int Count => node switch { JsonArray a => a.Count, JsonObject o => o.Count, _ => 0 };
    public override string ToString() => node == null ? "" : node.ToJsonString(plain);

    public static bool operator ==(JSONNode a, object b) => b is null ? a is null || a.node == null : ReferenceEquals(a, b);
    public static bool operator !=(JSONNode a, object b) => !(a == b);
    public override bool Equals(object obj) => this == obj;
    public override int GetHashCode() => node?.GetHashCode() ?? 0;
}

public static class JSON {
    public static JSONNode Parse(string text) => new(JsonNode.Parse(text));
}
}
