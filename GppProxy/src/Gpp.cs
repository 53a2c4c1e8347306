/*
 * Defines the enums and structs that the wrappers exchange with the native engine, plus static
 * entry points that call the engine directly. Enum values are cast to int and passed to GppEngine
 * and NativeMethods calls, so their numbers must match what the engine expects. The Check
 * functions pass a path to the engine as an ANSI string and return its int result. The three
 * ThreadProc methods are the thread bodies that StartAsync starts in MDGPSPreProc, MDGPSProcess
 * and MGeneralFormatConverter. Each runs the native job on the wrapped object and then stores a
 * completion code on the wrapper, which holds -1 until that happens.
 */
using System;
using System.Runtime.InteropServices;

namespace GppProxy
{
    public enum MDGPSAntFrequencyType
    {
        DGPS_ABSENT_FREQUENCY = 0,
        DGPS_G01 = 1,
        DGPS_G02 = 2,
        DGPS_G05 = 3,
        DGPS_R01 = 4,
        DGPS_R02 = 5,
        DGPS_E01 = 6,
        DGPS_E05 = 7,
        DGPS_E07 = 8,
        DGPS_E08 = 9,
        DGPS_E06 = 10,
        DGPS_C01 = 11,
        DGPS_C02 = 12,
        DGPS_C07 = 13,
        DGPS_C06 = 14,
        DGPS_J01 = 15,
        DGPS_J02 = 16,
        DGPS_J05 = 17,
        DGPS_J06 = 18,
        DGPS_S01 = 19,
        DGPS_S05 = 20
    }

    public enum MDGPSAntPCVType
    {
        DGPS_ABSENT_PCV = 0,
        DGPS_RELATIVE_PCV = 1,
        DGPS_ABSOLUTE_PCV = 2,
        DGPS_INTERNAL_PCV = 3
    }

    public struct MDGPSDataSection
    {
        public int WeekStart;
        public double SecStart;
        public int WeekEnd;
        public double SecEnd;
        public int SV;
    }

    /// <summary>
    /// This struct is not marshalled as a whole. SetObsInfo passes each field as its own argument,
    /// so the field order here does not affect the engine.
    /// </summary>
    public struct MDGPSObsInfo
    {
        public int Week;
        public double SecOfWeek;
        public bool IsMoving;
        public int SiteId;
        public double AntHeight;
    }

    public enum MDGPSOrbitType
    {
        DGPS_ORB_BCAST = 0,
        DGPS_ORB_SP3 = 1,
        DGPS_ORB_EF18 = 2,
        DGPS_ORB_SP3_RCLK = 3,
        DGPS_ORB_SP3_APC = 4,
        DGPS_ORB_SP3_RCLK_APC = 5,
        DGPS_ORB_WAAS_CORR = 6,
        DGPS_ORB_SP3_RCLK_DCB = 7,
        DGPS_ORB_SP3_RCLK_DCB_APC = 8,
        DGPS_ORB_NONE = 9
    }

    /// <summary>
    /// MDGPSProcess.GetSolution fills this struct with Marshal.PtrToStructure from the native
    /// solution record. Field order and types must therefore match that record's layout exactly,
    /// and under default marshalling each bool takes four bytes.
    /// </summary>
    public struct MDGPSSolution
    {
        public int Week;
        public double SecOfWeek;
        public bool IsValidLocalCoord;
        public double Lon;
        public double Lat;
        public double Alt;
        public double VerticalOffset;
        public double HorizontalOffset;
        public double Degree;
        public double X;
        public double Y;
        public double Z;
        public double DeltaX;
        public double DeltaY;
        public double DeltaZ;
        public double ErrorX;
        public double ErrorY;
        public double ErrorZ;
        public double CorrelXY;
        public double CorrelYZ;
        public double CorrelXZ;
        public int Sats;
        public double PDOP;
        public double PostFitResid;
        public bool Fixed;
        public int Status;
        public int Epoch;
        public double Span;
    }

    public enum MDGPSWaasCorrType
    {
        DGPS_STATUS_NOT_CORRECTED = 0,
        DGPS_STATUS_RANGE_FAST_CORRECTED = 1,
        DGPS_STATUS_RANGE_IONO_CORRECTED = 2,
        DGPS_STATUS_RANGE_FULL_CORRECTED = 3
    }

