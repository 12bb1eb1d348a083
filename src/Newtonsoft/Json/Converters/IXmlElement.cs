namespace Newtonsoft.Json.Converters
{
    internal interface IXmlElement : IXmlNode
    {
        /// <summary>
        /// An attribute is passed as an IXmlNode rather than as a name and value pair.
        /// </summary>
        void SetAttributeNode(IXmlNode attribute);
        string GetPrefixOfNamespace(string namespaceURI);
    }
}
