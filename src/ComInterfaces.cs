/*
 * Declares three IUnknown-based COM interfaces through which managed code calls native objects;
 * ComImport means the runtime only wraps objects handed over by native code and never creates
 * these types itself. Each method's position must match the native vtable, so reordering or
 * removing members would shift every later call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("988934A4-064B-11D3-BB80-00104B35E7F9")]
internal interface IDownloadManager
{
	/// <summary>
	/// PreserveSig returns the raw HRESULT as IntPtr instead of throwing; headers and redirect are
	/// marshalled as UTF-16 strings.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr Download(IMoniker moniker, IBindCtx bindContext, uint bindVerb, int bindFlags, IntPtr bindInfo, [MarshalAs(UnmanagedType.LPWStr)] string headers, [MarshalAs(UnmanagedType.LPWStr)] string redirect, uint codePage);
}

[ComImport]
[Guid("79eac9c0-baf9-11ce-8c82-00aa004ba90b")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IBinding
{
	/// <summary>
	/// Only Abort keeps its HRESULT; failing HRESULTs from the other methods become exceptions in
	/// the interop layer.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr Abort();

	void Suspend();

	void Resume();

	void SetPriority(int priority);

	void GetPriority(out int priority);

	void GetBindResult(out Guid protocol, out uint result, [MarshalAs(UnmanagedType.LPWStr)] out string resultText, ref uint reserved);
}

[ComImport]
[Guid("0000000c-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IStream
{
	[MethodImpl(MethodImplOptions.PreserveSig)]
	IntPtr Read([Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, int count, IntPtr bytesRead);

	void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] buffer, int count, IntPtr bytesWritten);

	void Seek(long offset, int origin, IntPtr newPosition);

	void SetSize(long newSize);

	void CopyTo(System.Runtime.InteropServices.ComTypes.IStream target, long count, IntPtr bytesRead, IntPtr bytesWritten);

	void Commit(int commitFlags);

	void Revert();

	void LockRegion(long offset, long count, int lockType);

	void UnlockRegion(long offset, long count, int lockType);

	void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG statistics, int statFlags);

	void Clone(out System.Runtime.InteropServices.ComTypes.IStream clone);
}
