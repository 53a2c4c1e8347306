// Stand-in for the object and file entries of the native GNSS engine that GppProxy wraps (a native
// library that is not in the repository): format checks, object creation and the thread procedures.
// RINEX observation files are read and converted; the receiver formats no served package decodes
// (B-file, SiRF, ATOM) are recognised, and their conversion and pre-processing report a failure.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace GppProxy
{
	internal static unsafe class GppEngine
	{
		// MGPP_OBJECT_TYPE and MRawDataType values.
		public const int RawFileLast = 4, DifProc = 7, PreProc = 9, FormatConvertor = 10;
		public const int RinexData = 1, QuarkData = 3;

		/// <summary>B-file: "B" + site, session and year, with a day-of-year extension (BSITEA24.065).</summary>
		public static int CheckBfile(sbyte* path)
		{
			string name = Path.GetFileName(Text(path));
			return name.StartsWith("B", StringComparison.OrdinalIgnoreCase) && Regex.IsMatch(name, @"\.\d{3}$") ? 0 : 1;
		}

		/// <summary>RINEX observation file by its extension (.yyo).</summary>
		public static int CheckObsFileExt(sbyte* path)
		{
			return Regex.IsMatch(Text(path), @"\.\d\d[oO]$") ? 0 : 1;
		}

		/// <summary>The engine's own raw file: a RINEX observation file whose name starts with Q.</summary>
		public static int CheckQuarkfile(sbyte* path)
		{
			string file = Text(path);
			return Path.GetFileName(file).StartsWith("Q") && RawFile.IsObservation(file) ? 0 : 1;
		}

		/// <summary>SiRF binary: starts with the message sync A0 A2.</summary>
		public static int CheckSirffile(sbyte* path)
		{
			byte[] head = Head(Text(path));
			return head.Length == 2 && head[0] == 0xA0 && head[1] == 0xA2 ? 0 : 1;
		}

		/// <summary>ATOM: messages in RTCM-3 frames, which start with D3 and six zero bits.</summary>
		public static int CheckPromarkfile(sbyte* path)
		{
			byte[] head = Head(Text(path));
			return head.Length == 2 && head[0] == 0xD3 && (head[1] & 0xFC) == 0 ? 0 : 1;
		}

		/// <summary>The SiRF output name is the input name; the caller puts Q in front.</summary>
		public static sbyte* GetSiRFTemplate(sbyte* fileName)
		{
			return fileName;
		}

		public static void* GppCreateObject(int type)
		{
			object engineObject = null;
			if (type >= 0 && type <= RawFileLast)
			{
				engineObject = new RawFile();
			}
			else if (type == DifProc)
			{
				engineObject = new DifferentialProcess();
			}
			else if (type == PreProc)
			{
				engineObject = new PreProcessor();
			}
			else if (type == FormatConvertor)
			{
				engineObject = new FormatConverter();
			}
			return engineObject == null ? null : (void*)GCHandle.ToIntPtr(GCHandle.Alloc(engineObject));
		}

		public static void GppDeleteObject(int type, void* engineObject)
		{
			GCHandle handle = GCHandle.FromIntPtr((IntPtr)engineObject);
			IDisposable disposable = handle.Target as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			handle.Free();
		}

		public static void delete(void* p)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		/// <summary>Non-zero when the solutions are ready.</summary>
		public static int DGPSProcessThreadProc(void* process)
		{
			try
			{
				return Get<DifferentialProcess>(process).Run() ? 1 : 0;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>Non-zero when every input was converted.</summary>
		public static int FormatConverterThreadProc(void* converter)
		{
			try
			{
				return Get<FormatConverter>(converter).Run() ? 1 : 0;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>B-files cannot be decoded, so pre-processing fails.</summary>
		public static int DGPSPreProcThreadProc(void* preProc)
		{
			return 0;
		}

		/// <summary>0 when the B-files are ready; they cannot be decoded.</summary>
		public static int DGPSPreProcInitBfiles(void* preProc)
		{
			return 1;
		}

		internal static T Get<T>(void* engineObject)
		{
			return (T)GCHandle.FromIntPtr((IntPtr)engineObject).Target;
		}

		internal static string Text(sbyte* text)
		{
			return Marshal.PtrToStringAnsi((IntPtr)text);
		}

		static byte[] Head(string file)
		{
			byte[] head = new byte[2];
			try
			{
				using (FileStream stream = File.OpenRead(file))
				{
					return stream.Read(head, 0, 2) == 2 ? head : new byte[0];
				}
			}
			catch (Exception)
			{
				return new byte[0];
			}
		}
	}

	/// <summary>The B-file pre-processor: it holds nothing.</summary>
	internal class PreProcessor
	{
	}
}
