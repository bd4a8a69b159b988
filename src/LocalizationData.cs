/*
 * Describes the XML layout read with XmlSerializer. A root main element holds repeated Group
 * elements. Each Group holds repeated record elements, and each record has key, text and prefab
 * child elements plus an audio attribute.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlRoot("main")]
public class LocalizationData
{
	[XmlElement("Group",
Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
	public Group[] Groups { get; set; }

	public class Group
	{
		[XmlElement("record",
Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public Record[] Records { get; set; }

		[Serializable]
		[XmlType(AnonymousType = true)]
		public class Record
		{
			[XmlElement("key",
Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
			public string Key { get; set; }

			[XmlElement("text",
Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
			public string TextValue { get; set; }

			[XmlElement("prefab",
Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
			public string Prefab { get; set; }

			/// <summary>
			/// Audio is read from an attribute on record, not from a child element.
			/// </summary>
			[XmlAttribute("audio")]
			public string Audio { get; set; }
		}
	}
}
