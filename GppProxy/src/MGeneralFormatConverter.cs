/*
 * Wraps a native format converter. The caller sets source and target formats with MRawDataType
 * values, picks satellite systems by letter and registers input/output file pairs. StartAsync then
 * runs Gpp.MFormatConverterThreadProc on a new highest-priority thread, which writes the
 * completion code back. Progress and the file names of each slot can be read through
 * GetTotalProgress and GetAtInputOutput. Dispose frees the native object.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GppProxy
{
    /// <summary>
    /// Owns a native converter created with engine type code 10, which matches
    /// GPP_OBJECT_FORMAT_CONVERTOR. The completion code is -1 until the conversion thread ends, then
    /// 0 on success.
    /// </summary>
    public class MGeneralFormatConverter : IDisposable
    {
        private unsafe GeneralFormatConverter* converter;
        private int completCode;

        internal unsafe GeneralFormatConverter* GetWrappedObject()
        {
            return converter;
        }

        internal void SetCompletCode(int code)
        {
            completCode = code;
        }

        public unsafe MGeneralFormatConverter()
        {
            converter = (GeneralFormatConverter*)GppEngine.GppCreateObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_FORMAT_CONVERTOR);
            completCode = -1;
        }

        public int GetCompletCode()
        {
            return completCode;
        }

        public unsafe void SetFromFileType(MRawDataType type)
        {
            NativeMethods.ConverterSetFromFileType(converter, (int)type);
        }

        public unsafe void SetToFileType(MRawDataType type)
        {
            NativeMethods.ConverterSetToFileType(converter, (int)type);
        }

        /// <summary>
        /// Adds each slot that has an input; an empty output lets the converter name it.
        /// </summary>
        public void AddInputOutputAll(string[] fromFiles, string[] toFiles)
        {
            // toFiles is read at the same index i, so it must be at least as long as fromFiles. A
            // null or empty input skips that index, and the matching toFiles entry is ignored.
            for (int i = 0; i < fromFiles.Length; i++)
            {
                if (!string.IsNullOrEmpty(fromFiles[i]))
                {
                    AddInputOutput(fromFiles[i], toFiles[i]);
                }
            }
        }

        public unsafe void AddInputOutput(string fromFile, string toFile)
        {
            // Both ANSI buffers are released after the native call; resources declared in one
            // using statement are disposed in reverse order.
            using (StringToAnsiPtr from = new StringToAnsiPtr(fromFile), to = new StringToAnsiPtr(toFile))
            {
                NativeMethods.ConverterAddInputOutput(converter, from, to);
            }
        }

        public unsafe void SetUseGPS([MarshalAs(UnmanagedType.U1)] bool use)
        {
            // SetUseGPS passes 'G', SetUseGLN passes 'R' and SetUseSBAS passes 'S'. 'R' and 'S'
            // are the same characters that IsGLN and IsWASS look for in a header's system list.
            NativeMethods.ConverterSetUseSystem(converter, (sbyte)'G', use);
        }

        public unsafe void SetUseGLN([MarshalAs(UnmanagedType.U1)] bool use)
        {
            NativeMethods.ConverterSetUseSystem(converter, (sbyte)'R', use);
        }

        public unsafe void SetUseSBAS([MarshalAs(UnmanagedType.U1)] bool use)
        {
            NativeMethods.ConverterSetUseSystem(converter, (sbyte)'S', use);
        }

        /// <summary>
        /// Percentage of the inputs converted.
        /// </summary>
        public unsafe double GetTotalProgress()
        {
            return NativeMethods.ConverterGetTotalProgress(converter);
        }

        /// <summary>
        /// The input and output names of a slot; after a conversion the output is the name the
        /// converter chose.
        /// </summary>
        public unsafe void GetAtInputOutput(int index, out string fromFile, out string toFile)
        {
            // Marshal.PtrToStringAnsi copies each native string into a managed one and gives null
            // for a null pointer.
            fromFile = Marshal.PtrToStringAnsi((IntPtr)NativeMethods.ConverterGetInput(converter, index));
            toFile = Marshal.PtrToStringAnsi((IntPtr)NativeMethods.ConverterGetOutput(converter, index));
        }

        private unsafe void DeleteObject()
        {
            GeneralFormatConverter* conv = converter;
            if (conv != null)
            {
                GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_FORMAT_CONVERTOR, conv);
                converter = null;
            }
        }

        private unsafe void FinalizeObject()
        {
            GeneralFormatConverter* conv = converter;
            if (conv != null)
            {
                GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_FORMAT_CONVERTOR, conv);
                converter = null;
            }
        }

        /// <summary>
        /// completCode is not reset here. After a finished run it keeps that run's code until the
        /// new thread writes a fresh one.
        /// </summary>
        public void StartAsync()
        {
            Thread thread = new Thread(new ParameterizedThreadStart(Gpp.MFormatConverterThreadProc));
            thread.Priority = ThreadPriority.Highest;
            thread.Start(this);
        }

        /// <summary>
        /// Both branches delete with the FORMAT_CONVERTOR code and null the pointer, so a second
        /// Dispose does nothing.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                GeneralFormatConverter* conv = converter;
                if (conv != null)
                {
                    GppEngine.GppDeleteObject((int)MGPP_OBJECT_TYPE.GPP_OBJECT_FORMAT_CONVERTOR, conv);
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
