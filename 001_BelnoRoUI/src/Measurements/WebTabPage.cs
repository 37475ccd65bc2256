/*
 * Shows a closable tab with an embedded WebBrowser that opens the welcome page for the current
 * language. The page address carries the application's version. When a loaded document's title
 * holds the expected product text, the callback passed to the constructor runs once and is then
 * cleared, so later loads or refreshes never run it again.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Logic.Preferences;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Measurements
{
	internal class WebTabPage : TabPageEx
	{
		#region Properties

		protected override CreateParams CreateParams
		{
			get
			{
				// return
				var cp = base.CreateParams;
				cp.ExStyle &= ~0x02000000;  // Turn off WS_EX_COMPOSITED
				return cp;
			}
		}

		#endregion

		#region Fields

		EventHandler _callback;
		WebBrowser _browser;

		#endregion

		#region Construct / Destruct

		public WebTabPage(EventHandler callback)
			: base()
		{
			// keep
			_callback = callback;

			// setup
			InitializeCompontents();

			// add close option
			this.ShowCloseButton = true;
			this.ImageIndex = (int)Ribbon.PageImage.WhatsNew;
		}

		#endregion

		#region Functions >> Construct

		private void InitializeCompontents()
		{
			// local
			var url = SystemSettings.SoftwareWelcomesPages.TranslatedOrDefault(Settings.Current.Language);
			url += "?version=" + (new Version(Application.ProductVersion)).ToString(3);

			// setup
			InitializeTabPage();
			// Navigation starts as soon as the browser is built, so the page load begins during
			// construction.
			InitializeBrowser(url);
		}

		private void InitializeTabPage()
		{
			this.Text = "Welcome :: BelnoRo.nl";
		}

		private void InitializeBrowser(string url)
		{
			// setup
			_browser = new WebBrowser
			{
				AllowWebBrowserDrop = false,
				IsWebBrowserContextMenuEnabled = false,
				WebBrowserShortcutsEnabled = false,
				Dock = DockStyle.Fill,
			};

			// event
			_browser.DocumentCompleted += _browser_DocumentCompleted;

			// add
			Controls.Add(_browser);

			// set document
			SetURL(url);
		}

		#endregion

		#region Functions

		private void _browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs args)
		{
			// A load with no document, or whose title lacks the marker text, returns early and
			// keeps the callback set, so it waits for the intended page.
			if ((_browser.Document == null) || (!_browser.Document.Title.Contains("Battery Analyzer Software")))
			{
				// exit, wait to first settle properly
				return;
			}

			// fire
			_callback?.Invoke(this, EventArgs.Empty);

			// now un-wire to prevent future events firing
			_callback = null;
		}

		private void SetURL(string url)
		{
			// open url
			_browser.Url = new Uri(url);
		}

		public void WebRefresh()
		{
			// A reload can raise DocumentCompleted again, but the callback has already been
			// cleared by then.
			_browser.Refresh();
		}

		public override void OnClosePressed()
		{
			// close and dispose
			Dispose();
		}

		#endregion
	}
}
