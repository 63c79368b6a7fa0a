// Stand-in for the SimpleJSON plug-in: the entry point. The parsing itself is done by System.Text.Json.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>The tree of the text, or null when the text is not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text)) {
				return null;
			}
			try {
				return JSONNode.Wrap(JsonNode.Parse(text));
			} catch (JsonException) {
				return null;
			} catch (ArgumentException) {
				// e.g. an object with the same key twice
				return null;
			}
		}
	}
}
