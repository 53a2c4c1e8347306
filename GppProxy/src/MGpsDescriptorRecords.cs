/*
 * Reads a native header record through raw pointer arithmetic at fixed byte offsets, without
 * copying it. It exposes X, Y and Z doubles, the list of satellite-system characters, per-system
 * measurement codes built from three parallel character tables, and a bitmask showing which record
 * kinds are present. Every read goes straight to native memory. The pointer from
 * MGpsRawFile.Header must therefore still be alive, and the offsets must match the engine's struct
 * layout.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace GppProxy
{
    public class MGpsDescriptorRecords
    {
        /// <summary>
        /// Byte offsets from the start of the native record. X, Y and Z are three consecutive
        /// 8-byte doubles.
        /// </summary>
        private const int XOffset = 792;
        private const int YOffset = 800;
        private const int ZOffset = 808;
        /// <summary>
        /// The system count is a 4-byte int. One character per system starts at SystemOffset, and
        /// NumMeasOffset holds one 4-byte count per system.
        /// </summary>
        private const int NumSystemsOffset = 5620;
        private const int SystemOffset = 5624;
        private const int NumMeasOffset = 5632;
        /// <summary>
        /// Each measurement table has a 256-byte row per system. The tables start 1536 bytes apart,
        /// which equals six such rows.
        /// </summary>
        private const int MeasTypeOffset = 5656;
        private const int MeasBandOffset = 7192;
        private const int MeasAttributeOffset = 8728;
        private const int FieldsOffset = 208960;

        private unsafe GpsDescriptorRecords* descriptor;

        internal unsafe MGpsDescriptorRecords(GpsDescriptorRecords* descriptor)
        {
            this.descriptor = descriptor;
        }

        private MGpsDescriptorRecords()
        {
        }

        internal unsafe GpsDescriptorRecords* GetWrappedObject()
        {
            return descriptor;
        }

        public unsafe double X
        {
            get
            {
                return *(double*)((byte*)descriptor + XOffset);
            }
        }

        public unsafe double Y
        {
            get
            {
                return *(double*)((byte*)descriptor + YOffset);
            }
        }

        public unsafe double Z
        {
            get
            {
                return *(double*)((byte*)descriptor + ZOffset);
            }
        }

        public unsafe bool IsGLN
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Scans only the first NumSystems characters; 0x52 is the character code of 'R'.
                // With zero systems the loop does not run and the result is false.
                sbyte* systems = (sbyte*)((byte*)descriptor + SystemOffset);
                int systemCount = *(int*)((byte*)descriptor + NumSystemsOffset);
                for (int charIndex = 0; charIndex < systemCount; charIndex++)
                {
                    if (systems[charIndex] == 0x52)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public unsafe bool IsWASS
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                sbyte* systems = (sbyte*)((byte*)descriptor + SystemOffset);
                int systemCount = *(int*)((byte*)descriptor + NumSystemsOffset);
                for (int charIndex = 0; charIndex < systemCount; charIndex++)
                {
                    // 0x53 is the character code of 'S'; the scan works the same way as in IsGLN.
                    if (systems[charIndex] == 0x53)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public unsafe StringBuilder Measurements
        {
            get
            {
                StringBuilder builder = new StringBuilder();

                // The system count is re-read from native memory on every pass.
                for (int i = 0; i < *(int*)((byte*)descriptor + NumSystemsOffset); i++)
                {
                    // The separator goes before every system except the first. For example,
                    // systems 'G' then 'R' produce text of the form "G ... / R ...".
                    if (builder.Length > 0)
                    {
                        builder.Append(" / ");
                    }
                    builder.Append((char)*((sbyte*)descriptor + SystemOffset + i), 1);

                    // The measurement count for system i is the int at 5632 + i*4, so system 2
                    // reads offset 5640.
                    for (int j = 0; j < *(int*)((byte*)descriptor + NumMeasOffset + i * 4); j++)
                    {
                        // Row i starts i*256 bytes into each table and j selects the measurement.
                        // Adding MeasTypeOffset gives the same byte that get_MeasType(i, j) reads.
                        sbyte* measure = (sbyte*)descriptor + i * 256 + j;
                        sbyte sb = *(measure + MeasTypeOffset);
                        // Only type characters 'L' (0x4c) or 'E' (0x45) are listed. Each adds a
                        // space and then the type, band and attribute characters from the same row
                        // and column of the three tables.
                        if (sb == 0x4c || sb == 0x45)
                        {
                            builder.Append(" ");
                            builder.Append((char)*(measure + MeasTypeOffset), 1);
                            builder.Append((char)*(measure + MeasBandOffset), 1);
                            builder.Append((char)*(measure + MeasAttributeOffset), 1);
                        }
                    }
                }
                return builder;
            }
        }

        public unsafe int NumSystems
        {
            get
            {
                return *(int*)((byte*)descriptor + NumSystemsOffset);
            }
        }

        [SpecialName]
        public unsafe sbyte get_System(int i)
        {
            // Valid for i from 0 to NumSystems - 1.
            return *((sbyte*)descriptor + SystemOffset + i);
        }

        [SpecialName]
        public unsafe int get_NumMeas(int i)
        {
            return *(int*)((byte*)descriptor + NumMeasOffset + i * 4);
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U2)]
        public unsafe char get_MeasType(int i, int j)
        {
            // Reads the byte at descriptor + i*256 + j + 5656. For example, i = 1 and j = 2 reads
            // offset 5914.
            return (char)*((sbyte*)descriptor + i * 256 + j + MeasTypeOffset);
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.U2)]
        public unsafe char get_MeasBand(int i, int j)
        {
            return (char)*((sbyte*)descriptor + i * 256 + j + MeasBandOffset);
        }

        /// <summary>
        /// Exposed under the indexer name MeasAttribute and reads the third table, addressed the
        /// same way as get_MeasType.
        /// </summary>
        [IndexerName("MeasAttribute")]
        public unsafe char this[int i, int j]
        {
            [return: MarshalAs(UnmanagedType.U2)]
            get
            {
                return (char)*((sbyte*)descriptor + i * 256 + j + MeasAttributeOffset);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ExistDataForField(MGpsDescriptorFields index)
        {
            // ANDs the bitmask at FieldsOffset with the flag. Passing combined flags returns true
            // when any one is set; for example, TOW_RECORD | ANT_RECORD (5) is true if bit value 1
            // or bit value 4 is present.
            return ((*(int*)((byte*)descriptor + FieldsOffset) & (int)index) != 0);
        }

    }

}
