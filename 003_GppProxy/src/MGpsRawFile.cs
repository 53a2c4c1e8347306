using System;
using System.Runtime.InteropServices;

namespace GppProxy
{
    /// <summary>
    /// Owns a native raw-file object created by the engine and releases it through GppDeleteObject
    /// with the same type code used at creation.
    /// </summary>
    public class MGpsRawFile : IDisposable
    {
        private unsafe GpsRawFile* rawFile;
        private int gppType;

        public unsafe MGpsRawFile(MGPP_OBJECT_TYPE type)
        {
            gppType = (int)type;
            // The type code is kept in gppType because deletion must pass the same code back.
            rawFile = (GpsRawFile*)Module1.GppCreateObject((int)type);

        }

        /// <summary>
        /// Clearing the pointer after deletion makes repeated Dispose calls do nothing.
        /// </summary>
        private unsafe void DeleteObject()
        {
            GpsRawFile* file = rawFile;
            if (file != null)
            {
                Module1.GppDeleteObject(gppType, (void*)file);
                rawFile = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            GpsRawFile* file = rawFile;
            if (file != null)
            {
                Module1.GppDeleteObject(gppType, (void*)file);
                rawFile = null;
            }
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                GpsRawFile* file = rawFile;
                if (file != null)
                {
                    Module1.GppDeleteObject(gppType, file);
                    rawFile = null;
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
