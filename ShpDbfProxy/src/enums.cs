/*
 * Numeric enums for shapefile geometry codes, a separate shape classification and code page
 * choices, each crossing to native code by casting its number.
 */
using System.Runtime.Versioning;

namespace ShpDbfProxy
{
	/// <summary>
	/// These are the shapefile format's shape type codes, where a Z variant adds 10 and an M
	/// variant adds 20 to the base code, as in Point 1, PointZ 11 and PointM 21.
	/// </summary>
	public enum ShapefileTypeEnum
	{
		ShapeTypeNullShape = 0,
		ShapeTypePoint = 1,
		ShapeTypePolyLine = 3,
		ShapeTypePolygon = 5,
		ShapeTypeMultiPoint = 8,
		ShapeTypePointZ = 11,
		ShapeTypePolyLineZ = 13,
		ShapeTypePolygonZ = 15,
		ShapeTypeMultiPointZ = 18,
		ShapeTypePointM = 21,
		ShapeTypePolyLineM = 23,
		ShapeTypePolygonM = 25,
		ShapeTypeMultiPointM = 28,
		ShapeTypeMultiPatch = 31
	}

	/// <summary>
	/// Shares numbers with ShapefileTypeEnum only for point 1, polygon 5 and multipoint 8; 3 is a
	/// polyline there and an arc here, so a cast between the two does not convert.
	/// </summary>
	public enum EShapeTypeEnum
	{
		EShapeTypeInvalid = -2,
		EShapeTypeNull = -1,
		EShapeTypePoint = 1,
		EShapeTypeLine = 2,
		EShapeTypeArc = 3,
		EShapeTypeRectangle = 4,
		EShapeTypePolygon = 5,
		EShapeTypeCircle = 6,
		EShapeTypeOval = 7,
		EShapeTypeMultiPoint = 8,
		EShapeTypeMultiLine = 9,
		EShapeTypeMultiPolygon = 10
	}

	/// <summary>
	/// DBase casts these members by number to the native code page enum.
	/// </summary>
	public enum ECodePageEnum
	{
		DefaultCodePage = 0,
		OemCodePage = 1,
		AnsiCodePage = 2,
		AnsiWindowsLatinICodePage = 3,
		AnsiJapaneseShiftJISCodePage = 4,
		AnsiChineseGBKCodePage = 5,
		AnsiKoreanCodePage = 6,
		AnsiTaiwanBig5CodePage = 7,
		AnsiEasternEuropeanWindowsCodePage = 8,
		AnsiRussianWindowsCodePage = 9,
		AnsiTurkishWindowsCodePage = 10,
		AnsiGreekWindowsCodePage = 11,
		AnsiBalticWindowsCodePage = 12
	}
}