    /// <summary>
    /// Cast to int and passed as the receiver index to SetRawFilePath and SetObsInfo. The GPP_RCVR
    /// names are aliases, so GPP_RCVR0 and DGPS_RCVR_BASE are both 0.
    /// </summary>
    public enum MDGpsRcvr
    {
        DGPS_RCVR_BASE = 0,
        DGPS_RCVR_ROVER = 1,
        GPP_RCVR0 = DGPS_RCVR_BASE,
        GPP_RCVR1 = DGPS_RCVR_ROVER
    }

    public enum MDataType
    {
        L1CA = 0,
        L1P = 1,
        L2P = 2,
        L2CS = 3
    }

    /// <summary>
    /// This is the type code given to GppCreateObject and again to GppDeleteObject, and each
    /// wrapper passes the same code to both calls. MGpsRawFile keeps its code in gppType for the
    /// delete. Value 5 is not defined, and M_QUARK_RAW_FILE equals GPP_OBJECT_QUARK_FILE (3).
    /// </summary>
    public enum MGPP_OBJECT_TYPE
    {
        GPP_OBJECT_RAW_FILE = 0,
        GPP_OBJECT_RINEX_FILE = 1,
        GPP_OBJECT_RTCM_FILE = 2,
        GPP_OBJECT_QUARK_FILE = 3,
        GPP_OBJECT_SIRF_FILE = 4,
        GPP_OBJECT_PPP_PROC = 6,
        GPP_OBJECT_DIF_PROC = 7,
        GPP_OBJECT_VRS_PROC = 8,
        GPP_OBJECT_PRE_PROC = 9,
        GPP_OBJECT_FORMAT_CONVERTOR = 10,
        M_QUARK_RAW_FILE = GPP_OBJECT_QUARK_FILE
    }

    public enum MGppRinexFormat
    {
        GPP_RINEX_211 = 0,
        GPP_RINEX_212 = 1,
        GPP_RINEX_300 = 2,
        GPP_RINEX_301 = 3,
        GPP_RINEX_210 = 4,
        GPP_RINEX_302 = 5
    }

    /// <summary>
    /// Sequential layout with 8-byte packing places three doubles back to back, 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct MGpsCoord
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// Each value is a single bit, so ExistDataForField can test it against the header's bitmask,
    /// and values can be combined with | to test several at once. M_APPROX_POSITION_XYZ is an alias
    /// of APP_RECORD (0x800).
    /// </summary>
    public enum MGpsDescriptorFields
    {
        TOW_RECORD = 1,
        FTR_RECORD = 2,
        ANT_RECORD = 4,
        MET_RECORD = 8,
        CMT_RECORD = 0x10,
        RID_RECORD = 0x20,
        ANI_RECORD = 0x40,
        OPR_RECORD = 0x80,
        PGM_RECORD = 0x100,
        OBS_RECORD = 0x200,
        INB_RECORD = 0x400,
        APP_RECORD = 0x800,
        PRN_RECORD = 0x1000,
        LSN_RECORD = 0x2000,
        INT_RECORD = 0x4000,
        WLF_RECORD = 0x8000,
        M_APPROX_POSITION_XYZ = APP_RECORD
    }

    /// <summary>
    /// Passed as an int to MGeneralFormatConverter.SetFromFileType and SetToFileType. Every M_ name
    /// except M_PROMARK_FILE is an alias of an earlier value.
    /// </summary>
    public enum MRawDataType
    {
        FENTERA = 0,
        RINEX = 1,
        RTCM30 = 2,
        QUARK = 3,
        SIRF = 4,
        T02 = 5,
        M_PROMARK_FILE = 6,
        M_ASHTECH_FILE = FENTERA,
        M_RINEX_FILE = RINEX,
        M_QUARK_RAW_FILE = QUARK,
        M_SIRF_FILE = SIRF
    }

