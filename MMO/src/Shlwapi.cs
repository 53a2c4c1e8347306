using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace MMO
{
	/// <summary>
	/// Shlwapi API
	/// </summary>
	internal class Shlwapi
	{
		/// <summary>
		/// Method for querying istring-type file association data in the registry via a file extension key
		/// </summary>
		/// <param name="flags">Flags that can be used to modify the search of the registry and the data search.</param>
		/// <param name="str">
		/// An enumerated value indicating the item of information to be returned from the file's registry key. 
		/// It can accept any element of the ASSOCSTR enum except for ASSOCSTR_MAX.
		/// </param>
		/// <param name="pszAssoc">
		/// For ANSI, a pointer to a null-terminated string containing the file class, a GUID, or the file name and extension associated with the file class. 
		/// This can include the "." extension.
		/// For Unicode, this must be NULL.
		/// </param>
		/// <param name="pszExtra">
		/// For ANSI, a pointer to a null-terminated string containing extra information used by ASSOCF flags; otherwise, it is set to NULL.
		/// For Unicode, is not used and it must be set to NULL.
		/// </param>
		/// <param name="pszOut">
		/// A pointer to a buffer of type TCHAR that, when the function returns successfully, contains the requested information.
		/// If this is NULL, pcchOutis set to the required number of characters, including the terminating null character.
		/// </param>
		/// <param name="pcchOut">
		/// For ANSI, a pointer to a DWORD containing the number of bytes in the pszOut buffer.
		/// If the function returns S_FALSE, pcchOut is set to the number of characters actually copied into the buffer, then including the terminating null character.
		/// If the function returns S_OK, the value remains unchanged.
		/// If the pszOut parameter is NULL, pcchOut is set to the required number of bytes in the pszOut buffer, including the terminating null character.
		/// For Unicode, a pointer to a DWORD containing the number of characters in the pszOut buffer.
		/// </param>
		/// <returns>S_OK if successful, an error code otherwise.</returns>
		[DllImport("Shlwapi.dll", CharSet=CharSet.Auto, SetLastError=true)]  
		public static extern uint AssocQueryString(
			ASSOCF flags,  
			ASSOCSTR str,  
			string pszAssoc,  
			string pszExtra,  
			[Out] StringBuilder pszOut,
			[In][Out] ref uint pcchOut 
			);
	}

	/// <summary>
	/// AssocQueryString search flags.
	/// </summary>
	[Flags]
	internal enum ASSOCF : uint
	{
		VERIFY = 0x40,
		INIT_IGNOREUNKNOWN = 0x400
	}

	/// <summary>
	/// AssocQueryString items.
	/// </summary>
	internal enum ASSOCSTR
	{
		EXECUTABLE = 2,
		FRIENDLYAPPNAME = 4
	}
}
