/*
 * Exposes a native DGPS file-info block as managed int properties plus an indexed list, all read
 * and written in place through one raw pointer. Nothing is cached, so each access goes straight to
 * native memory and a value changed by the engine shows on the next read. DeleteObject,
 * FinalizeObject and both Dispose branches follow one pattern: delete the block if the pointer is
 * set, then clear it. Accessors must not be used after release, since the pointer is then null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GppProxy
{
    /// <summary>
    /// Owns a native DGPSFileInfo released with delete. Every property reads or writes a 4-byte int
    /// at a fixed offset, so the offsets must match the native layout.
    /// </summary>
    public class MDGPSFileInfo : IDisposable
    {
        /// <summary>
        /// No constructor in this file sets this pointer; accessors dereference it unchecked, so
        /// they need a non-null value.
        /// </summary>
        private unsafe DGPSFileInfo* fileInfo;

        private unsafe void DeleteObject()
        {
            DGPSFileInfo* info = fileInfo;
            // The null test lets a release run on a pointer that was never set or is already freed
            // without calling delete.
            if (info != null)
            {
                // Freed with delete rather than GppDeleteObject, so the native object must have
                // been allocated with new.
                GppEngine.delete(info);
                // Clearing the field after delete makes any later release skip the delete, so the
                // block is freed at most once.
                fileInfo = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            DGPSFileInfo* info = fileInfo;
            if (info != null)
            {
                GppEngine.delete(info);
                fileInfo = null;
            }
        }

        public unsafe int invalidEpoch
        {
            get
            {
                // Offset 0. The following fields sit at consecutive 4-byte steps from 4 to 56.
                return *(int*)fileInfo;
            }
            // Writes go straight into the native block with no range check, so the engine sees the
            // value on its next read.
            set
            {
                *(int*)fileInfo = value;
            }
        }

        public unsafe int svNumber
        {
            get
            {
                return *(int*)((byte*)fileInfo + 4);
            }
            set
            {
                *(int*)((byte*)fileInfo + 4) = value;
            }
        }

        public unsafe int svZeroElevNumber
        {
            get
            {
                return *(int*)((byte*)fileInfo + 8);
            }
            set
            {
                *(int*)((byte*)fileInfo + 8) = value;
            }
        }

        public unsafe int absentOrbitNumber
        {
            get
            {
                return *(int*)((byte*)fileInfo + 12);
            }
            set
            {
                *(int*)((byte*)fileInfo + 12) = value;
            }
        }

        public unsafe int absentCode1number
        {
            get
            {
                return *(int*)((byte*)fileInfo + 16);
            }
            set
            {
                *(int*)((byte*)fileInfo + 16) = value;
            }
        }

        public unsafe int absentCarr1number
        {
            get
            {
                return *(int*)((byte*)fileInfo + 20);
            }
            set
            {
                *(int*)((byte*)fileInfo + 20) = value;
            }
        }

        public unsafe int warning1CS
        {
            get
            {
                return *(int*)((byte*)fileInfo + 24);
            }
            set
            {
                *(int*)((byte*)fileInfo + 24) = value;
            }
        }

        public unsafe int warning1LL
        {
            get
            {
                return *(int*)((byte*)fileInfo + 28);
            }
            set
            {
                *(int*)((byte*)fileInfo + 28) = value;
            }
        }

        public unsafe int warning1PQ
        {
            get
            {
                return *(int*)((byte*)fileInfo + 32);
            }
            set
            {
                *(int*)((byte*)fileInfo + 32) = value;
            }
        }

        /// <summary>
        /// Fields from here to warning2PQ repeat the group at 16 to 32 in the same order, each 20
        /// bytes after its counterpart; for example, warning2CS at 44 pairs with warning1CS at 24.
        /// </summary>
        public unsafe int absentCode2number
        {
            get
            {
                return *(int*)((byte*)fileInfo + 36);
            }
            set
            {
                *(int*)((byte*)fileInfo + 36) = value;
            }
        }

        public unsafe int absentCarr2number
        {
            get
            {
                return *(int*)((byte*)fileInfo + 40);
            }
            set
            {
                *(int*)((byte*)fileInfo + 40) = value;
            }
        }

        public unsafe int warning2CS
        {
            get
            {
                return *(int*)((byte*)fileInfo + 44);
            }
            set
            {
                *(int*)((byte*)fileInfo + 44) = value;
            }
        }

        public unsafe int warning2LL
        {
            get
            {
                return *(int*)((byte*)fileInfo + 48);
            }
            set
            {
                *(int*)((byte*)fileInfo + 48) = value;
            }
        }

        public unsafe int warning2PQ
        {
            get
            {
                return *(int*)((byte*)fileInfo + 52);
            }
            set
            {
                *(int*)((byte*)fileInfo + 52) = value;
            }
        }

        public unsafe int numberSvAvailable
        {
            get
            {
                // This is the last scalar field at 56; the list read by the indexer begins
                // directly after it at 60.
                return *(int*)((byte*)fileInfo + 56);
            }
            set
            {
                *(int*)((byte*)fileInfo + 56) = value;
            }
        }

        /// <summary>
        /// Exposed as listSvAvailable. It starts at byte 60 with 4 bytes per entry, so index 3 is
        /// at byte 72. No bounds check is made; numberSvAvailable presumably bounds the valid
        /// indices.
        /// </summary>
        [IndexerName("listSvAvailable")]
        public unsafe int this[int index]
        {
            get
            {
                // Index 0 reads bytes 60 to 63. A negative index reads back into the scalar
                // fields; index -1 lands on numberSvAvailable at 56.
                return *(int*)((byte*)fileInfo + 60 + index * 4);
            }
            set
            {
                *(int*)((byte*)fileInfo + 60 + index * 4) = value;
            }
        }
        /// <summary>
        /// Both branches free the block the same way, with delete and a cleared pointer. The
        /// disposing flag only chooses between an inline copy of that release and FinalizeObject.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DGPSFileInfo* info = fileInfo;
                if (info != null)
                {
                    GppEngine.delete(info);
                    fileInfo = null;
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
            // This runs after Dispose(true) so the runtime does not schedule finalization for an
            // object whose native block is already released.
            GC.SuppressFinalize(this);
        }

    }
}
