/*
 * Resets the process floating-point control word through the C runtime's _controlfp, using one
 * fixed set of rounding, precision and exception-mask bits.
 */
using System.Runtime.InteropServices;

namespace IXVELIO.WPF.WinForms
{
	public class HostingIssue
	{
		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _controlfp(int newControl, int mask);
		const int _RC_NEAR = 0;
		const int _PC_53 = 65536;
		const int _EM_INVALID = 16;
		const int _EM_UNDERFLOW = 2;
		const int _EM_ZERODIVIDE = 8;
		const int _EM_OVERFLOW = 4;
		const int _EM_INEXACT = 1;
		const int _EM_DENORMAL = 524288;
		/// <summary>
		/// The sum is 0x9001F: round to nearest, 53-bit precision, and the invalid, zero-divide,
		/// overflow, underflow, inexact and denormal bits set. Setting those bits masks the
		/// matching exceptions.
		/// </summary>
		const int _CW_DEFAULT = (_RC_NEAR + _PC_53 + _EM_INVALID + _EM_ZERODIVIDE + _EM_OVERFLOW + _EM_UNDERFLOW + _EM_INEXACT + _EM_DENORMAL);

		/// <summary>
		/// The mask 0xfffff covers every bit of _CW_DEFAULT, so all of these fields are overwritten
		/// in one call. The control word returned by the call is discarded.
		/// </summary>
		public static void FixedMissRenderingUnit()
		{
			// Hardware Rendering Issue
			// https://docs.microsoft.com/en-us/dotnet/framework/wpf/graphics-multimedia/miss-rendering-unit-causes-hardware-rendering-issue?redirectedfrom=MSDN
			// https://stackoverflow.com/questions/809808/directx-monitor-stops-synchronising-to-refresh-rate-after-a-while
			// c++ - --- [BEST ANSWER] https://stackoverflow.com/questions/5219788/when-working-with-managed-and-unmanaged-code-in-windows-forms-why-does-it-resta
			// windows - C# - WindowsFormsHost->MediaElement bug? Redirected here for interop.windowsformshost | Microsoft Community https://answers.microsoft.com/en-us/ie/forum/all/c-windowsformshost-mediaelement-bug-redirected-here/d117f324-2168-4b2b-9e14-e93aa20b52a7

			_controlfp(_CW_DEFAULT, 0xfffff);
		}
	}
}   
