/*
 * Wraps native shapefile objects (plain, Z and M polylines, a rectangle extent and a shapefile
 * handle) in managed classes that each own one native pointer. Every constructor reserves a
 * fixed-size block with Module1.@new and hands it to a Module1 routine that returns the built
 * object. If that routine throws, the constructor frees the block. Getters and setters read or
 * write fields at fixed byte offsets inside the native object, so those offsets must match its
 * layout. Each Dispose runs ReleaseNative, which frees the native object once and sets the pointer
 * to null; after that, other members must not be called.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace ShpDbfProxy
{
    /// <summary>
    /// Value-type point with x, y and a measure m. == compares all three fields with exact double
    /// equality, so 1.0 and 1.0000000001 differ, and a field holding NaN makes a value unequal to
    /// itself.
    /// </summary>
    public struct ECoordinateM
    {
        public double x;
        public double y;
        public double m;

        public static bool operator ==(ECoordinateM lhs, ECoordinateM rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.m == rhs.m;
        }

        public static bool operator !=(ECoordinateM lhs, ECoordinateM rhs)
        {
            // != is defined as the negation of ==, so the two operators can never disagree.
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// Same as ECoordinateM with an added z. == needs all four fields to match exactly, and 0.0 and
    /// -0.0 count as equal because double comparison treats them so.
    /// </summary>
    public struct ECoordinate4D
    {
        public double x;
        public double y;
        public double z;
        public double m;

        public static bool operator ==(ECoordinate4D lhs, ECoordinate4D rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z && lhs.m == rhs.m;
        }

        public static bool operator !=(ECoordinate4D lhs, ECoordinate4D rhs)
        {
            return !(lhs == rhs);
        }
    }

    public partial class CPolyLine : IPolyline, System.IDisposable
    {
        /// <summary>
        /// Native polyline owned by this wrapper. The constructor sets it and ReleaseNative resets
        /// it to null. Because it is public, callers can reach the native object directly, but it
        /// stops being valid after Dispose.
        /// </summary>
        public unsafe global::CPolyLine* polyline;

        public unsafe CPolyLine(int nShapeType)
        {
            // 72 is the byte size of the native polyline; the shape-type int written at offset 64
            // below lies inside it.
            global::CPolyLine* allocated = (global::CPolyLine*)Module1.@new(72u);
            bool constructed = false;
            global::CPolyLine* created;
            // constructed only becomes true once Module1.akp returns. If akp throws, the finally
            // block deletes the raw block so it is not leaked; on success the block is kept
            // because created now owns it.
            try
            {
                if (null != allocated)
                {
                    created = Module1.akp(allocated);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            // The constructor argument is then written straight into the int at byte 64, replacing
            // whatever value akp left there.
            polyline = created;
            *(int*)((byte*)created + 64) = nShapeType;
        }

        private unsafe void ReleaseNative()
        {
            // The pointer is checked for null, so a second Dispose finds null and does nothing
            // instead of freeing the object twice. Module1.ako runs on the object before
            // Module1.delete frees its memory.
            global::CPolyLine* native = polyline;
            if (null != native)
            {
                Module1.ako(native);
                Module1.delete(native);
                polyline = null;
            }
        }

        public virtual unsafe double GetBounds(int index)
        {
            // Reads the double at byte 8 + index * 8, so index 0 reads byte 8 and index 3 reads
            // byte 32. Nothing checks index, so callers must keep it within the bounds block of
            // the native object.
            return *(double*)((byte*)polyline + index * 8 + 8);
        }

        public virtual unsafe int GetPointCount()
        {
            // Point count is the int at byte 52, right after the part count at byte 48.
            return *(int*)((byte*)polyline + 52);
        }

        public virtual unsafe int GetPartCount()
        {
            return *(int*)((byte*)polyline + 48);
        }

        /// <summary>
        /// Three-coordinate form for IPolyline. This type keeps no z, so z is set to 0 and x and y
        /// come from the two-coordinate GetPoint overload.
        /// </summary>
        public virtual void GetPoint(int index, ref double x, ref double y, ref double z)
        {
            z = 0;
            GetPoint(index, ref x, ref y);
        }

        /// <summary>
        /// z is dropped; only x and y reach the two-coordinate SetPoint overload.
        /// </summary>
        public virtual void SetPoint(int index, double x, double y, double z)
        {
            SetPoint(index, x, y);
        }

        /// <summary>
        /// z is ignored, and the result is whatever the two-coordinate AddPoint overload returns.
        /// </summary>
        public virtual int AddPoint(double x, double y, double z)
        {
            return AddPoint(x, y);
        }

        /// <summary>
        /// Releases the native object whatever the value of disposing, so explicit disposal and any
        /// other caller take the same path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            // After the native memory is freed, GC.SuppressFinalize tells the runtime not to run a
            // finalizer for this instance.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Static and not readonly, so one value, starting at 10000, is shared by every CPolyLine
        /// and can be changed by any code in the assembly.
        /// </summary>
        internal static int maxPoints = 10000;
    }

    /// <summary>
    /// Native-backed polyline with z values. Its layout differs from CPolyLine: 88 bytes, part
    /// count at byte 64, point count at 68 and shape type at 84. It is built by Module1.akl and
    /// torn down by Module1.akk.
    /// </summary>
    public class CPolyLineZ : IPolyline, System.IDisposable
    {
        public unsafe global::CPolyLineZ* polylineZ;

        public unsafe CPolyLineZ(int nShapeType)
        {
            global::CPolyLineZ* allocated = (global::CPolyLineZ*)Module1.@new(88u);
            bool constructed = false;
            global::CPolyLineZ* created;
            try
            {
                // As in CPolyLine, the raw block is deleted only if Module1.akl throws before
                // constructed is set.
                if (null != allocated)
                {
                    created = Module1.akl(allocated);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            polylineZ = created;
            *(int*)((byte*)created + 84) = nShapeType;
        }

        private unsafe void ReleaseNative()
        {
            // The null check makes repeated Dispose calls harmless. Module1.akk runs before the
            // memory is freed.
            global::CPolyLineZ* native = polylineZ;
            if (null != native)
            {
                Module1.akk(native);
                Module1.delete(native);
                polylineZ = null;
            }
        }

        public virtual unsafe double GetBounds(int index)
        {
            // Bounds use the same indexing as CPolyLine, the double at byte 8 + index * 8, with no
            // range check.
            return *(double*)((byte*)polylineZ + index * 8 + 8);
        }

        public virtual unsafe int GetPointCount()
        {
            return *(int*)((byte*)polylineZ + 68);
        }

        public virtual unsafe int GetPartCount()
        {
            return *(int*)((byte*)polylineZ + 64);
        }

        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    public partial class CPolyLineM : IPolyline, System.IDisposable
    {
        /// <summary>
        /// Measure polyline of 96 bytes, built by Module1.akh and torn down by Module1.akg. Its
        /// part count, point count and shape type sit at the same offsets, 48, 52 and 64, as in
        /// CPolyLine.
        /// </summary>
        public unsafe global::CPolyLineM* polylineM;

        public unsafe CPolyLineM(int nShapeType)
        {
            global::CPolyLineM* allocated = (global::CPolyLineM*)Module1.@new(96u);
            bool constructed = false;
            global::CPolyLineM* created;
            try
            {
                if (null != allocated)
                {
                    created = Module1.akh(allocated);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            polylineM = created;
            *(int*)((byte*)created + 64) = nShapeType;
        }

        private unsafe void ReleaseNative()
        {
            global::CPolyLineM* native = polylineM;
            if (null != native)
            {
                Module1.akg(native);
                Module1.delete(native);
                polylineM = null;
            }
        }

        public virtual unsafe double GetBounds(int index)
        {
            return *(double*)((byte*)polylineM + index * 8 + 8);
        }

        public virtual unsafe int GetPointCount()
        {
            return *(int*)((byte*)polylineM + 52);
        }

        public virtual unsafe int GetPartCount()
        {
            return *(int*)((byte*)polylineM + 48);
        }

        /// <summary>
        /// This type reports no z: z is set to 0 and x and y come from the two-coordinate GetPoint
        /// overload.
        /// </summary>
        public virtual void GetPoint(int index, ref double x, ref double y, ref double z)
        {
            z = 0;
            GetPoint(index, ref x, ref y);
        }

        /// <summary>
        /// z is dropped before the two-coordinate SetPoint overload is called.
        /// </summary>
        public virtual void SetPoint(int index, double x, double y, double z)
        {
            SetPoint(index, x, y);
        }

        /// <summary>
        /// z is ignored; the result comes from the two-coordinate AddPoint overload.
        /// </summary>
        public virtual int AddPoint(double x, double y, double z)
        {
            return AddPoint(x, y);
        }

        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Separate static from CPolyLine.maxPoints, so changing one leaves the other at its own
        /// value.
        /// </summary>
        internal static int maxPoints = 10000;
    }

    /// <summary>
    /// Native box of six doubles in 48 bytes, laid out MinX, MaxX, MinY, MaxY, MinZ, MaxZ at
    /// offsets 0 to 40 in steps of 8. The getters and setters below read and write it directly.
    /// </summary>
    public class ERectangle : System.IDisposable
    {
        private unsafe global::ERectangle* rectangle;

        /// <summary>
        /// Arguments come as per-axis min/max pairs (min X, max X, min Y, max Y, ...), not all
        /// minimums followed by all maximums, and Module1.akf receives them in that order.
        /// </summary>
        public unsafe ERectangle(double dMinX, double dMaxX, double dMinY, double dMaxY, double dMinZ, double dMaxZ)
        {
            global::ERectangle* allocated = (global::ERectangle*)Module1.@new(48u);
            bool constructed = false;
            global::ERectangle* created;
            try
            {
                if (null != allocated)
                {
                    created = Module1.akf(allocated, dMinX, dMaxX, dMinY, dMaxY, dMinZ, dMaxZ);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            rectangle = created;
        }

        /// <summary>
        /// Two-dimensional form that passes 0 for both Z limits. For example, (0, 10, 5, 20) gives
        /// X from 0 to 10, Y from 5 to 20 and Z from 0 to 0.
        /// </summary>
        public unsafe ERectangle(double dMinX, double dMaxX, double dMinY, double dMaxY)
        {
            global::ERectangle* allocated = (global::ERectangle*)Module1.@new(48u);
            bool constructed = false;
            global::ERectangle* created;
            try
            {
                if (null != allocated)
                {
                    created = Module1.akf(allocated, dMinX, dMaxX, dMinY, dMaxY, 0, 0);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            rectangle = created;
        }

        /// <summary>
        /// Calls the one-argument akf form, so the starting values are whatever that routine sets.
        /// </summary>
        public unsafe ERectangle()
        {
            global::ERectangle* allocated = (global::ERectangle*)Module1.@new(48u);
            bool constructed = false;
            global::ERectangle* created;
            try
            {
                if (null != allocated)
                {
                    created = Module1.akf(allocated);
                }
                else
                {
                    created = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(allocated);
                }
            }
            rectangle = created;
        }

        /// <summary>
        /// Unlike the polyline wrappers, no native teardown routine runs before Module1.delete. The
        /// null check again makes repeated Dispose calls do nothing.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            global::ERectangle* native = rectangle;
            if (null != native)
            {
                Module1.delete(native);
                rectangle = null;
            }
        }

        public unsafe double GetMinX()
        {
            // MinX is the first double in the block, at byte 0.
            return *(double*)rectangle;
        }

        public unsafe double GetMaxX()
        {
            return *(double*)((byte*)rectangle + 8);
        }

        public unsafe double GetMinY()
        {
            return *(double*)((byte*)rectangle + 16);
        }

        public unsafe double GetMaxY()
        {
            return *(double*)((byte*)rectangle + 24);
        }

        public unsafe double GetMinZ()
        {
            return *(double*)((byte*)rectangle + 32);
        }

        public unsafe double GetMaxZ()
        {
            return *(double*)((byte*)rectangle + 40);
        }

        /// <summary>
        /// Setters write straight into native memory and do not check that a minimum stays at or
        /// below its maximum.
        /// </summary>
        public unsafe void SetMinX(double d)
        {
            *(double*)rectangle = d;
        }

        public unsafe void SetMaxX(double d)
        {
            *(double*)((byte*)rectangle + 8) = d;
        }

        public unsafe void SetMinY(double d)
        {
            *(double*)((byte*)rectangle + 16) = d;
        }

        public unsafe void SetMaxY(double d)
        {
            *(double*)((byte*)rectangle + 24) = d;
        }

        public unsafe void SetMinZ(double d)
        {
            *(double*)((byte*)rectangle + 32) = d;
        }

        public unsafe void SetMaxZ(double d)
        {
            *(double*)((byte*)rectangle + 40) = d;
        }

        /// <summary>
        /// Hands out the raw pointer for native calls such as ShpFile.Create and SetExtent. This
        /// wrapper keeps ownership: after Dispose this returns null, and a pointer fetched earlier
        /// refers to freed memory.
        /// </summary>
        public unsafe global::ERectangle* GetWrappedObject()
        {
            return rectangle;
        }

        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Handle to a native shapefile. Each public method forwards to one Module1 routine with the
    /// pointer. Booleans cross the boundary marshalled as one-byte values.
    /// </summary>
    public class ShpFile : System.IDisposable
    {
        private unsafe global::ShpFile* shpfile;

        private unsafe void ReleaseNative()
        {
            // Module1.aiy runs before the memory is freed, and the null check keeps a second
            // Dispose from repeating either step.
            global::ShpFile* native = shpfile;
            if (null != native)
            {
                Module1.aiy(native);
                Module1.delete(native);
                shpfile = null;
            }
        }

        public unsafe string GetFilePath()
        {
            // Module1.akt receives the address of byte 84 inside the native handle and returns an
            // address. PtrToStringAuto reads a null-terminated string from it (UTF-16 on Windows)
            // and returns null if that address is zero.
            System.IntPtr path = new System.IntPtr(Module1.akt((ATL.cg*)((byte*)shpfile + 84)));
            return Marshal.PtrToStringAuto(path);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Open([MarshalAs(UnmanagedType.U1)] bool isReadOnly, [MarshalAs(UnmanagedType.U1)] bool shareWrite)
        {
            return Module1.akd(shpfile, isReadOnly, shareWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Open([MarshalAs(UnmanagedType.U1)] bool isReadOnly)
        {
            // Omitting shareWrite passes false.
            return Module1.akd(shpfile, isReadOnly, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Open()
        {
            // Parameterless form opens read-only without write sharing.
            return Module1.akd(shpfile, true, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetSharing([MarshalAs(UnmanagedType.U1)] bool shareWrite)
        {
            return Module1.akc(shpfile, shareWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsOpen()
        {
            return Module1.akb(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Close()
        {
            return Module1.aka(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CommitChanges()
        {
            return Module1.ajz(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Create(ShapefileTypeEnum type, ERectangle extent)
        {
            // Enums cross by numeric value, so ShapefileTypeEnum members must keep the native
            // enum's numbers. extent must not be null, because calling GetWrappedObject on it
            // would throw NullReferenceException.
            return Module1.ajy(shpfile, (global::ShapefileTypeEnum)type, extent.GetWrappedObject());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Create(ShapefileTypeEnum type)
        {
            // Passes a null extent pointer, leaving the extent to Module1.ajy.
            return Module1.ajy(shpfile, (global::ShapefileTypeEnum)type, (global::ERectangle*)null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DeleteFile()
        {
            return Module1.ajx(shpfile);
        }

        public unsafe int GetNumRecords()
        {
            return Module1.ajw(shpfile);
        }

        public unsafe EShapeTypeEnum GetShapeType()
        {
            // Plain cast of the native number, so a value with no matching member comes back as an
            // unnamed enum value rather than an error.
            return (EShapeTypeEnum)Module1.ajv(shpfile);
        }

        public unsafe ShapefileTypeEnum GetShapefileType()
        {
            return (ShapefileTypeEnum)Module1.aju(shpfile);
        }

        public unsafe int GetVersion()
        {
            return Module1.ajt(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetExtent(ERectangle extent, [MarshalAs(UnmanagedType.U1)] bool forceWrite)
        {
            // extent must not be null here either. forceWrite is passed to Module1.ajr unchanged.
            return Module1.ajr(shpfile, extent.GetWrappedObject(), forceWrite);
        }

        public unsafe int GetRecordLength(int recNum)
        {
            return Module1.ajq(shpfile, recNum);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool WriteRecord(int recNum, byte[] recordBuffer, int recordLength)
        {
            // A null buffer or a zero length returns false without calling native code.
            if (null != recordBuffer && 0 != recordLength)
            {
                // The bytes are copied into a block from Module1.akr, giving the native call
                // memory the garbage collector does not move. The loop copies recordLength bytes,
                // so 12 copies recordBuffer[0] through recordBuffer[11], and the array must hold
                // at least that many.
                byte* nativeBuffer = (byte*)Module1.akr((uint)recordLength);
                if (null == nativeBuffer)
                {
                    // A failed allocation also returns false, the same result a failed write
                    // gives.
                    return false;
                }

                for (int i = 0; i < recordLength; i++)
                {
                    nativeBuffer[i] = recordBuffer[i];
                }
                bool result = Module1.aji(shpfile, recNum, nativeBuffer, recordLength);
                // The block is freed with Module1.ala only after aji returns, and the saved result
                // is then returned.
                Module1.ala(nativeBuffer);
                return result;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool InsertRecord(byte[] recordBuffer, int recordLength)
        {
            // Same guard, copy, call and free sequence as WriteRecord, except that Module1.ajh
            // gets no record number.
            if (null != recordBuffer && 0 != recordLength)
            {
                byte* nativeBuffer = (byte*)Module1.akr((uint)recordLength);
                if (null == nativeBuffer)
                {
                    return false;
                }

                for (int i = 0; i < recordLength; i++)
                {
                    nativeBuffer[i] = recordBuffer[i];
                }
                bool result = Module1.ajh(shpfile, nativeBuffer, recordLength);
                Module1.ala(nativeBuffer);
                return result;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool DeleteRecord(int recNum)
        {
            return Module1.ajg(shpfile, recNum);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsRecordDeleted(int recNum)
        {
            return Module1.ajf(shpfile, recNum);
        }

        public unsafe void Flush()
        {
            Module1.aje(shpfile);
        }

        public unsafe double GetMaxMeasure()
        {
            return Module1.ajd(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetMaxMeasure(double measure, [MarshalAs(UnmanagedType.U1)] bool forceWrite)
        {
            // forceWrite is passed through as given; the one-argument overload below passes false.
            return Module1.ajc(shpfile, measure, forceWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetMaxMeasure(double measure)
        {
            return Module1.ajc(shpfile, measure, false);
        }

        public unsafe double GetMinMeasure()
        {
            return Module1.ajb(shpfile);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetMinMeasure(double measure, [MarshalAs(UnmanagedType.U1)] bool forceWrite)
        {
            // Mirrors SetMaxMeasure: forceWrite goes straight to Module1.aja, and the one-argument
            // overload passes false.
            return Module1.aja(shpfile, measure, forceWrite);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetMinMeasure(double measure)
        {
            return Module1.aja(shpfile, measure, false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsEditable()
        {
            return Module1.aiz(shpfile);
        }

        /// <summary>
        /// disposing is not consulted; the native handle is released on every call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseNative();
        }

        public void Dispose()
        {
            // Suppresses finalization once ReleaseNative has freed the native handle.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
