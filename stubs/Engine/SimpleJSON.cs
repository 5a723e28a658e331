// Stand-in for SimpleJSON, which no registry serves here: JSON.Parse hands on to System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public override string ToString() => node.ToJsonString();
    }

    public static class JSON
    {
        /// <summary> The parsed node, or null for text that is not JSON. </summary>
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                var node = JsonNode.Parse(aJSON);
                return node == null ? null : new JSONNode(node);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
