// Stand-in for the native structures of the GNSS engine that GppProxy wraps (a native library that
// is not in the repository): the layouts the wrappers read by offset, and handles of engine objects.
using System.Runtime.InteropServices;

namespace GppProxy
{
	/// <summary>GPS week at 0, seconds of week at 8.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	internal struct GpsTime
	{
		[FieldOffset(0)] public int Week;
		[FieldOffset(8)] public double Sec;
	}

	/// <summary>One measurement slot of a satellite; the slot's measurement type sits at 0, the
	/// values the wrapper reads from 8 on.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 72)]
	internal struct GpsMeasData
	{
		[FieldOffset(0)] public int Type;
	}

	/// <summary>A satellite: slot count at 124, then up to 19 slots of 72 bytes from 128.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 1496)]
	internal unsafe struct GpsSatData
	{
		public const int MaxSlots = 19;
		[FieldOffset(124)] public int SlotCount;
		[FieldOffset(128)] public GpsMeasData Slot0;
	}

	[StructLayout(LayoutKind.Sequential, Size = 54160)]
	internal struct GpsRawData
	{
	}

	/// <summary>Antenna model text at 0 (64 bytes), then radius, offset and the zenith and azimuth grids.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 248)]
	internal unsafe struct DGPSAntInfo
	{
		[FieldOffset(0)] public fixed sbyte Model[64];
		[FieldOffset(64)] public double Radius;
		[FieldOffset(72)] public double OffsetSHMP;
		[FieldOffset(80)] public double Zenith1;
		[FieldOffset(88)] public double Zenith2;
		[FieldOffset(96)] public double ZenithStep;
		[FieldOffset(104)] public double AzimuthStep;
	}

	[StructLayout(LayoutKind.Sequential, Size = 2)]
	internal struct ObservationCode
	{
	}

	/// <summary>Header of a raw file: approximate ECEF position, systems present and the mask of
	/// header records found (bits of MGpsDescriptorFields).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 208964)]
	internal unsafe struct GpsDescriptorRecords
	{
		public const int MaxSystems = 6;
		[FieldOffset(792)] public double X;
		[FieldOffset(800)] public double Y;
		[FieldOffset(808)] public double Z;
		[FieldOffset(5620)] public int NumSystems;
		[FieldOffset(5624)] public fixed sbyte Systems[MaxSystems];
		[FieldOffset(208960)] public int Fields;
	}

	/// <summary>One differential solution, field for field as MDGPSSolution is marshalled (bool as
	/// 4-byte int), so the wrapper copies it with Marshal.PtrToStructure.</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct DGPSSolution
	{
		public int Week;
		public double SecOfWeek;
		public int IsValidLocalCoord;
		public double Lon, Lat, Alt, VerticalOffset, HorizontalOffset, Degree;
		public double X, Y, Z, DeltaX, DeltaY, DeltaZ, ErrorX, ErrorY, ErrorZ;
		public double CorrelXY, CorrelYZ, CorrelXZ;
		public int Sats;
		public double PDOP, PostFitResid;
		public int Fixed, Status, Epoch;
		public double Span;
	}

	// Opaque to the wrappers. The objects GppCreateObject makes (raw file, converter, process,
	// pre-processor) are handles of the classes in GppEngine.cs, RawFile.cs, FormatConverter.cs and
	// DifferentialProcess.cs, never read through.
	internal struct GpsRawFile
	{
	}

	internal struct GeneralFormatConverter
	{
	}

	internal struct DGPSProcess
	{
	}

	internal struct DGPSPreProc
	{
	}

	internal struct DGPSPreProcFile
	{
	}

	internal struct DGPSFileInfo
	{
	}
}
