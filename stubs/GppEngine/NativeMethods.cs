// Stand-in for the memory entries of the native GNSS engine that GppProxy wraps (a native library
// that is not in the repository): allocation, GPS time, antenna info and satellite slots, each
// acting on the memory it is given.
using System;
using System.Runtime.InteropServices;

namespace GppProxy
{
	internal static unsafe partial class NativeMethods
	{
		public static void* New(uint size)
		{
			return (void*)Marshal.AllocHGlobal((int)size);
		}

		public static void Delete(void* p)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		public static GpsTime* GpsTimeCtor(GpsTime* time)
		{
			return GpsTimeCtor(time, 0, 0.0);
		}

		public static GpsTime* GpsTimeCtor(GpsTime* time, int wn, double sec)
		{
			GpsTimeSet(time, wn, sec);
			return time;
		}

		public static void GpsTimeSet(GpsTime* time, int wn, double sec)
		{
			time->Week = wn;
			time->Sec = sec;
		}

		/// <summary>Week 0 is the unset time of the default constructor.</summary>
		public static bool GpsTimeIsValid(GpsTime* time)
		{
			return time->Week > 0 && time->Sec >= 0.0 && time->Sec < 604800.0;
		}

		public static int GpsTimeWeek(GpsTime* time)
		{
			return time->Week;
		}

		public static double GpsTimeSecOfWeek(GpsTime* time)
		{
			return time->Sec;
		}

		public static DGPSAntInfo* AntInfoCtor(DGPSAntInfo* info)
		{
			AntInfoZero(info);
			return info;
		}

		public static DGPSAntInfo* AntInfoCtor(DGPSAntInfo* info, DGPSAntInfo* source)
		{
			*info = *source;
			return info;
		}

		/// <summary>The antenna info owns no other memory.</summary>
		public static void AntInfoDtor(DGPSAntInfo* info)
		{
		}

		public static void AntInfoSetRadiusOffset(DGPSAntInfo* info, double radius, double offset)
		{
			info->Radius = radius;
			info->OffsetSHMP = offset;
		}

		public static void AntInfoSetAntModel(DGPSAntInfo* info, sbyte* model)
		{
			int i = 0;
			for (; model != null && model[i] != 0 && i < 63; i++)
			{
				info->Model[i] = model[i];
			}
			info->Model[i] = 0;
		}

		public static void AntInfoSetZenithGrid(DGPSAntInfo* info, double zenith1, double zenith2, double step)
		{
			info->Zenith1 = zenith1;
			info->Zenith2 = zenith2;
			info->ZenithStep = step;
		}

		public static void AntInfoSetAzimuthGrid(DGPSAntInfo* info, double step)
		{
			info->AzimuthStep = step;
		}

		public static void AntInfoSetAntInfo(DGPSAntInfo* info, DGPSAntInfo* source)
		{
			*info = *source;
		}

		public static void AntInfoZero(DGPSAntInfo* info)
		{
			*info = default(DGPSAntInfo);
		}

		public static sbyte* AntInfoGetAntModel(DGPSAntInfo* info)
		{
			return info->Model;
		}

		public static double AntInfoGetRadius(DGPSAntInfo* info)
		{
			return info->Radius;
		}

		public static double AntInfoGetOffsetSHMP(DGPSAntInfo* info)
		{
			return info->OffsetSHMP;
		}

		public static bool AntInfoIsAzimuth(DGPSAntInfo* info)
		{
			return info->AzimuthStep > 0.0;
		}

		/// <summary>The satellite's slot holding measurements of the given type, or null.</summary>
		public static GpsMeasData* SatDataGetSlot(GpsSatData* sat, int type)
		{
			GpsMeasData* slots = &sat->Slot0;
			for (int i = 0; i < sat->SlotCount; i++)
			{
				if (slots[i].Type == type)
				{
					return slots + i;
				}
			}
			return null;
		}

		/// <summary>The slot of that type, a new cleared one if there is none, or null when all
		/// slots are taken.</summary>
		public static GpsMeasData* SatDataAddSlot(GpsSatData* sat, int type)
		{
			GpsMeasData* slot = SatDataGetSlot(sat, type);
			if (slot == null && sat->SlotCount < GpsSatData.MaxSlots)
			{
				slot = &sat->Slot0 + sat->SlotCount++;
				*slot = default(GpsMeasData);
				slot->Type = type;
			}
			return slot;
		}

		public static GpsMeasData* SatDataGetMeasData(GpsSatData* sat, int type)
		{
			return SatDataGetSlot(sat, type);
		}
	}
}
