/*
 * Maps file extensions to MIME media type names and back, using a table read once from an XML
 * resource embedded in the assembly. The static constructor fills the shared list before either
 * lookup runs, and each lookup scans it in order.
 */
using System;
using System.Xml;
using System.Collections;

namespace Garvalia.Net.RFC.MIME.MediaType
{
	public class MediaType
	{
		private static ArrayList _MediaTypes;
		private string _Name;
		private string _Ext;
		
		static MediaType()
		{
			_MediaTypes = null;
			System.Reflection.Assembly assembly = null;
			System.IO.Stream stream = null;
			try
			{
				assembly = System.Reflection.Assembly.GetAssembly(typeof(MediaType));
				// If no resource has this exact name, the stream is null and the list is never
				// created.
				stream = assembly.GetManifestResourceStream("Garvalia.Net.RFC.MIME.MediaType.Resources.mediatypes.xml");
				if(stream != null)
				{
					_MediaTypes = new ArrayList();
					XmlTextReader reader = new XmlTextReader(stream);
					// Clearing both resolvers stops the reader and document from fetching external
					// DTDs or entities while loading.
					reader.XmlResolver = null;
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.Load(reader);
					
					string name;
					string ext;
					
					foreach(System.Xml.XmlNode n in document.ChildNodes)
					{
						if(n.Name.Equals("mediatypes"))
						{
							foreach(System.Xml.XmlNode m in n.ChildNodes)
							{
								// Each child node must carry both name and ext attributes; a
								// missing one throws and aborts type initialization.
								name = m.Attributes["name"].Value;
								ext = m.Attributes["ext"].Value;
								_MediaTypes.Add(new MediaType(name, ext));
							}
						}
					}
				}
			}
			finally
			{
				if(stream != null)
				{
					stream.Close();
					stream = null;
				}
			}
		}
		
		public MediaType(string name, string ext)
		{
			this._Name = name;
			this._Ext = ext;
		}
		
		public static string GetMediaType(string ext)
		{
			// The match ignores case and the first entry wins, so duplicate extensions resolve to
			// the earliest listed type.
			foreach(MediaType m in _MediaTypes)
			{
				if(m.Ext.Equals(ext, StringComparison.OrdinalIgnoreCase))
				{
					return m.Name;
				}
			}
			
			return "application/octet-stream";
			
		}
		
		public static string GetExtention(string mediaType)
		{
			foreach(MediaType m in _MediaTypes)
			{
				// This comparison is case-sensitive, and an unknown type yields null rather than a
				// default.
				if(m.Name.Equals(mediaType))
				{
					return m.Ext;
				}
			}
			return null;
		}
		
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
		
		public string Ext
		{
			get
			{
				return _Ext;
			}
			set
			{
				_Ext = value;
			}
		}
	}
}
