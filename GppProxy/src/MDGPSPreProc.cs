/*
 * Owns a native pre-processing object created with the GPP_OBJECT_PRE_PROC code and frees it on
 * Dispose. Start runs the B-file initialisation on the calling thread. StartAsync instead runs
 * Gpp.MDGPSPreProcThreadProc on a new highest-priority thread, and that method writes the
 * completion code back through SetCompletCode. The code is -1 from construction, and again from
 * each StartAsync, until the thread ends.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GppProxy
{
    public partial class MDGPSPreProc : IDisposable
    {
        /// <summary>
        /// Set to null once the native object is deleted. Every delete path checks it first, so
        /// disposing twice deletes only once.
        /// </summary>
        private unsafe DGPSPreProc* preProc;
        private int completCode;

        internal unsafe DGPSPreProc* GetWrappedObject()
        {
            return preProc;
        }

        internal void SetCompletCode(int code)
        {
            completCode = code;
        }

        public unsafe MDGPSPreProc()
        {
            preProc = (DGPSPreProc*)GppEngine.GppCreateObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_PRE_PROC);
            completCode = -1;
        }

        private unsafe void DeleteObject()
        {
            DGPSPreProc* proc = preProc;
            if (proc != null)
            {
                GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_PRE_PROC, proc);
                preProc = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            DGPSPreProc* proc = preProc;
            if (proc != null)
            {
                GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_PRE_PROC, proc);
                preProc = null;
            }
        }

        public int GetCompletCode()
        {
            return completCode;
        }

        /// <summary>
        /// Prepares the B-files for pre-processing; 0 means success.
        /// </summary>
        public unsafe int InitBfiles()
        {
            return GppEngine.DGPSPreProcInitBfiles(preProc);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Start()
        {
            return 0 == InitBfiles();
        }

        public void StartAsync()
        {
            // Reset before the thread starts, so polling GetCompletCode cannot return a code left
            // by an earlier run.
            completCode = -1;

            Thread thread = new Thread(new ParameterizedThreadStart(Gpp.MDGPSPreProcThreadProc));
            thread.Priority = ThreadPriority.Highest;
            thread.Start(this);
        }

        /// <summary>
        /// Both branches delete the native object with the PRE_PROC code and null the pointer; with
        /// disposing false, the work goes through FinalizeObject.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DGPSPreProc* proc = preProc;
                if (proc != null)
                {
                    GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_PRE_PROC, proc);
                    preProc = null;
                }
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
