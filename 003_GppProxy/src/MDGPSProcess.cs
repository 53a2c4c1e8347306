using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GppProxy
{
    public partial class MDGPSProcess : IDisposable
    {
        /// <summary>
        /// Created with engine type code 7, which matches GPP_OBJECT_DIF_PROC.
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
            process = (DGPSProcess*)Module1.GppCreateObject(7);
            completCode = -1;
        }

        private void DeleteObject()
        {
            FinalizeObject();
        }

        public void StartAsync()
        {
            // Reset to -1 so pollers can tell a running job from a finished one; the thread
            // procedure sets 1 on success and 0 on failure.
            completCode = -1;

            Thread thread = new Thread(new ParameterizedThreadStart(Gpp.MDGPSProcessThreadProc));
            thread.Priority = ThreadPriority.Highest;
            thread.Start(this);
        }

        public int GetCompletCode()
        {
            return completCode;
        }

        /// <summary>
        /// Both branches release through FinalizeObject, so disposing and finalizing behave the
        /// same.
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
