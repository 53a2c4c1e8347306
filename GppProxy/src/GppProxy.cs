/*
 * Wraps native GPS structures in managed IDisposable classes. Each wrapper either allocates its
 * block with NativeMethods.New or receives a pointer, and it releases the block with
 * NativeMethods.Delete on Dispose or finalization. Scalar fields are read and written at fixed
 * byte offsets into those blocks, while most other operations are forwarded to NativeMethods
 * calls. MGpsRawData owns one large block that holds a receive time and 36 satellite records;
 * MGpsSatData and MGpsMeasData are views over satellite records and their 72-byte measurement
 * slots. StringToAnsiPtr carries managed strings to native calls as ANSI copies in COM task
 * memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GppProxy
{
	/// <summary>
	/// Owns one ANSI copy of a string in COM task memory and exposes it as sbyte* for native calls;
	/// the pointer stays valid until Free, SetString or Dispose releases it.
	/// </summary>
	internal class StringToAnsiPtr : IDisposable
	{
		/// <summary>
		/// Zero when nothing is held; Free relies on this to make repeated releases harmless.
		/// </summary>
		private IntPtr	ptr;

		public StringToAnsiPtr(string str)
		{
			ptr = IntPtr.Zero;
			// ptr was just set to zero, so this call does nothing before the allocation that
			// follows.
			Free();
			ptr = Marshal.StringToCoTaskMemAnsi(str);
		}

		public StringToAnsiPtr()
		{
			ptr = IntPtr.Zero;
		}

		/// <summary>
		/// Releases the buffer when Dispose was never called.
		/// </summary>
		~StringToAnsiPtr()
		{
			Dispose(false);
		}

		private void DisposeNative()
		{
			Free();
		}

		private void FinalizeNative()
		{
			Free();
		}

		/// <summary>
		/// Frees any earlier buffer first, so replacing the string does not leave the old copy
		/// allocated.
		/// </summary>
		public void SetString(string str)
		{
			Free();
			ptr = Marshal.StringToCoTaskMemAnsi(str);
		}

		/// <summary>
		/// After the first call ptr is zero, so later calls skip FreeCoTaskMem.
		/// </summary>
		public void Free()
		{
			if (ptr != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(ptr);
				ptr = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Returns the raw buffer address. After Free or Dispose this is null, so the pointer must
		/// not be kept past the wrapper's lifetime.
		/// </summary>
		unsafe public static implicit operator sbyte*(StringToAnsiPtr source)
		{
			return (sbyte*)source.ptr.ToPointer();
		}

		/// <summary>
		/// Both branches only free COM task memory, which holds no managed references, so the same
		/// step is valid from Dispose and from the finalizer.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Free();
			}
			else
			{
				Free();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// The buffer is already released, so the finalizer is skipped.
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Holds a 16-byte native time object set from a week number and seconds, constructed in place
	/// by NativeMethods.GpsTimeCtor.
	/// </summary>
	public class MGpsTime : IDisposable
	{
		private unsafe GpsTime* time;

		internal unsafe GpsTime* GetWrappedObject()
		{
			return time;
		}

		/// <summary>
		/// Allocates the block, then runs the native constructor on it. If the constructor throws,
		/// constructed stays false and the finally block returns the raw memory with Delete. If New
		/// returns null, time is left null.
		/// </summary>
		public unsafe MGpsTime(int wn, double sec)
		{
			GpsTime* ptr = (GpsTime*)NativeMethods.New(16u);
			bool constructed = false;
			GpsTime* newTime;
			try
			{
				if (ptr != null)
				{
					newTime = NativeMethods.GpsTimeCtor(ptr, wn, sec);
				}
				else
				{
					newTime = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			time = newTime;
		}

		/// <summary>
		/// Uses the same allocate-then-construct sequence as the other constructor, but with the
		/// native default constructor.
		/// </summary>
		public unsafe MGpsTime()
		{
			GpsTime* ptr = (GpsTime*)NativeMethods.New(16u);
			bool constructed = false;
			GpsTime* newTime;
			try
			{
				if (ptr != null)
				{
					newTime = NativeMethods.GpsTimeCtor(ptr);
				}
				else
				{
					newTime = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			time = newTime;
		}

		~MGpsTime()
		{
			Dispose(false);
		}

		private unsafe void DisposeNative()
		{
			GpsTime* ptr = time;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				time = null;
			}
		}

		private unsafe void FinalizeNative()
		{
			GpsTime* ptr = time;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				time = null;
			}
		}

		/// <summary>
		/// Overwrites the native week and seconds in place.
		/// </summary>
		public unsafe void Set(int wn, double sec)
		{
			NativeMethods.GpsTimeSet(time, wn, sec);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsValid()
		{
			return NativeMethods.GpsTimeIsValid(time);
		}

		public unsafe int Week
		{
			get
			{
				return NativeMethods.GpsTimeWeek(time);
			}
		}

		public unsafe double SecOfWeek
		{
			get
			{
				return NativeMethods.GpsTimeSecOfWeek(time);
			}
		}

		/// <summary>
		/// The result is the week difference times 604800 (7 × 86400) plus the seconds-of-week
		/// difference. Example: week 2000 at 100 s minus week 1999 at 604700 s gives 604800 + (100
		/// − 604700) = 200.
		/// </summary>
		public unsafe static double operator -(MGpsTime mtime1, MGpsTime mtime2)
		{
			GpsTime* time1 = mtime1.time;
			GpsTime* time2 = mtime2.time;
			double weekSeconds = (NativeMethods.GpsTimeWeek(time1) - NativeMethods.GpsTimeWeek(time2)) * 604800;
			return NativeMethods.GpsTimeSecOfWeek(time1) - NativeMethods.GpsTimeSecOfWeek(time2) + weekSeconds;
		}

		/// <summary>
		/// Deletes the block with Delete alone, without a separate destructor call. Nulling the
		/// field means a second Dispose or the finalizer finds null and does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				GpsTime* ptr = time;
				if (ptr != null)
				{
					NativeMethods.Delete(ptr);
					time = null;
				}
			}
			else
			{
				FinalizeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Wraps a 248-byte native antenna description. Unlike MGpsTime, release runs AntInfoDtor
	/// before Delete.
	/// </summary>
	public class MDGPSAntInfo : IDisposable
	{
		private unsafe DGPSAntInfo* antInfo;

		internal unsafe DGPSAntInfo* GetWrappedObject()
		{
			return antInfo;
		}

		/// <summary>
		/// Builds a new native object from ai's block through AntInfoCtor. ai must be non-null
		/// because its field is read directly.
		/// </summary>
		public unsafe MDGPSAntInfo(MDGPSAntInfo ai)
		{
			DGPSAntInfo* ptr = (DGPSAntInfo*)NativeMethods.New(248u);
			bool constructed = false;
			DGPSAntInfo* newAntInfo;
			try
			{
				if (ptr != null)
				{
					newAntInfo = NativeMethods.AntInfoCtor(ptr, ai.antInfo);
				}
				else
				{
					newAntInfo = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			antInfo = newAntInfo;
		}

		/// <summary>
		/// Default-constructs the native object, with the same cleanup if the constructor fails.
		/// </summary>
		public unsafe MDGPSAntInfo()
		{
			DGPSAntInfo* ptr = (DGPSAntInfo*)NativeMethods.New(248u);
			bool constructed = false;
			DGPSAntInfo* newAntInfo;
			try
			{
				if (ptr != null)
				{
					newAntInfo = NativeMethods.AntInfoCtor(ptr);
				}
				else
				{
					newAntInfo = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			antInfo = newAntInfo;
		}

		~MDGPSAntInfo()
		{
			Dispose(false);
		}

		private unsafe void DisposeNative()
		{
			DGPSAntInfo* ptr = antInfo;
			if (ptr != null)
			{
				NativeMethods.AntInfoDtor(ptr);
				NativeMethods.Delete(ptr);
				antInfo = null;
			}
		}

		private unsafe void FinalizeNative()
		{
			DGPSAntInfo* ptr = antInfo;
			if (ptr != null)
			{
				NativeMethods.AntInfoDtor(ptr);
				NativeMethods.Delete(ptr);
				antInfo = null;
			}
		}

		public unsafe void SetRadiusOffset(double radius, double offset)
		{
			NativeMethods.AntInfoSetRadiusOffset(antInfo, radius, offset);
		}

		public unsafe void SetAntModel(string antModel)
		{
			// The ANSI copy of the string lives in COM task memory until the native call returns.
			using (StringToAnsiPtr stringToAnsiPtr = new StringToAnsiPtr(antModel))
				NativeMethods.AntInfoSetAntModel(antInfo, stringToAnsiPtr);
		}

		public unsafe void SetZenithGrid(double ZEN1, double ZEN2, double DZEN)
		{
			NativeMethods.AntInfoSetZenithGrid(antInfo, ZEN1, ZEN2, DZEN);
		}

		public unsafe void SetAzimuthGrid(double DAZI)
		{
			NativeMethods.AntInfoSetAzimuthGrid(antInfo, DAZI);
		}

		/// <summary>
		/// Passes both native pointers to AntInfoSetAntInfo; ai's block stays owned by its own
		/// wrapper.
		/// </summary>
		public unsafe void SetAntInfo(MDGPSAntInfo ai)
		{
			NativeMethods.AntInfoSetAntInfo(antInfo, ai.antInfo);
		}

		public unsafe void Clear()
		{
			NativeMethods.AntInfoZero(antInfo);
		}

		/// <summary>
		/// Marshals the returned native ANSI string into a new managed string; a null native
		/// pointer yields null.
		/// </summary>
		public unsafe string GetAntModel()
		{
			return Marshal.PtrToStringAnsi((IntPtr)NativeMethods.AntInfoGetAntModel(antInfo));
		}

		public unsafe double GetRadius()
		{
			return NativeMethods.AntInfoGetRadius(antInfo);
		}

		public unsafe double GetOffsetSHMP()
		{
			return NativeMethods.AntInfoGetOffsetSHMP(antInfo);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsAzimuth()
		{
			return NativeMethods.AntInfoIsAzimuth(antInfo);
		}

		/// <summary>
		/// Runs the native destructor and then frees the memory. Nulling antInfo makes later calls
		/// to Dispose or the finalizer no-ops.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DGPSAntInfo* ptr = antInfo;
				if (ptr != null)
				{
					NativeMethods.AntInfoDtor(ptr);
					NativeMethods.Delete(ptr);
					antInfo = null;
				}
			}
			else
			{
				FinalizeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Plain managed holder of two bias arrays, dBiasL1 and dBiasL2, each allocated with 16
	/// elements.
	/// </summary>
	public class MDGPSBiasInfo
	{
		public double[] dBiasL1;

		public double[] dBiasL2;

		/// <summary>
		/// Static and writable. Changing it does not resize the arrays, which the constructor
		/// allocates with the literal 16.
		/// </summary>
		public static int BiasCount = 16;

		public MDGPSBiasInfo()
		{
			dBiasL1 = new double[16];
			dBiasL2 = new double[16];
		}
	}

	/// <summary>
	/// Two-character code copied from the first two bytes of a native ObservationCode.
	/// </summary>
	public struct MObservationCode
	{
		public char n;

		public char a;

		/// <summary>
		/// Each byte is read as sbyte and then widened. A byte above 127 therefore becomes a char
		/// in the range 0xFF80 to 0xFFFF, not 0x80 to 0xFF.
		/// </summary>
		unsafe internal MObservationCode(ObservationCode* ObsCode)
		{
			n = (char)(*(sbyte*)ObsCode);
			a = (char)(*((sbyte*)ObsCode + 1));
		}

		public MObservationCode([MarshalAs(UnmanagedType.U2)] char n, [MarshalAs(UnmanagedType.U2)] char a)
		{
			this.n = n;
			this.a = a;
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Equality(MObservationCode moc)
		{
			// True only when both n and a match.
			return n == moc.n && a == moc.a;
		}
	}

	/// <summary>
	/// Read-only view of one 72-byte measurement record. Fields are read at fixed offsets, and
	/// validity and warning flags are decoded from single bytes.
	/// </summary>
	public class MGpsMeasData : IDisposable
	{
		private unsafe GpsMeasData* gpsMeasData;

		/// <summary>
		/// Stores the pointer as given; Dispose and the finalizer pass it to NativeMethods.Delete.
		/// </summary>
		internal unsafe MGpsMeasData(GpsMeasData* gpsMeasData)
		{
			this.gpsMeasData = gpsMeasData;
		}

		~MGpsMeasData()
		{
			Dispose(false);
		}

		private unsafe void DisposeNative()
		{
			GpsMeasData* ptr = gpsMeasData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				gpsMeasData = null;
			}
		}

		private unsafe void FinalizeNative()
		{
			GpsMeasData* ptr = gpsMeasData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				gpsMeasData = null;
			}
		}

		/// <summary>
		/// Each getter reads the current native value at its offset, so a value seen here changes
		/// whenever native code updates the record.
		/// </summary>
		public unsafe double rawRange
		{
			get
			{
				return *(double*)((byte*)gpsMeasData + 8);
			}
		}

		public unsafe double carPhase
		{
			get
			{
				return *(double*)((byte*)gpsMeasData + 16);
			}
		}

		public unsafe byte polarity
		{
			get
			{
				return *((byte*)gpsMeasData + 24);
			}
		}

		public unsafe byte cumLossOfLock
		{
			get
			{
				return *((byte*)gpsMeasData + 25);
			}
		}

		public unsafe double doppler
		{
			get
			{
				return *(double*)((byte*)gpsMeasData + 32);
			}
		}

		public unsafe byte snr
		{
			get
			{
				return *((byte*)gpsMeasData + 40);
			}
		}

		public unsafe byte uiChanId
		{
			get
			{
				return *((byte*)gpsMeasData + 41);
			}
		}

		public unsafe double smthCorr
		{
			get
			{
				return *(double*)((byte*)gpsMeasData + 48);
			}
		}

		public unsafe ushort smthCount
		{
			get
			{
				return *(ushort*)((byte*)gpsMeasData + 56);
			}
		}

		public unsafe byte warning
		{
			get
			{
				return *((byte*)gpsMeasData + 58);
			}
		}

		public unsafe byte flags
		{
			get
			{
				return *((byte*)gpsMeasData + 59);
			}
		}

		public unsafe double ionospherePhaseDelay
		{
			get
			{
				return *(double*)((byte*)gpsMeasData + 64);
			}
		}

		/// <summary>
		/// An exact 0.0 in rawRange marks the range as absent; any other value, including a
		/// negative one, counts as valid.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRangeValid()
		{
			return *(double*)((byte*)gpsMeasData + 8) != 0.0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPhaseValid()
		{
			return *(double*)((byte*)gpsMeasData + 16) != 0.0;
		}

		/// <summary>
		/// The warning byte sits at offset 58. Bit 3 is tested here, bit 4 by IsRangeUnstable, bit
		/// 2 by IsPhaseQuestionable, bit 6 by IsCycleSlip and bit 7 by IsLossOfLock. Example:
		/// warning 0x48 sets bits 3 and 6, so this method and IsCycleSlip return true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRangeQuestionable()
		{
			return ((*((byte*)gpsMeasData + 58) >> 3) & 1) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRangeUnstable()
		{
			return ((*((byte*)gpsMeasData + 58) >> 4) & 1) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPhaseQuestionable()
		{
			return ((*((byte*)gpsMeasData + 58) >> 2) & 1) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsLossOfLock()
		{
			// Shifting the byte right by 7 leaves only its top bit, so no mask is needed.
			return (*((byte*)gpsMeasData + 58) >> 7) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsCycleSlip()
		{
			return ((*((byte*)gpsMeasData + 58) >> 6) & 1) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPolarityKnown()
		{
			// Tests the low four bits of the polarity byte, so a value of 0x10 counts as not
			// known.
			return (*((byte*)gpsMeasData + 24) & 0xF) != 0;
		}

		/// <summary>
		/// Deletes once, then nulls the field, the same release order as the other wrappers.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				GpsMeasData* ptr = gpsMeasData;
				if (ptr != null)
				{
					NativeMethods.Delete(ptr);
					gpsMeasData = null;
				}
			}
			else
			{
				FinalizeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Wraps one 1496-byte satellite record. Header fields are read at offsets 0 to 120, the slot
	/// count sits at offset 124, and 72-byte measurement slots start at offset 128.
	/// </summary>
	public class MGpsSatData : IDisposable
	{
		private unsafe GpsSatData* satData;

		/// <summary>
		/// Allocates the record without a native constructor and only writes 6 into its first int,
		/// the field read by system. The slot count and all other fields keep whatever New left
		/// there.
		/// </summary>
		public unsafe MGpsSatData()
		{
			GpsSatData* ptr = (GpsSatData*)NativeMethods.New(1496u);
			bool constructed = false;
			GpsSatData* newSatData;
			try
			{
				if (ptr != null)
				{
					*(int*)ptr = 6;
					newSatData = ptr;
				}
				else
				{
					newSatData = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			satData = newSatData;
		}

		/// <summary>
		/// Stores the pointer as given; MGpsRawData's indexer uses this constructor for its inner
		/// records.
		/// </summary>
		internal unsafe MGpsSatData(GpsSatData* satData)
		{
			this.satData = satData;
		}

		~MGpsSatData()
		{
			Dispose(false);
		}

		private unsafe void DisposeNative()
		{
			GpsSatData* ptr = satData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				satData = null;
			}
		}

		private unsafe void FinalizeNative()
		{
			GpsSatData* ptr = satData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				satData = null;
			}
		}

		internal unsafe GpsSatData* GetWrappedObject()
		{
			return satData;
		}

		public unsafe sbyte system
		{
			get
			{
				// The first field is stored as an int and truncated to its low byte.
				return (sbyte)(*(int*)satData);
			}
		}

		public unsafe int idSat
		{
			get
			{
				return *(int*)((byte*)satData + 4);
			}
		}

		public unsafe int elev
		{
			get
			{
				return *(int*)((byte*)satData + 8);
			}
		}

		public unsafe int azim
		{
			get
			{
				return *(int*)((byte*)satData + 12);
			}
		}

		public unsafe int iod
		{
			get
			{
				return *(int*)((byte*)satData + 16);
			}
		}

		public unsafe double dtsv
		{
			get
			{
				return *(double*)((byte*)satData + 96);
			}
		}

		public unsafe double tgd
		{
			get
			{
				return *(double*)((byte*)satData + 104);
			}
		}

		public unsafe MDGPSOrbitType type
		{
			get
			{
				return (MDGPSOrbitType)(*(int*)((byte*)satData + 112));
			}
		}

		public unsafe MDGPSWaasCorrType status
		{
			get
			{
				return (MDGPSWaasCorrType)(*(int*)((byte*)satData + 116));
			}
		}

		public unsafe short accuracy
		{
			get
			{
				return *(short*)((byte*)satData + 120);
			}
		}

		/// <summary>
		/// Zeroes idSat, azim, elev and the slot count. Afterwards IsSvGps, IsSvGln and IsSvSbas
		/// return false, and GetSlotByNumber returns null for every index.
		/// </summary>
		public unsafe void MInvalidate()
		{
			GpsSatData* ptr = satData;
			*(int*)((byte*)ptr + 4) = 0;
			*(int*)((byte*)ptr + 12) = 0;
			*(int*)((byte*)ptr + 8) = 0;
			*(int*)((byte*)ptr + 124) = 0;
		}

		public unsafe int slotSize
		{
			get
			{
				return *(int*)((byte*)satData + 124);
			}
		}

		/// <summary>
		/// Checks i against the slot count at offset 124, then addresses slot i at 128 + i × 72;
		/// for example, i = 2 lands at offset 272. The 1368 bytes after the header hold at most 19
		/// such slots.
		/// </summary>
		public unsafe MGpsMeasData GetSlotByNumber(int i)
		{
			GpsSatData* ptr = satData;
			if (i >= 0 && i < *(int*)((byte*)ptr + 124))
			{
				GpsMeasData* slot = (GpsMeasData*)((byte*)ptr + i * 72 + 128);
				if (slot != null)
				{
					return new MGpsMeasData(slot);
				}
			}
			return null;
		}

		/// <summary>
		/// Looks the slot up by type in native code and returns null when none matches.
		/// </summary>
		public unsafe MGpsMeasData GetSlot(int type)
		{
			GpsMeasData* ptr = NativeMethods.SatDataGetSlot(satData, type);
			if (ptr != null)
			{
				return new MGpsMeasData(ptr);
			}
			return null;
		}

		/// <summary>
		/// Wraps the native result without checking it for null, unlike GetSlot.
		/// </summary>
		public unsafe MGpsMeasData AddSlot(int type)
		{
			GpsMeasData* ptr = NativeMethods.SatDataAddSlot(satData, type);
			return new MGpsMeasData(ptr);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsRangeValid(int type)
		{
			byte result;
			GpsMeasData* ptr = NativeMethods.SatDataGetMeasData(satData, type);
			if (ptr != null)
			{
				result = (byte)((*(double*)((byte*)ptr + 8) != 0.0) ? 1 : 0);
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsPhaseValid(int type)
		{
			byte result;
			GpsMeasData* ptr = NativeMethods.SatDataGetMeasData(satData, type);
			if (ptr != null)
			{
				result = (byte)((*(double*)((byte*)ptr + 16) != 0.0) ? 1 : 0);
			}
			else
			{
				result = 0;
			}
			return result != 0;
		}

		/// <summary>
		/// The unsigned compare tests a range in one step. idSat − 1 ≤ 31 holds for idSat 1 to 32,
		/// while idSat 0 wraps to 4294967295 and fails. IsSvGln accepts 33 to 64 and IsSvSbas
		/// accepts 65 to 96 the same way.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsSvGps()
		{
			return (uint)(*(int*)((byte*)satData + 4) - 1) <= 31u;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsSvGln()
		{
			return (uint)(*(int*)((byte*)satData + 4) - 33) <= 31u;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsSvSbas()
		{
			return (uint)(*(int*)((byte*)satData + 4) - 65) <= 31u;
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				GpsSatData* ptr = satData;
				if (ptr != null)
				{
					NativeMethods.Delete(ptr);
					satData = null;
				}
			}
			else
			{
				FinalizeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Owns one 54160-byte block: a native time object at offset 0, navigation fields up to offset
	/// 176, the satellite count at 296, and 36 satellite records of 1496 bytes from offset 304,
	/// since 304 + 36 × 1496 = 54160.
	/// </summary>
	public class MGpsRawData : IDisposable
	{
		private unsafe GpsRawData* rawData;

		public unsafe MGpsRawData()
		{
			GpsRawData* ptr = (GpsRawData*)NativeMethods.New(54160u);
			bool constructed = false;
			int num;
			byte* satBlock;
			GpsRawData* newRawData;
			try
			{
				if (ptr != null)
				{
					// The time object at the start of the block is built with the native
					// constructor, so rcvTime can treat rawData as a GpsTime pointer.
					NativeMethods.GpsTimeCtor((GpsTime*)ptr);
					satBlock = (byte*)ptr + 304;
					// num counts down from 35 to 0, so the loop runs 36 times and writes 6 into
					// the first int of each satellite record, matching MGpsSatData's default
					// constructor.
					num = 35;
					do
					{
						*(int*)satBlock = 6;
						satBlock += 1496;
						num--;
					}
					while (num >= 0);
					newRawData = ptr;
				}
				else
				{
					newRawData = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.Delete(ptr);
				}
			}
			rawData = newRawData;
		}

		~MGpsRawData()
		{
			Dispose(false);
		}

		private unsafe void DisposeNative()
		{
			GpsRawData* ptr = rawData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				rawData = null;
			}
		}

		private unsafe void FinalizeNative()
		{
			GpsRawData* ptr = rawData;
			if (ptr != null)
			{
				NativeMethods.Delete(ptr);
				rawData = null;
			}
		}

		/// <summary>
		/// The getter returns a new MGpsTime copy that the caller owns and should dispose; changing
		/// that copy does not alter this block. The setter copies week and seconds back in place.
		/// </summary>
		public unsafe MGpsTime rcvTime
		{
			get
			{
				return new MGpsTime(NativeMethods.GpsTimeWeek((GpsTime*)rawData), NativeMethods.GpsTimeSecOfWeek((GpsTime*)rawData));
			}
			set
			{
				NativeMethods.GpsTimeSet((GpsTime*)rawData, value.Week, value.SecOfWeek);
			}
		}

		/// <summary>
		/// Validity flags occupy single bytes at offsets 16 to 21. The setter writes the bool as
		/// one byte, and the getter treats any nonzero byte as true.
		/// </summary>
		public unsafe bool bIsValidWGS84Pos
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 16) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 16) = value;
			}
		}

		public unsafe bool bIsValidWGS84Vel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 17) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 17) = value;
			}
		}

		public unsafe bool bIsValidClock
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 18) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 18) = value;
			}
		}

		public unsafe bool bIsValidLocalPos
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 19) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 19) = value;
			}
		}

		public unsafe bool bIsValidLocalVel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 20) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 20) = value;
			}
		}

		public unsafe bool bIsValidPdop
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return *((byte*)rawData + 21) != 0;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				*(bool*)((byte*)rawData + 21) = value;
			}
		}

		public unsafe double navX
		{
			get
			{
				return *(double*)((byte*)rawData + 24);
			}
			set
			{
				*(double*)((byte*)rawData + 24) = value;
			}
		}

		public unsafe double navY
		{
			get
			{
				return *(double*)((byte*)rawData + 32);
			}
			set
			{
				*(double*)((byte*)rawData + 32) = value;
			}
		}

		public unsafe double navZ
		{
			get
			{
				return *(double*)((byte*)rawData + 40);
			}
			set
			{
				*(double*)((byte*)rawData + 40) = value;
			}
		}

		public unsafe double navXdot
		{
			get
			{
				return *(double*)((byte*)rawData + 48);
			}
			set
			{
				*(double*)((byte*)rawData + 48) = value;
			}
		}

		public unsafe double navYdot
		{
			get
			{
				return *(double*)((byte*)rawData + 56);
			}
			set
			{
				*(double*)((byte*)rawData + 56) = value;
			}
		}

		public unsafe double navZdot
		{
			get
			{
				return *(double*)((byte*)rawData + 64);
			}
			set
			{
				*(double*)((byte*)rawData + 64) = value;
			}
		}

		public unsafe double navT
		{
			get
			{
				return *(double*)((byte*)rawData + 72);
			}
			set
			{
				*(double*)((byte*)rawData + 72) = value;
			}
		}

		public unsafe double navTdot
		{
			get
			{
				return *(double*)((byte*)rawData + 80);
			}
			set
			{
				*(double*)((byte*)rawData + 80) = value;
			}
		}

		public unsafe int iDatum
		{
			get
			{
				return *(int*)((byte*)rawData + 88);
			}
			set
			{
				*(int*)((byte*)rawData + 88) = value;
			}
		}

		public unsafe double Lon
		{
			get
			{
				return *(double*)((byte*)rawData + 96);
			}
			set
			{
				*(double*)((byte*)rawData + 96) = value;
			}
		}

		public unsafe double Lat
		{
			get
			{
				return *(double*)((byte*)rawData + 104);
			}
			set
			{
				*(double*)((byte*)rawData + 104) = value;
			}
		}

		public unsafe double Alt
		{
			get
			{
				return *(double*)((byte*)rawData + 112);
			}
			set
			{
				*(double*)((byte*)rawData + 112) = value;
			}
		}

		public unsafe int averagingTime
		{
			get
			{
				return *(int*)((byte*)rawData + 120);
			}
			set
			{
				*(int*)((byte*)rawData + 120) = value;
			}
		}

		public unsafe double antHeight
		{
			get
			{
				return *(double*)((byte*)rawData + 128);
			}
			set
			{
				*(double*)((byte*)rawData + 128) = value;
			}
		}

		public unsafe double horizontalOffset
		{
			get
			{
				return *(double*)((byte*)rawData + 136);
			}
			set
			{
				*(double*)((byte*)rawData + 136) = value;
			}
		}

		public unsafe double degree
		{
			get
			{
				return *(double*)((byte*)rawData + 144);
			}
			set
			{
				*(double*)((byte*)rawData + 144) = value;
			}
		}

		public unsafe double vNorth
		{
			get
			{
				return *(double*)((byte*)rawData + 152);
			}
			set
			{
				*(double*)((byte*)rawData + 152) = value;
			}
		}

		public unsafe double vEast
		{
			get
			{
				return *(double*)((byte*)rawData + 160);
			}
			set
			{
				*(double*)((byte*)rawData + 160) = value;
			}
		}

		public unsafe double vUp
		{
			get
			{
				return *(double*)((byte*)rawData + 168);
			}
			set
			{
				*(double*)((byte*)rawData + 168) = value;
			}
		}

		public unsafe ushort pdop
		{
			get
			{
				return *(ushort*)((byte*)rawData + 176);
			}
			set
			{
				*(ushort*)((byte*)rawData + 176) = value;
			}
		}

		/// <summary>
		/// This is a stored count only; the indexer does not consult it.
		/// </summary>
		public unsafe int numSats
		{
			get
			{
				return *(int*)((byte*)rawData + 296);
			}
			set
			{
				*(int*)((byte*)rawData + 296) = value;
			}
		}

		/// <summary>
		/// Returns a view of the record at offset 304 + index × 1496; for example, index 2 sits at
		/// offset 3296. The constructor prepared indices 0 to 35.
		/// </summary>
		[IndexerName("satData")]
		public unsafe MGpsSatData this[int index]
		{
			get
			{
				return new MGpsSatData((GpsSatData*)((byte*)rawData + 304 + index * 1496));
			}
		}

		/// <summary>
		/// A single Delete frees the whole block, including the time object and all 36 satellite
		/// records.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				GpsRawData* ptr = rawData;
				if (ptr != null)
				{
					NativeMethods.Delete(ptr);
					rawData = null;
				}
			}
			else
			{
				FinalizeNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
