/*
 * Declares Excel's application COM interface by its GUID, exposing only the Visible property, read
 * and written through dispatch ID 0x22e.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), TypeIdentifier, DefaultMember("_Default")]
    public interface _Application
    {
        bool Visible { [DispId(0x22e), LCIDConversion(0)]  get; [DispId(0x22e), LCIDConversion(0)] [param: In] set; }
    }
}
