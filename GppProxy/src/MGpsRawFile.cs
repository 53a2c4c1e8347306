/*
 * Owns a native raw-file reader created for a chosen MGPP_OBJECT_TYPE. The caller names the files
 * with SetFileName and then calls Open. The time range, dual-frequency flag and header are read
 * from the native object after that, and Close followed by Dispose releases it. The type code
 * given to the constructor is kept so that deletion uses the same code.
 */
using System;
using System.Runtime.InteropServices;

namespace GppProxy
{
    public class MGpsRawFile : IDisposable
    {
        private unsafe GpsRawFile* rawFile;
        /// <summary>
        /// Keeps the creation type so that GppDeleteObject receives the same code the object was
        /// created with.
        /// </summary>
        private int gppType;

        public unsafe MGpsRawFile(MGPP_OBJECT_TYPE type)
        {
            gppType = (int)type;
            rawFile = (GpsRawFile*)GppEngine.GppCreateObject((int)type);

        }

        public unsafe void SetFileName(MRawFileType type, string fileName)
        {
            using (StringToAnsiPtr name = new StringToAnsiPtr(fileName))
            {
                NativeMethods.RawFileSetFileName(rawFile, (int)type, name);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Open()
        {
            return NativeMethods.RawFileOpen(rawFile);
        }

        public unsafe void Close()
        {
            NativeMethods.RawFileClose(rawFile);
        }

        /// <summary>
        /// Time of the first epoch, as a copy.
        /// </summary>
        public unsafe MGpsTime BegTime
        {
            get
            {
                // The native time pointer is used only inside this getter, to read the week and
                // the seconds.
                GpsTime* time = NativeMethods.RawFileBegTime(rawFile);
                return new MGpsTime(NativeMethods.GpsTimeWeek(time), NativeMethods.GpsTimeSecOfWeek(time));
            }
        }

        /// <summary>
        /// Time of the last epoch, as a copy.
        /// </summary>
        public unsafe MGpsTime EndTime
        {
            get
            {
                GpsTime* time = NativeMethods.RawFileEndTime(rawFile);
                return new MGpsTime(NativeMethods.GpsTimeWeek(time), NativeMethods.GpsTimeSecOfWeek(time));
            }
        }

        public unsafe bool IsDualFreq
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return NativeMethods.RawFileIsDualFreq(rawFile);
            }
        }

        /// <summary>
        /// A view of the header held by the raw file; it is valid while this object is.
        /// </summary>
        public unsafe MGpsDescriptorRecords Header
        {
            get
            {
                // Every read creates a new wrapper. All of them point at the same native header,
                // none owns it, and none frees it.
                return new MGpsDescriptorRecords(NativeMethods.RawFileHeader(rawFile));
            }
        }

        private unsafe void DeleteObject()
        {
            GpsRawFile* file = rawFile;
            if (file != null)
            {
                GppEngine.GppDeleteObject(gppType, file);
                rawFile = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            GpsRawFile* file = rawFile;
            if (file != null)
            {
                GppEngine.GppDeleteObject(gppType, file);
                rawFile = null;
            }
        }

        /// <summary>
        /// Both branches delete with the stored gppType and null the pointer, so a second Dispose
        /// does nothing. Close is not called on this path.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                GpsRawFile* file = rawFile;
                if (file != null)
                {
                    GppEngine.GppDeleteObject(gppType, file);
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
