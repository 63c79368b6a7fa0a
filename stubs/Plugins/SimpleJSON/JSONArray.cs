// Stand-in for the SimpleJSON plug-in: a JSON array, which can be iterated and indexed. Made from a
// node that is not an array, it is empty and compares equal to null.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		internal JSONArray(JsonNode array) : base(array == null ? Kind.Missing : Kind.Array, array)
		{
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			for (int i = 0; i < Count; i++) {
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
