// Stand-in for SimpleJSON (the game's fork of the small JSON library): JSON, the entry point that parses a text into nodes.
namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Parses a JSON text. An empty text, or one whose top level is not an object or an array,
        /// gives null (the callers test the result against null).
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
