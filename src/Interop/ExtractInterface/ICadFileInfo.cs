/*
 * Declares a COM interface, matched by its type identifier and GUID. Its single late-bound method
 * sends a file name as a BSTR and returns the VARIANT result as an object. The runtime supplies
 * the call through COM, so there is no managed body.
 */
namespace Interop.ExtractInterface
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CompilerGenerated, TypeIdentifier("adfdb1e6-e9d8-3f92-92df-74d05f787be6", "Interop.ExtractInterface.ICadFileInfo")]
    [ComImport, Guid("EB76F4F1-7E89-4B11-B3A8-8F5BF582AA55")]
    public interface ICadFileInfo
    {
        [DispId(0x13)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object GetFileCrc([In, MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
