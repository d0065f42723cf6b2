using System;
using System.Text;

namespace LicenseCommunication
{
	/// <summary>
	/// Interface to access data in XML file/string.
	/// </summary>
	internal interface IXmlParser
	{
		/// <summary>
		/// Initializes XML document.
		/// </summary>
		/// <param name="xmlFile">Name of the XML file to be loaded.</param>
		void LoadXmlFile(string xmlFile);

		/// <summary>
		/// Initializes XML document.
		/// </summary>
		/// <param name="xmlStr">XML string to be loaded.</param>
		void LoadXmlStr(string xmlStr);

		/// <summary>
		/// Returns XML string.
		/// </summary>
		/// <returns>XML string.</returns>
		string GetXmlStr();

		/// <summary>
		/// Returns UTF-8 formatted XML string.
		/// </summary>
		/// <returns>UTF-8 formatted XML string.</returns>
		string GetUTF8Xml();

		/// <summary>
		/// Returns the data written in XML document by node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to get the data from.</param>
		/// <param name="index">Index of the node to get the data from.</param>
		/// <param name="nodeData">Data of the node.</param>
		void GetXmlNodeData(string nodeName, int index, out string nodeData);

		/// <summary>
		/// Writes the data in XML document by node name.
		/// If node name doesn't exist XML string will be updated to include that node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to update the data in.</param>
		/// <param name="index">Index of the node to write the data in.</param>
		/// <param name="nodeData">Data of the node.</param>
		void SetXmlNodeData(string nodeName, int index, string nodeData);

		/// <summary>
		/// Returns number of elements in XML document having same node name.
		/// </summary>
		/// <param name="nodeName">Name of the node to get number of elements for.</param>
		/// <returns>Number of elements found in XML document.</returns>
		int GetNodeCount(string nodeName);

		/// <summary>
		/// Returns UTF-16/custom formatted XML string.
		/// </summary>
		/// <param name="encoding">Encoding representation of the XML string.</param>
		/// <returns>XML string in custom encoding.</returns>
		string GetXml(Encoding encoding);
	}
}
