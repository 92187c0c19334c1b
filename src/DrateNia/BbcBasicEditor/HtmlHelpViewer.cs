/*
 * Exposes the native HtmlHelp function of HHCtrl.ocx through platform invoke, with its command
 * codes. A caller passes an owner window handle, a help file path, a Command and data whose
 * meaning depends on that command.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DrateNia.BbcBasicEditor
{
	/// <summary>
	/// Displays HTML Help files.
	/// </summary>
	internal class HtmlHelpViewer
	{
		/// <summary>
		/// Commands to pass to the HtmlHelp function in hhctrl.ocx
		/// </summary>
		public enum Command
		{
			/// <summary>
			/// HH_DISPLAY_TOPIC and HH_HELP_FINDER share the value 0, so they are one enum value,
			/// and either name may appear when it is printed.
			/// </summary>
			HH_DISPLAY_TOPIC = 0x0000,
			HH_HELP_FINDER = 0x0000,
			HH_DISPLAY_TOC = 0x0001,
			HH_DISPLAY_INDEX = 0x0002,
			HH_DISPLAY_SEARCH = 0x0003,
			HH_SET_WIN_TYPE = 0x0004,
			HH_GET_WIN_TYPE = 0x0005,
			HH_GET_WIN_HANDLE = 0x0006,
			HH_ENUM_INFO_TYPE = 0x0007, 
			HH_SET_INFO_TYPE = 0x0008, 
			HH_SYNC = 0x0009,
			HH_RESERVED1 = 0x000A,
			HH_RESERVED2 = 0x000B,
			HH_RESERVED3 = 0x000C,
			HH_KEYWORD_LOOKUP = 0x000D,
			HH_DISPLAY_TEXT_POPUP = 0x000E,
			HH_HELP_CONTEXT = 0x000F,
			HH_TP_HELP_CONTEXTMENU = 0x0010,
			HH_TP_HELP_WM_HELP = 0x0011,
			HH_CLOSE_ALL = 0x0012,
			HH_ALINK_LOOKUP = 0x0013,
			HH_GET_LAST_ERROR = 0x0014,
			HH_ENUM_CATEGORY = 0x0015,
			HH_ENUM_CATEGORY_IT = 0x0016,
			HH_RESET_IT_FILTER = 0x0017,
			HH_SET_INCLUSIVE_FILTER = 0x0018,
			HH_SET_EXCLUSIVE_FILTER = 0x0019,
			HH_INITIALIZE = 0x001C,
			HH_UNINITIALIZE = 0x001D,
			HH_PRETRANSLATEMESSAGE = 0x00fd,
			HH_SET_GLOBAL_PROPERTY = 0x00fc
		}

		/// <summary>
		/// No CharSet is set, so pszFile is marshalled as an ANSI string.
		/// </summary>
		[DllImport("HHCtrl.ocx")]
		public static extern IntPtr HtmlHelp(IntPtr hwndCaller, string pszFile, Command uCommand, object dwData);
	}
}
