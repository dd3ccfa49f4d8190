/*
 * Shows the software version from ContextStore, a changelog and a command that opens a fixed
 * support page in a browser. As with the terms page, each construction reads data\changelog.txt
 * into a static field and copies it into ChangelogText. A failing read therefore stops
 * construction.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.IO;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
	public class UpdateViewModel : ViewModelBase
	{
		private readonly ContextStore _contextStore;

		public ICommand OpenBrowserCommand { get; }

		public string MaintenanceSoftwareVersion
		{
			get
			{
				return _contextStore.SwVersion;
			}
		}

		public string ChangelogText { get; private set; }

		private static string ChangelogTextGlobal;

		public UpdateViewModel(ContextStore contextStore)
		{
			_contextStore = contextStore;
			OpenBrowserCommand = new OpenBrowserCommand("https://www.vendor.example/support/pc-software-and-tools");
			CacheChangelog();
			ChangelogText = ChangelogTextGlobal;
		}

		public static void CacheChangelog()
		{
			ChangelogTextGlobal = File.ReadAllText("data\\changelog.txt");
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
