/*
 * Declares COM interfaces and event delegates for a report engine, each marked so the runtime
 * matches it by identity to the same type in the COM library. A report object leads to its printer
 * and its detail grid, the grid to its recordset, and the recordset to a field collection whose
 * entries carry names and variant values. Each member carries the dispatch ID it has in the
 * library's type information.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace gregn6Lib
{
	/// <summary>
	/// TypeIdentifier with this GUID lets the runtime treat this interface as equivalent to any
	/// other declaration bearing the same GUID, so objects from the COM library can be cast to it.
	/// </summary>
	[ComImport]
	[Guid("CB11F828-A97B-4BC3-9B7A-9D2DDEB1C229")]
	[TypeIdentifier]
	public interface IGRDetailGrid : IGRObject
	{
		[DispId(5)]
		IGRRecordset Recordset
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
	[ComImport]
	[Guid("04CEA260-DD00-4954-A81F-F0A201343CB9")]
	[TypeIdentifier]
	public interface IGRField : IGRObject
	{
		/// <summary>
		/// Strings cross as COM BSTRs, which the marshaler allocates and frees on each call.
		/// </summary>
		[DispId(1)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
		/// <summary>
		/// MarshalAs Struct passes the value as a VARIANT, so any COM-compatible type can be read
		/// or written, and null goes across as VT_EMPTY.
		/// </summary>
		[DispId(10)]
		object Value
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
		[DispId(24)]
		string RunningDBField
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(24)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
	[ComImport]
	[DefaultMember("Item")]
	[Guid("F00CE27D-D1E3-4EF6-9877-BF3233EBF551")]
	[TypeIdentifier]
	public interface IGRFields : System.Collections.IEnumerable
	{
		/// <summary>
		/// Dispatch ID -4 is DISPID_NEWENUM, and the custom marshaler wraps the returned
		/// IEnumVARIANT as an IEnumerator, which lets foreach walk the fields.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new System.Collections.IEnumerator GetEnumerator();
		[DispId(1)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}
	}
	[ComImport]
	[Guid("17B23325-7316-4098-9FE3-B5A1C24DB296")]
	[TypeIdentifier]
	public interface IGRPrinter
	{
		[DispId(21)]
		string PrinterName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(21)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(21)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
	[ComImport]
	[Guid("93CD76F7-5439-437F-8FA5-A650F2CA773C")]
	[TypeIdentifier]
	public interface IGRRecordset : IGRObject
	{
		[DispId(1)]
		IGRFields Fields
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(30)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Append();
		[DispId(33)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Post();
	}
	[ComImport]
	[Guid("4FA44042-1421-46DE-9ACA-A44753FF06C6")]
	[TypeIdentifier]
	public interface IGridppReport : IGRObject
	{
		[DispId(5)]
		IGRDetailGrid DetailGrid
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(13)]
		IGRPrinter Printer
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(13)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		/// <summary>
		/// With no MarshalAs, a bool on a COM interface crosses as a VARIANT_BOOL.
		/// </summary>
		[DispId(250)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Print([In] bool ShowPrintDialog);
		[DispId(270)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LoadFromFile([In]  [MarshalAs(UnmanagedType.BStr)] string FileName);
		[DispId(301)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Register([In]  [MarshalAs(UnmanagedType.BStr)] string SerialNo);
	}
	/// <summary>
	/// These delegates are identified by the library's scope GUID and their full name rather than
	/// by a GUID of their own, and they take no arguments.
	/// </summary>
	[TypeIdentifier("4018f953-1bfe-441e-8a04-dc8ba1ff060e", "gregn6Lib._IGridppReportEvents_BeforePostRecordEventHandler")]
	public delegate void _IGridppReportEvents_BeforePostRecordEventHandler();
	[TypeIdentifier("4018f953-1bfe-441e-8a04-dc8ba1ff060e", "gregn6Lib._IGridppReportEvents_FetchRecordEventHandler")]
	public delegate void _IGridppReportEvents_FetchRecordEventHandler();
}
