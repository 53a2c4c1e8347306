/*
 * Holds a native pre-processing file pointer passed in by other code, and sorts satellite numbers
 * into three ranges of 32.
 */
using System.Runtime.InteropServices;

namespace GppProxy
{
    public class MDGPSPreProcFile
    {
        private unsafe DGPSPreProcFile* preProcFile;
        internal unsafe MDGPSPreProcFile(DGPSPreProcFile* preProcFile)
        {
            this.preProcFile = preProcFile;
        }

        private MDGPSPreProcFile() {}

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSvGps(int idSat)
        {
            // 1 to 32 inclusive, so 0 and 33 return false.
            return ((idSat >= 1) && (idSat <= 0x20));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSvGln(int idSat)
        {
            // 33 to 64 inclusive.
            return ((idSat >= 0x21) && (idSat <= 0x40));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSvSbas(int idSat)
        {
            // 65 to 96 inclusive.
            return ((idSat >= 0x41) && (idSat <= 0x60));
        }
    }
}
