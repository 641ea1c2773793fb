/*
 * Maps the viewer's interface XML onto plain properties for XmlSerializer. Attributes become
 * string or decimal properties, repeated children become arrays that the listener guards against
 * being null, and coordinates stay unparsed text.
 */
using System.Xml.Serialization;

namespace TELRINEX.Common.Interface
{
	/// <summary>
	/// The interface file that the point-cloud viewer writes, and the files that its elements
	/// reference: elements, and the image tiles of a section or layout (Sheets from version 3.4,
	/// Layer before).
	/// </summary>
	[XmlRoot("LSE")]
	public class LSE
	{
		[XmlAttribute]
		public decimal version { get; set; }

		/// <summary>
		/// Element children sit directly under the root, with no wrapping element.
		/// </summary>
		[XmlElement("Element")]
		public LSEElement[] Element { get; set; }

		[XmlElement("Layer")]
		public LSELayer[] Layer { get; set; }

		/// <summary>
		/// Unlike Layer, the sheets come inside one Sheets wrapper. Each Sheet child there has the
		/// LSELayer tile shape.
		/// </summary>
		public LSESheets Sheets { get; set; }
	}

	public class LSELayer
	{
		[XmlElement("Tile")]
		public LSELayerTile[] Tile { get; set; }
	}

	public class LSESheets
	{
		[XmlElement("Sheet")]
		public LSELayer[] Sheet { get; set; }
	}

	public class LSELayerTile
	{
		/// <summary>
		/// Path and corners are kept as text, and nothing here parses them into coordinates.
		/// </summary>
		[XmlAttribute]
		public string FilePath { get; set; }

		[XmlAttribute]
		public string CornerLeftBottom { get; set; }

		[XmlAttribute]
		public string CornerLeftUpper { get; set; }

		[XmlAttribute]
		public string CornerRightBottom { get; set; }

		[XmlAttribute]
		public string CornerRightUpper { get; set; }
	}

	public class LSEElement
	{
		[XmlAttribute]
		public string type { get; set; }

		[XmlAttribute]
		public string uuid { get; set; }

		[XmlAttribute]
		public string name { get; set; }

		[XmlAttribute]
		public string time { get; set; }

		[XmlAttribute]
		public string flags { get; set; }

		[XmlAttribute]
		public string cadlayer { get; set; }

		/// <summary>
		/// InterfaceListener reads Point3d[0] of a point element's geometry, so a point element
		/// needs at least one Point3d.
		/// </summary>
		public LSEElementGeometry Geometry { get; set; }

		public LSEElementProcess Process { get; set; }

		public LSEElementExport Export { get; set; }
	}

	public class LSEElementGeometry
	{
		public string Origin3d { get; set; }

		/// <summary>
		/// These points are repeated directly under Geometry, whereas Controls and Shape wrap their
		/// points in a child element.
		/// </summary>
		[XmlElement("Point3d")]
		public LSEElementGeometryPoint3d[] Point3d { get; set; }

		public LSEElementGeometryPoints Controls { get; set; }

		public LSEElementGeometryPoints Shape { get; set; }

		public LSEElementGeometryPoint3d PX { get; set; }

		public LSEElementGeometryPoint3d NX { get; set; }

		public LSEElementGeometryPoint3d PY { get; set; }

		public LSEElementGeometryPoint3d NY { get; set; }

		public LSEElementGeometryPoint3d PZ { get; set; }

		public LSEElementGeometryPoint3d NZ { get; set; }

		public LSEAnnotationElementGeometryGroup Group { get; set; }
	}

	/// <summary>
	/// A point as "x y z" in metres; u and v place a merger image's corner.
	/// </summary>
	public class LSEElementGeometryPoint3d
	{
		/// <summary>
		/// Referenced by pref1 and pref2 of a group line.
		/// </summary>
		[XmlAttribute]
		public string id { get; set; }

		[XmlAttribute]
		public string u { get; set; }

		[XmlAttribute]
		public string v { get; set; }

		/// <summary>
		/// The coordinates as the element's text, for example "1.5 2 0.25". They are passed on
		/// unparsed as the picked point.
		/// </summary>
		[XmlText]
		public string Value { get; set; }
	}

	public class LSEElementGeometryPoints
	{
		[XmlElement("Point3d")]
		public LSEElementGeometryPoint3d[] Point3d { get; set; }
	}

	public class LSEAnnotationElementGeometryGroup
	{
		[XmlElement("Line")]
		public LSEAnnotationElementGeometryGroupLine[] Line { get; set; }
	}

	/// <summary>
	/// A line between two of the element's points, named by their ids.
	/// </summary>
	public class LSEAnnotationElementGeometryGroupLine
	{
		[XmlAttribute]
		public string pref1 { get; set; }

		[XmlAttribute]
		public string pref2 { get; set; }
	}

	public class LSEElementProcess
	{
		public LSEElementProcessFilePath FilePath { get; set; }

		public LSEElementProcessReferences References { get; set; }
	}

	public class LSEElementProcessReferences
	{
		/// <summary>
		/// References holds several FilePath children, while Process.FilePath is a single one.
		/// </summary>
		[XmlElement("FilePath")]
		public LSEElementProcessFilePath[] FilePath { get; set; }
	}

	public class LSEElementProcessFilePath
	{
		[XmlText]
		public string Value { get; set; }
	}

	public class LSEElementExport
	{
		[XmlAttribute]
		public string unit { get; set; }
	}
}
