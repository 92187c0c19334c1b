/*
 * Lists five toolbar theme names, numbered zero to four by default.
 */
namespace Szotar.WindowsForms
{
	public enum ToolbarTheme
	{
		Toolbar,
		MediaToolbar,
		CommunicationsToolbar,
		BrowserTabBar,
		HelpBar
	}
}
