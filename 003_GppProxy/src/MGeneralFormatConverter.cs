using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GppProxy
{
    /// <summary>
    /// Owns a native converter created with engine type code 10, which matches
    /// GPP_OBJECT_FORMAT_CONVERTOR. There is no completion code, so callers cannot poll for the end
    /// of a conversion.
    /// </summary>
    public class MGeneralFormatConverter : IDisposable
    {
        private unsafe GeneralFormatConverter* converter;

        internal unsafe GeneralFormatConverter* GetWrappedObject()
        {
            return converter;
        }

        public unsafe MGeneralFormatConverter()
        {
            converter = (GeneralFormatConverter*)Module1.GppCreateObject(10);
        }

        private unsafe void DeleteObject()
        {
            GeneralFormatConverter* conv = converter;
            if (conv != null)
            {
                Module1.GppDeleteObject(10, (void*)conv);
                converter = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            GeneralFormatConverter* conv = converter;
            if (conv != null)
            {
                Module1.GppDeleteObject(10, (void*)conv);
                converter = null;
            }
        }

        /// <summary>
        /// The thread runs the native converter on this object's pointer; the object must not be
        /// disposed while the conversion may still be running.
        /// </summary>
        public void StartAsync()
        {
            Thread thread = new Thread(new ParameterizedThreadStart(Gpp.MFormatConverterThreadProc));
            thread.Priority = ThreadPriority.Highest;
            thread.Start(this);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                GeneralFormatConverter* conv = converter;
                if (conv != null)
                {
                    Module1.GppDeleteObject(10, (void*)conv);
                    converter = null;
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
