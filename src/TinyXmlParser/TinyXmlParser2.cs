using System;
using System.Collections.Generic;

public class TinyXmlParser2
{
}

namespace TinyXmlParser
{
	/// <summary>
	/// A minimal string-slicing parser. It does not handle entities, CDATA or a nested element with
	/// the same name as its parent.
	/// </summary>
	public class XmlDocument: XmlNode
	{
		
		private int limitDepth = 0;
		
		public XmlDocument()
		{	
		}
		
		public void LoadXml(string xmlString)
		{
			// Input must begin exactly with "<". Leading whitespace is rejected before the header
			// is stripped.
			if (xmlString.StartsWith("<") == false)
			{
				throw new Exception("Invalid XML input!\n***\n"+xmlString);
			}
			
			xmlString = RemoveXMLHeaderTag(xmlString);
			
			// Each top-level element consumes text until nothing is left. Text after the last
			// closing tag will be handed in again.
			while (xmlString.Length > 0)
			{
				XmlNode node = new XmlNode();
				xmlString = DetectNodeAndGetAttributes(xmlString, ref node);
				limitDepth--;
				ChildNodes.Add(node);
			}
		}
		
		/// <summary>
		/// Detects the nodes and gets the tag and attributes for this node.
		/// Propagates down deeper the nodes found
		/// </summary>
		/// <returns>
		/// The text left after this node.
		/// </returns>
		/// <param name='node'>
		/// Node.
		/// </param>
		private string DetectNodeAndGetAttributes(string xmlString, ref XmlNode node)
		{	
			// This counter holds the depth of the node being read: each caller takes it back down.
			// Past 1000 nested nodes, parsing stops and returns empty.
			if ((limitDepth++) == 1000)
			{
				return string.Empty;
			}
			
			string name = string.Empty;
			string attrib = string.Empty;

			
			int start = xmlString.IndexOf("<");
			int end = xmlString.IndexOf(">");
			
			if (start > -1 && end > start)
			{
				attrib = xmlString.Substring(start + 1, end - start - 1);
				
				// Comments and declarations starting with "!" are skipped. A ">" inside them ends
				// the skip early.
				if (attrib[0] == '!')
				{
					return xmlString.Substring(end+1, xmlString.Length - end - 1);
				}

				// A self-closing tag. For `<a x="1"/>` the name is "a" and the attributes are
				// `x="1"`.
				if (attrib[attrib.Length-1] == '/')
				{
					int startAttrIndex = attrib.IndexOf(' ');
					
					if (startAttrIndex > -1)
					{
						name = attrib.Substring(0, startAttrIndex);
						attrib = attrib.Substring(startAttrIndex+1, attrib.Length - startAttrIndex - 2);
					}
					else
					{
						name = attrib.Substring(0, attrib.Length - 1);
						attrib = string.Empty;
					}
					
					node.Name = name;
					if (attrib.IndexOf('=') > -1)
					{
						node.Attributes = GetAttributes(attrib);
					}
					return xmlString.Substring(end+1, xmlString.Length - end - 1);
				}

				int startAttrib = attrib.IndexOf(' ');
				
				if (startAttrib > -1)
				{
					name = attrib.Substring(0, startAttrib);
					attrib = attrib.Substring(startAttrib + 1, attrib.Length - startAttrib - 1);
				}
				else
				{
					name = attrib.Substring(0, attrib.Length);
					attrib = string.Empty;
				}
				
				
				string endtag = "</"+name+">";
				node.Name = name;
				if (attrib.IndexOf('=') > -1)
				{
					node.Attributes = GetAttributes(attrib);
				}
				// This finds the first matching close tag, so nested tags with the same name close
				// too early. A missing close tag gives -1, and Substring then throws.
				int startEndTag = xmlString.IndexOf(endtag);
				string rest = xmlString.Substring(end+1, startEndTag - end - 1);
				// Text keeps no surrounding whitespace.
				rest = rest.Trim();
				// Text holds the raw inner markup, child tags included.
				node.Text = rest;
				//detect child nodes inside this node
				
				while (rest.IndexOf('<') > -1)
				{
					XmlNode childNode = new XmlNode();
					rest = DetectNodeAndGetAttributes(rest, ref childNode);
					limitDepth--;
					node.ChildNodes.Add(childNode);
				}

				//return the text left that belongs to the parent node
				return xmlString.Substring(startEndTag + endtag.Length, xmlString.Length - (startEndTag + endtag.Length));

			}
			return string.Empty;
			
		}

