// Stand-in for the SimpleJSON plug-in: a node of a parsed JSON text, over System.Text.Json's nodes.
// As in Unity code, a missing key and a JSON null compare equal to null, yet can still be indexed
// and read (they give more missing nodes, 0 and "" / "null").
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		internal enum Kind { Missing, Null, Object, Array, Value }

		static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal readonly Kind kind;
		internal readonly JsonNode node;

		internal JSONNode(Kind kind, JsonNode node)
		{
			this.kind = kind;
			this.node = node;
		}

		internal static JSONNode Wrap(JsonNode n)
		{
			if (n == null) {
				return new JSONNode(Kind.Null, null);
			}
			if (n is JsonArray) {
				return new JSONArray(n);
			}
			return new JSONNode(n is JsonObject ? Kind.Object : Kind.Value, n);
		}

		bool IsNullLike { get { return kind == Kind.Missing || kind == Kind.Null; } }

		/// <summary>The member of an object; a missing node for anything else.</summary>
		public JSONNode this[string key] {
			get {
				JsonNode child;
				if (kind == Kind.Object && ((JsonObject)node).TryGetPropertyValue(key, out child)) {
					return Wrap(child);
				}
				return new JSONNode(Kind.Missing, null);
			}
		}

		/// <summary>The item of an array; a missing node for anything else.</summary>
		public JSONNode this[int index] {
			get {
				if (kind == Kind.Array && index >= 0 && index < ((JsonArray)node).Count) {
					return Wrap(((JsonArray)node)[index]);
				}
				return new JSONNode(Kind.Missing, null);
			}
		}

		/// <summary>Items of an array or members of an object; 0 for anything else.</summary>
		public int Count {
			get {
				if (kind == Kind.Array) {
					return ((JsonArray)node).Count;
				}
				if (kind == Kind.Object) {
					return ((JsonObject)node).Count;
				}
				return 0;
			}
		}

		/// <summary>A string's text, a number's or a boolean's JSON text, "null" for a JSON null, and
		/// "" for a missing node, an object or an array.</summary>
		public string Value {
			get {
				switch (kind) {
				case Kind.Null:
					return "null";
				case Kind.Value:
					JsonValue v = (JsonValue)node;
					if (v.GetValueKind() == JsonValueKind.String) {
						return v.GetValue<string>();
					}
					return v.ToJsonString();
				default:
					return "";
				}
			}
		}

		/// <summary>The number in Value (a number, or a string holding one); 0 otherwise.</summary>
		public int AsInt {
			get {
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
					return i;
				}
				return (int)AsDouble;
			}
		}

		public float AsFloat {
			get { return (float)AsDouble; }
		}

		public double AsDouble {
			get {
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) {
					return d;
				}
				return 0;
			}
		}

		/// <summary>This node if it is an array; otherwise an empty array that compares equal to null,
		/// so it can be both tested and iterated.</summary>
		public JSONArray AsArray {
			get {
				JSONArray array = this as JSONArray;
				return array ?? new JSONArray(null);
			}
		}

		/// <summary>This node if it is an object; otherwise a missing node (equal to null).</summary>
		public JSONNode AsObject {
			get { return kind == Kind.Object ? this : new JSONNode(Kind.Missing, null); }
		}

		/// <summary>The node as JSON text ("" for a missing node).</summary>
		public override string ToString()
		{
			switch (kind) {
			case Kind.Missing:
				return "";
			case Kind.Null:
				return "null";
			default:
				return node.ToJsonString(writeOptions);
			}
		}

		/// <summary>Null for a missing node or a JSON null, else Value.</summary>
		public static implicit operator string(JSONNode n)
		{
			return n == null ? null : n.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
			JSONNode bNode = b as JSONNode;
			bool bNull = b == null || (!ReferenceEquals(bNode, null) && bNode.IsNullLike);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return !ReferenceEquals(bNode, null) && ReferenceEquals(a.node, bNode.node);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return node == null ? 0 : node.GetHashCode();
		}
	}
}
