// Stand-in for the format converter of the native GNSS engine that GppProxy wraps (a native library
// that is not in the repository). The engine's raw format is a RINEX observation file, so RINEX input
// is copied to "Q" + its file name (characters 1-4 of that name are then the site of a RINEX name);
// the other receiver formats cannot be decoded and fail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace GppProxy
{
	internal sealed unsafe class FormatConverter : IDisposable
	{
		public int FromType, ToType;
		public readonly List<string> Inputs = new List<string>(), Outputs = new List<string>();
		/// <summary>Systems to keep, by RINEX letter; a RINEX copy keeps every system the file has.</summary>
		public readonly Dictionary<char, bool> UseSystem = new Dictionary<char, bool>();
		public volatile int Progress;
		IntPtr text;

		public bool Run()
		{
			if (FromType != GppEngine.RinexData || ToType != GppEngine.QuarkData || Inputs.Count == 0)
			{
				return false;
			}
			for (int i = 0; i < Inputs.Count; i++)
			{
				if (!RawFile.IsObservation(Inputs[i]))
				{
					return false;
				}
				if (string.IsNullOrEmpty(Outputs[i]))
				{
					Outputs[i] = Path.Combine(Path.GetDirectoryName(Inputs[i]), "Q" + Path.GetFileName(Inputs[i]));
				}
				File.Copy(Inputs[i], Outputs[i], true);
				Progress = 100 * (i + 1) / Inputs.Count;
			}
			return true;
		}

		/// <summary>An ANSI copy that stays valid until the next call.</summary>
		public sbyte* Ansi(string value)
		{
			Marshal.FreeHGlobal(text);
			text = Marshal.StringToHGlobalAnsi(value);
			return (sbyte*)text;
		}

		public void Dispose()
		{
			Marshal.FreeHGlobal(text);
			text = IntPtr.Zero;
		}
	}

	internal static unsafe partial class NativeMethods
	{
		public static void ConverterSetFromFileType(GeneralFormatConverter* converter, int type)
		{
			GppEngine.Get<FormatConverter>(converter).FromType = type;
		}

		public static void ConverterSetToFileType(GeneralFormatConverter* converter, int type)
		{
			GppEngine.Get<FormatConverter>(converter).ToType = type;
		}

		/// <summary>An empty or null output lets the converter name it.</summary>
		public static void ConverterAddInputOutput(GeneralFormatConverter* converter, sbyte* input, sbyte* output)
		{
			FormatConverter conv = GppEngine.Get<FormatConverter>(converter);
			conv.Inputs.Add(GppEngine.Text(input));
			conv.Outputs.Add(GppEngine.Text(output));
		}

		public static void ConverterSetUseSystem(GeneralFormatConverter* converter, sbyte system, bool use)
		{
			GppEngine.Get<FormatConverter>(converter).UseSystem[(char)system] = use;
		}

		public static double ConverterGetTotalProgress(GeneralFormatConverter* converter)
		{
			return GppEngine.Get<FormatConverter>(converter).Progress;
		}

		public static sbyte* ConverterGetInput(GeneralFormatConverter* converter, int index)
		{
			FormatConverter conv = GppEngine.Get<FormatConverter>(converter);
			return conv.Ansi(conv.Inputs[index]);
		}

		public static sbyte* ConverterGetOutput(GeneralFormatConverter* converter, int index)
		{
			FormatConverter conv = GppEngine.Get<FormatConverter>(converter);
			return conv.Ansi(conv.Outputs[index]);
		}
	}
}