		/// <summary>
		/// Gets the attributes of a tag
		/// </summary>
		/// <returns>
		/// The attributes.
		/// </returns>
		/// <param name='attrib'>
		/// Attrib.
		/// </param>
		private AttributeCollection GetAttributes(string attrib)
		{	
			AttributeCollection collection = new AttributeCollection();
			int startAttribSep = 0;
			
			do
			{
				//get the equals sign
				startAttribSep = attrib.IndexOf('=');
				
				//if there is no equal sign, we've found all the attributes of this tag
				if (startAttribSep > -1)
				{
					int startAttribVal = attrib.IndexOf('"');
					
					if (startAttribVal > -1)
					{
						// When there is no closing quote, IndexOf returns -1 and this evaluates to
						// startAttribVal, so the check below is always true. The value then comes
						// out empty.
						int endAttribVal = attrib.Substring(startAttribVal + 1).IndexOf('"') + startAttribVal + 1;
						
						if (endAttribVal > -1)
						{
							string name = attrib.Substring(0, startAttribSep);
							name = name.Trim();
							string value = attrib.Substring(startAttribVal + 1, endAttribVal - startAttribVal - 1);
							collection.Add(name, value);
							// Repeated attribute names make Dictionary.Add throw.
							attrib = attrib.Substring(endAttribVal + 1); //jump forward and repeat
						}
					}
					else
					{
						// A value without double quotes can't be read, so the rest of the tag is left.
						break;
					}
				}
				
			} while (startAttribSep > -1 );
			
			return collection;
		}
		
		/// <summary>
		/// Removes the header tag from the XML
		/// Ex: &lt;?xml encoding=""?&gt;
		/// </summary>
		/// <returns>
		/// The XML without its header.
		/// </returns>
		/// <param name='xmlString'>
		/// Xml string.
		/// </param>
		string RemoveXMLHeaderTag(string xmlString)
		{
			int start = xmlString.IndexOf(@"<?xml");
			int end = xmlString.IndexOf(@"?>");
			
			if (start > -1 && end > start)
			{
				int newStart = end + 2;
				xmlString = xmlString.Substring(newStart);
			}
			
			// The header is removed only when "?>" comes after "<?xml".
			return xmlString.Trim();
		}
		
		/// <summary>
		/// Converts to a string all nodes thare are within this XML
		/// Just for nice viewing in the Debug
		/// </summary>
		/// <returns>
		/// The string.
		/// </returns>
		public override string ToString()
		{
			string[] nodes = new string[this.ChildNodes.Count];
			for (int i = 0; i < this.ChildNodes.Count; i++)
			{
				nodes[i] = this.ChildNodes[i].ToString();
			}
			return string.Join("\n", nodes);
		}
	}
	
	public class XmlNode 
	{
		public string Name = string.Empty;
		public string Text;
		public AttributeCollection Attributes = new AttributeCollection();
		public XmlNodeCollection ChildNodes = new XmlNodeCollection();
		
		public XmlNode()
		{
		}

		/// <summary>
		/// Returns the first child in the current tag
		/// </summary>
		/// <value>
		/// The first child.
		/// </value>
		public XmlNode FirstChild
		{
			// This throws when the node has no children.
			get { return this.ChildNodes[0]; }
		}
		
		/// <summary>
		/// Searches for the specified element
		/// </summary>
		/// <value>
		/// The <see cref="TinyXmlParser.XmlNode"/> with the specified element.
		/// </value>
		/// <param name='name'>
		/// Name.
		/// </param>
		public XmlNode this[string name]
		{
			get
			{
				foreach (XmlNode node in this.ChildNodes)
				{
					// Names are matched case-sensitively, and only the first match is returned.
					if (node.Name.Equals(name))
					{
						return node;
					}
				}
				
				return null;
			}
		}
		
		public override string ToString()
		{
			return this.ToString(0);
		}
		
		/// <summary>
		/// It concatenates all nodes and their children and returns them as a string
		/// Not nice looking yet
		/// </summary>
		/// <returns>
		/// The string.
		/// </returns>
		/// <param name='depth'>
		/// Depth.
		/// </param>
		public string ToString(int depth)
		{
			string res = string.Empty;
			
			for (int i = 0; i < depth; i++)
			{
				res += "\t";
			}
			
			res += this.Name;
			res += "\n"+this.Text;
			for (int i = 0; i < this.ChildNodes.Count; i++)
			{
				res += "\n"+this.ChildNodes[i].ToString(depth + 1);
			}
			return res;
		}
	}
	
	/// <summary>
	/// A collection of nodes that belong to the parent node
	/// </summary>
	public class XmlNodeCollection : List<XmlNode>
	{
	}
	/// <summary>
	/// A collection of attributes of a node
	/// </summary>
	public class AttributeCollection : Dictionary<string, string>
	{
	}
}
