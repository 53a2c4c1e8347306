/*
 * Wraps a native dBASE table object behind a managed class that owns one raw pointer to it. The
 * constructor allocates and constructs that object, and each public method forwards to a Module1
 * function with the pointer, casting enum arguments and results between the managed and native
 * enum types by numeric value. Dispose destructs and frees the object, then clears the pointer so
 * that a repeated Dispose does nothing. DateRec separately owns a pointer to a native date record,
 * reads and writes its year, month and day as UTF-16 characters, and lends that pointer to
 * SetFieldDate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace ShpDbfProxy
{
	public class DBase : IDisposable
	{
		public enum Constants
		{
			c_dBaseMaxFieldWidth = 32
		}

		/// <summary>
		/// GetErrorCode casts the native code straight into this enum, so members match native
		/// values by position from zero, with eErrorNone being 0; inserting or reordering members
		/// changes what each native code means.
		/// </summary>
		public enum ErrorCode
		{
			eErrorNone,
			eErrorUnknown,
			eErrorGeneral,
			eErrorFileNotFound,
			eErrorCreationFailed,
			eErrorAccessViolation,
			eErrorInvalidFieldName,
			eErrorInvalidFieldNumber,
			eErrorRecordOutOfRange,
			eErrorLockViolation,
			eErrorUniqueKeyViolation,
			eErrorEndOfFile,
			eErrorBeginningOfFile,
			eErrorIndexOutOfDate,
			eErrorRecordNotFound,
			eErrorWriteError,
			eErrorNotSupported,
			eErrorConversionError,
			eErrorTruncation
		}

		/// <summary>
		/// GetFieldType casts the native value into this enum by number, so a native value that
		/// matches none of these members still casts and comes back as an unnamed DataType.
		/// </summary>
		public enum DataType
		{
			eCharType = 67,
			eDateType = 68,
			eFloatType = 70,
			eLogicalType = 76,
			eMemoType = 77,
			eNumericType = 78
		}

		/// <summary>
		/// The properties read the native record as three adjacent UTF-16 fields: the year at byte
		/// 0, the month at byte 8 and the day at byte 12.
		/// </summary>
		public class DateRec : IDisposable
		{
			/// <summary>
			/// Native date record owned by this object; it is null once freed.
			/// </summary>
			private unsafe global::DBase.DateRec* date;

			private void Destroy()
			{
				DestroyNative();
			}

			/// <summary>
			/// Frees the record and clears the pointer, so later calls see null and do nothing.
			/// </summary>
			private unsafe void DestroyNative()
			{
				global::DBase.DateRec* native = date;
				if (native != null)
				{
					Module1.delete(native);
					date = null;
				}
			}

			public unsafe char[] year
			{
				get
				{
					// Copies four chars, which is 8 bytes at two bytes each, from offset 0; the
					// setter copies value[0..4), so a shorter array makes Marshal.Copy throw and
					// extra elements are ignored.
					char[] array = new char[4];
					IntPtr source = new IntPtr(date);
					Marshal.Copy(source, array, 0, 4);
					return array;
				}
				set
				{
					IntPtr destination = new IntPtr(date);
					Marshal.Copy(value, 0, destination, 4);
				}
			}

			public unsafe char[] month
			{
				get
				{
					char[] array = new char[2];
					// The month starts at byte 8, right after the year's 4 chars, and its 2 chars
					// span bytes 8 to 11.
					IntPtr source = new IntPtr((byte*)date + 8);
					Marshal.Copy(source, array, 0, 2);
					return array;
				}
				set
				{
					IntPtr destination = new IntPtr((byte*)date + 8);
					Marshal.Copy(value, 0, destination, 2);
				}
			}

			public unsafe char[] day
			{
				get
				{
					char[] array = new char[2];
					// The day starts at byte 12, right after the month, and spans bytes 12 to 15.
					IntPtr source = new IntPtr((byte*)date + 12);
					Marshal.Copy(source, array, 0, 2);
					return array;
				}
				set
				{
					IntPtr destination = new IntPtr((byte*)date + 12);
					Marshal.Copy(value, 0, destination, 2);
				}
			}

			/// <summary>
			/// Returns the raw pointer without handing over ownership; the pointer dangles once
			/// this DateRec is disposed.
			/// </summary>
			public unsafe global::DBase.DateRec* GetWrappedObject()
			{
				return date;
			}

			/// <summary>
			/// The disposing flag is not consulted: both paths free the native record.
			/// </summary>
			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				DestroyNative();
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Native table object passed to every Module1 call; it is null after Dispose, or when the
		/// allocation returned null.
		/// </summary>
		private unsafe global::DBase* @base;

		public unsafe DBase()
		{
			// Memory is allocated raw and then constructed in place. If construction throws,
			// constructed stays false and the finally block frees the memory. A null allocation
			// leaves @base null.
			global::DBase* allocated = (global::DBase*)Module1.@new(116u);
			bool constructed = false;
			global::DBase* created;
			try
			{
				if (allocated != null)
				{
					created = Module1.DBase_Construct(allocated);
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
			// Assigned only after construction finished, so @base never points at raw,
			// unconstructed memory.
			@base = created;
		}

		private void Destroy()
		{
			DestroyNative();
		}

		/// <summary>
		/// Runs the native destructor before freeing the memory, which mirrors the constructor's
		/// allocate-then-construct order, and nulls the pointer so this runs once.
		/// </summary>
		private unsafe void DestroyNative()
		{
			global::DBase* native = @base;
			if (native != null)
			{
				Module1.DBase_Destruct(native);
				Module1.delete(native);
				@base = null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsOpen()
		{
			return Module1.DBase_IsOpen(@base);
		}

		public unsafe void Close()
		{
			Module1.DBase_Close(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Exists()
		{
			return Module1.DBase_Exists(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Open([MarshalAs(UnmanagedType.U1)] bool isReadOnly, [MarshalAs(UnmanagedType.U1)] bool shareWrite, ECodePageEnum codePage)
		{
			// The managed code page is cast by number to the native enum, so the two enums must
			// keep the same values.
			return Module1.DBase_Open(@base, isReadOnly, shareWrite, (global::ECodePageEnum)codePage);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Open([MarshalAs(UnmanagedType.U1)] bool isReadOnly, [MarshalAs(UnmanagedType.U1)] bool shareWrite)
		{
			// The shorter Open overloads fill omitted arguments with shareWrite false and
			// DefaultCodePage (0).
			return Module1.DBase_Open(@base, isReadOnly, shareWrite, (global::ECodePageEnum)ECodePageEnum.DefaultCodePage);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Open([MarshalAs(UnmanagedType.U1)] bool isReadOnly)
		{
			return Module1.DBase_Open(@base, isReadOnly, false, (global::ECodePageEnum)ECodePageEnum.DefaultCodePage);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Open()
		{
			// Opens read-only, without shared write, in DefaultCodePage.
			return Module1.DBase_Open(@base, true, false, (global::ECodePageEnum)ECodePageEnum.DefaultCodePage);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFileMode([MarshalAs(UnmanagedType.U1)] bool isReadOnly, [MarshalAs(UnmanagedType.U1)] bool shareWrite)
		{
			return Module1.DBase_SetFileMode(@base, isReadOnly, shareWrite);
		}

		public unsafe int GetNumRecords()
		{
			return Module1.DBase_GetNumRecords(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Create(ECodePageEnum codePage)
		{
			return Module1.DBase_Create(@base, (global::ECodePageEnum)codePage);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Create()
		{
			// Same as Create(DefaultCodePage), where DefaultCodePage is 0.
			return Module1.DBase_Create(@base, (global::ECodePageEnum)ECodePageEnum.DefaultCodePage);
		}

		public unsafe string GetFilePath()
		{
			// Takes the character buffer of the native path string and copies it, up to its
			// terminating null, into a new managed string; PtrToStringAuto reads it as Unicode on
			// Windows.
			IntPtr path = new IntPtr((void*)Module1.CString_GetString((ATL.CString*)Module1.DBase_GetFilePath(@base)));
			return Marshal.PtrToStringAuto(path);
		}

		/// <summary>
		/// Static, so it maps a numeric ANSI code page through the native function without a
		/// constructed DBase.
		/// </summary>
		public static ECodePageEnum FromAnsiCodePage(int ansiCodePage)
		{
			return (ECodePageEnum)Module1.DBase_FromAnsiCodePage(ansiCodePage);
		}

		public unsafe ECodePageEnum GetCodePage()
		{
			return (ECodePageEnum)Module1.DBase_GetCodePage(@base);
		}

		public unsafe void SetCodePage(ECodePageEnum codePage)
		{
			Module1.DBase_SetCodePage(@base, (global::ECodePageEnum)codePage);
		}

		public unsafe int GetNumFields()
		{
			return Module1.DBase_GetNumFields(@base);
		}

		public unsafe DataType GetFieldType(int fieldNumber)
		{
			return (DataType)Module1.DBase_GetFieldType(@base, fieldNumber);
		}

		public unsafe int GetFieldWidth(int fieldNumber)
		{
			return Module1.DBase_GetFieldWidth(@base, fieldNumber);
		}

		public unsafe int GetFieldDecimals(int fieldNumber)
		{
			return Module1.DBase_GetFieldDecimals(@base, fieldNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool MoveTo(int recordNumber)
		{
			return Module1.DBase_MoveTo(@base, recordNumber);
		}

		/// <summary>
		/// Field getters and setters take only a field number; the record they act on is not passed
		/// here but is held on the native side.
		/// </summary>
		public unsafe double GetFieldDouble(int fieldNumber)
		{
			return Module1.DBase_GetFieldDouble(@base, fieldNumber);
		}

		public unsafe int GetFieldInteger(int fieldNumber)
		{
			return Module1.DBase_GetFieldInteger(@base, fieldNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetFieldLogical(int fieldNumber)
		{
			return Module1.DBase_GetFieldLogical(@base, fieldNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool AddRecord()
		{
			return Module1.DBase_AddRecord(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFieldDouble(int fieldNumber, double value)
		{
			return Module1.DBase_SetFieldDouble(@base, fieldNumber, value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFieldInteger(int fieldNumber, int value)
		{
			return Module1.DBase_SetFieldInteger(@base, fieldNumber, value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFieldLogical(int fieldNumber, [MarshalAs(UnmanagedType.U1)] bool value)
		{
			return Module1.DBase_SetFieldLogical(@base, fieldNumber, value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFieldDate(int fieldNumber, DateRec value)
		{
			// A null value throws NullReferenceException here, and a disposed DateRec passes a
			// null pointer to the native call.
			return Module1.DBase_SetFieldDate(@base, fieldNumber, value.GetWrappedObject());
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool SetFieldNull(int fieldNumber)
		{
			return Module1.DBase_SetFieldNull(@base, fieldNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool DeleteRecord(int recordNumber)
		{
			return Module1.DBase_DeleteRecord(@base, recordNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CopyRecordBuffer(int fromRecordNumber, int toRecordNumber)
		{
			return Module1.DBase_CopyRecordBuffer(@base, fromRecordNumber, toRecordNumber);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool Flush()
		{
			return Module1.DBase_Flush(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CommitChanges()
		{
			return Module1.DBase_CommitChanges(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool WriteRecord()
		{
			return Module1.DBase_WriteRecord(@base);
		}

		public unsafe ErrorCode GetErrorCode()
		{
			return (ErrorCode)Module1.DBase_GetErrorCode(@base);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsEditable()
		{
			return Module1.DBase_IsEditable(@base);
		}

		/// <summary>
		/// The disposing flag is ignored: both the explicit and the flagged path destroy the native
		/// object.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			DestroyNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
