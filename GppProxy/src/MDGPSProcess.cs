/*
 * Owns a native differential-processing object created with the GPP_OBJECT_DIF_PROC code. The
 * caller configures it through the setters, which pass strings as ANSI and enums as ints, then
 * calls StartAsync to run Gpp.MDGPSProcessThreadProc on a new thread. Progress is polled with
 * GetStatus and the completion code with GetCompletCode, which stays -1 until the thread ends.
 * Solutions are then pulled one at a time with GetSolution. Dispose frees the native object
 * through FinalizeObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GppProxy
{
    public partial class MDGPSProcess : IDisposable
    {
        /// <summary>
        /// Set to null by FinalizeObject. Any native call made after Dispose passes a null pointer
        /// to the engine.
        /// </summary>
        private unsafe DGPSProcess* process;
        private int completCode;

        internal unsafe DGPSProcess* GetWrappedObject()
        {
            return process;
        }

        internal void SetCompletCode(int code)
        {
            completCode = code;
        }

        public unsafe MDGPSProcess()
        {
            process = (DGPSProcess*)GppEngine.GppCreateObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_DIF_PROC);
            completCode = -1;
        }

        private void DeleteObject()
        {
            FinalizeObject();
        }

        public void StartAsync()
        {
            // Reset so that polling cannot see the previous run's completion code.
            completCode = -1;

            Thread thread = new Thread(new ParameterizedThreadStart(Gpp.MDGPSProcessThreadProc));
            thread.Priority = ThreadPriority.Highest;
            thread.Start(this);
        }

        public int GetCompletCode()
        {
            return completCode;
        }

        private unsafe void FinalizeObject()
        {
            DGPSProcess* proc = process;
            if (proc != null)
            {
                GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_DIF_PROC, proc);
                process = null;
            }
        }

        /// <summary>
        /// The folder of the engine's settings.
        /// </summary>
        public unsafe void SetProgramPath(string path)
        {
            // The ANSI buffer is released when the using block ends, right after the native call
            // returns.
            using (StringToAnsiPtr text = new StringToAnsiPtr(path))
            {
                NativeMethods.DGPSProcessSetProgramPath(process, text);
            }
        }

        public unsafe void SetRawFilePath(MDGpsRcvr rcvr, string path)
        {
            using (StringToAnsiPtr text = new StringToAnsiPtr(path))
            {
                NativeMethods.DGPSProcessSetRawFilePath(process, (int)rcvr, text);
            }
        }

        public unsafe void SetObsInfo(MDGpsRcvr rcvr, ref MDGPSObsInfo obsInfo)
        {
            // Each field is passed separately; obsInfo is taken by ref but never written.
            NativeMethods.DGPSProcessSetObsInfo(process, (int)rcvr, obsInfo.Week, obsInfo.SecOfWeek, obsInfo.IsMoving, obsInfo.SiteId, obsInfo.AntHeight);
        }

        /// <summary>
        /// ECEF coordinates of the base, in metres.
        /// </summary>
        public unsafe void SetBaseSiteCoord(double x, double y, double z)
        {
            NativeMethods.DGPSProcessSetBaseSiteCoord(process, x, y, z);
        }

        public unsafe void SetKnownSiteCoord(int siteId, double x, double y, double z)
        {
            NativeMethods.DGPSProcessSetKnownSiteCoord(process, siteId, x, y, z);
        }

        /// <summary>
        /// Time is given as a week number plus seconds into that week, the same pair used in
        /// MDGPSObsInfo and MDGPSSolution.
        /// </summary>
        public unsafe void SetStartTime(int week, double secOfWeek)
        {
            NativeMethods.DGPSProcessSetStartTime(process, week, secOfWeek);
        }

        public unsafe void SetStopTime(int week, double secOfWeek)
        {
            NativeMethods.DGPSProcessSetStopTime(process, week, secOfWeek);
        }

        /// <summary>
        /// Progress of the running job in percent.
        /// </summary>
        public unsafe int GetStatus()
        {
            return NativeMethods.DGPSProcessGetStatus(process);
        }

        /// <summary>
        /// Copies the next solution of a finished job; false when none is left.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetSolution(ref MDGPSSolution solution)
        {
            // A null pointer ends the sequence, and in that case solution is left unchanged.
            DGPSSolution* next = NativeMethods.DGPSProcessGetSolution(process);
            if (next == null)
            {
                return false;
            }
            // Copies the native record into the managed struct by its sequential layout, so the
            // caller holds its own copy and does not rely on the native pointer afterwards.
            solution = (MDGPSSolution)Marshal.PtrToStructure((IntPtr)next, typeof(MDGPSSolution));
            return true;
        }

        /// <summary>
        /// Both branches call FinalizeObject, so disposing and finalizing free the object the same
        /// way.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                FinalizeObject();
            }
            else
            {
                FinalizeObject();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