    /// <summary>
    /// Selects which file slot MGpsRawFile.SetFileName fills. M_QUARK_OBS_FILE equals QUARKFILE
    /// (16).
    /// </summary>
    public enum MRawFileType
    {
        BFILE = 0,
        EFILE = 1,
        SFILE = 2,
        DFILE = 3,
        WFILE = 4,
        IONFILE = 5,
        OBSFILE = 6,
        NAVFILE = 7,
        NAVGFILE = 8,
        NAVHFILE = 9,
        NAVEFILE = 10,
        METFILE = 11,
        SBASFILE = 12,
        COMPOBSFILE = 13,
        EXTOBSFILE = 14,
        RTCM30FILE = 15,
        QUARKFILE = 16,
        SIRFFILE = 17,
        M_QUARK_OBS_FILE = QUARKFILE
    }

    public enum MSystemType
    {
        GPP_GPS = 0,
        GPP_GLONASS = 1,
        GPP_GALILEO = 2,
        GPP_SBAS = 3,
        GPP_QZSS = 4,
        GPP_BDS = 5
    }

    public static class Gpp
    {
        /// <summary>
        /// Each Check function hands the path to the engine wrapped in a StringToAnsiPtr and
        /// returns the engine's int unchanged.
        /// </summary>
        public static unsafe int MCheckBfile(string path)
        {
            return GppEngine.CheckBfile(new StringToAnsiPtr(path));
        }

        public static unsafe int MCheckObsFileExt(string path)
        {
            return GppEngine.CheckObsFileExt(new StringToAnsiPtr(path));
        }

        public static unsafe int MCheckQuarkfile(string path)
        {
            return GppEngine.CheckQuarkfile(new StringToAnsiPtr(path));
        }

        public static unsafe int MCheckSirffile(string path)
        {
            return GppEngine.CheckSirffile(new StringToAnsiPtr(path));
        }

        public static unsafe int MCheckPromarkfile(string path)
        {
            return GppEngine.CheckPromarkfile(new StringToAnsiPtr(path));
        }

        /// <summary>
        /// Body of the thread that MDGPSPreProc.StartAsync starts. param must be that MDGPSPreProc,
        /// otherwise the cast throws InvalidCastException on the worker thread.
        /// </summary>
        public static unsafe void MDGPSPreProcThreadProc(object param)
        {
            int result;

            MDGPSPreProc preProc = (MDGPSPreProc)param;

            // Maps the native result to a completion code: 0 becomes 1 and any other value becomes
            // 0. This replaces the -1 that StartAsync set.
            if (GppEngine.DGPSPreProcThreadProc(preProc.GetWrappedObject()) == 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            // Written from the worker thread; the starting code reads it through GetCompletCode.
            preProc.SetCompletCode(result);
        }

        /// <summary>
        /// Body of the thread started by MDGPSProcess.StartAsync, with the same 0-to-1, other-to-0
        /// mapping as the pre-processing thread.
        /// </summary>
        public static unsafe void MDGPSProcessThreadProc(object param)
        {
            int result;
            MDGPSProcess process = (MDGPSProcess)param;

            if (GppEngine.DGPSProcessThreadProc(process.GetWrappedObject()) == 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            process.SetCompletCode(result);
        }

        /// <summary>
        /// Thread entry for MGeneralFormatConverter.StartAsync; native 0 becomes code 1, as above.
        /// </summary>
        public static unsafe void MFormatConverterThreadProc(object param)
        {
            MGeneralFormatConverter converter = (MGeneralFormatConverter)param;
            // Same mapping as the two thread procs above, written as one expression.
            converter.SetCompletCode(GppEngine.FormatConverterThreadProc(converter.GetWrappedObject()) == 0 ? 1 : 0);
        }

        /// <summary>
        /// The name the engine gives the output of a SiRF file; the caller replaces its first
        /// character with 'Q'.
        /// </summary>
        public static unsafe string MGetSiRFTemplate(string fileName)
        {
            using (StringToAnsiPtr name = new StringToAnsiPtr(fileName))
            {
                // The engine's string is copied into a managed string inside the using block,
                // while the name buffer still exists. A null pointer from the engine yields null.
                return Marshal.PtrToStringAnsi((IntPtr)GppEngine.GetSiRFTemplate(name));
            }
        }

    }
}
