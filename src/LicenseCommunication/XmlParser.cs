using System;
using System.IO;
using System.Text;
using System.Xml;

namespace LicenseCommunication
{
	/// <summary>
	/// Accesses data in XML file/string through System.Xml.XmlDocument.
	/// Nodes are found by their tag name.
	/// </summary>
	internal class XmlParser : IXmlParser
	{
		private XmlDocument doc = new XmlDocument();

		/// <summary>
		/// Initializes XML document.
		/// </summary>
		/// <param name="xmlFile">Name of the XML file to be loaded.</param>
		public void LoadXmlFile(string xmlFile)
		{
			doc.Load(xmlFile);
		}

		/// <summary>
		/// Initializes XML document.
		/// </summary>
		/// <param name="xmlStr">XML string to be loaded.</param>
		public void LoadXmlStr(string xmlStr)
		{
			doc.LoadXml(xmlStr);
		}

		/// <summary>
		/// Returns XML string.
		/// </summary>
		/// <returns>XML string.</returns>
		public string GetXmlStr()
		{
			return doc.OuterXml;
		}

		/// <summary>
		/// Returns UTF-8 formatted XML string.
		/// </summary>
		/// <returns>UTF-8 formatted XML string.</returns>
		public string GetUTF8Xml()
		{
			return GetXml(new UTF8Encoding(false));
		}

		/// <summary>
		/// Returns the node by node name, null if there is none.
		/// </summary>
		/// <param name="nodeName">Tag name of the node.</param>
		/// <param name="index">Index of the node among those with that name.</param>
		/// <returns>The node or null.</returns>
		public XmlNode GetXmlNode(string nodeName, int index)
		{
			XmlNodeList nodes = doc.GetElementsByTagName(nodeName);
			return index < nodes.Count ? nodes[index] : null;
		}

		/// <summary>
		/// Returns the data written in XML document by node name, "" if there is no such node.
		/// </summary>
		/// <param name="nodeName">Name of the node to get the data from.</param>
		/// <param name="index">Index of the node to get the data from.</param>
		/// <returns>Data of the node.</returns>
		public string GetXmlNodeData(string nodeName, int index)
		{
			XmlNode node = GetXmlNode(nodeName, index);
			return node == null ? "" : node.InnerText;
		}

		/// <summary>
		/// Returns the data written in XML document by node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to get the data from.</param>
		/// <param name="index">Index of the node to get the data from.</param>
		/// <param name="nodeData">Data of the node.</param>
		public void GetXmlNodeData(string nodeName, int index, out string nodeData)
		{
			nodeData = GetXmlNodeData(nodeName, index);
		}

		/// <summary>
		/// Writes the data in XML document by node name.
		/// If node name doesn't exist XML string will be updated to include that node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to update the data in.</param>
		/// <param name="index">Index of the node to write the data in.</param>
		/// <param name="nodeData">Data of the node.</param>
		public void SetXmlNodeData(string nodeName, int index, string nodeData)
		{
			XmlNode node = GetXmlNode(nodeName, index);
			if (node == null)
			{
				node = doc.DocumentElement.AppendChild(doc.CreateElement(nodeName));
			}
			node.InnerText = nodeData;
		}

		/// <summary>
		/// Returns number of elements in XML document having same node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to get number of elements for.</param>
		/// <returns>Number of elements found in XML document.</returns>
		public int GetNodeCount(string nodeName)
		{
			return doc.GetElementsByTagName(nodeName).Count;
		}

		/// <summary>
		/// Returns UTF-16/custom formatted XML string.
		/// </summary>
		/// <param name="encoding">Encoding representation of the XML string.</param>
		/// <returns>XML string in custom encoding.</returns>
		public string GetXml(Encoding encoding)
		{
			MemoryStream stream = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = encoding;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				doc.Save(writer);
			}
			stream.Position = 0;
			return new StreamReader(stream, encoding).ReadToEnd();
		}
	}
}
