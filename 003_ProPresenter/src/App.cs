using System;
using System.IO;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.Widget;
using MonoCross.Navigation;
using Plugin.DeviceInfo;

namespace ProPresenter
{
	/// <summary>
	/// The application: it registers the routes of the six controllers and holds the folders,
	/// flags and helpers the screens share.
	/// </summary>
	public class App : MXApplication
	{
		// Set by the main activity from its context.
		public static string cacheDir;
		public static string libraryDir;
		public static string baseDir;
		public static string regDir;

		// Folder names under external storage, where older versions kept their files (the folder
		// MainActivity.StartBrowser starts in).
		public static string sdcardFolder = "PRO Landscape Companion";
		public static string thumbFolder = "Thumbnails";
		public static string symbolFolder = "Symbols";

		// Asset and document file names.
		public static string helpFile = "Help.pdf";
		public static string helpFileContractorZones = "HelpContractorZones.pdf";
		public static string helpFileContractorAbout = "HelpContractorAbout.pdf";
		public static string DBFile = "Objects.db";

		public static Context _lastcontext;
		public static InteractiveDesign ModelFavorites;
		public static AppSettings Settings = new AppSettings();

		// bCanRun is set only by a valid licence.
		public static bool bCanRun;
		public static bool bFirstRun = true;
		public static bool bPermissionsRun;
		public static bool bIsHome;
		public static bool bIsContractor;
		public static bool bIsInTrial;
		public static bool bNewView;
		public static bool bNewPhotoPlayView;

		// Parts of a hidden string of control characters, which no typed company name can equal.
		public static string sMagicP1 = "\u0000\u0001\n";
		public static string sMagicP2 = "\u0002\n\u0003";
		public static string sMagicP3 = "\n\u0004\u0000";
		public static string sMagicPassword;

		private const string FtpHost = "ftp.designapp.example";
		private const string FtpUser = "<FTP_USER>";
		private const string FtpPassword = "<FTP_PASSWORD>";

		// The app's own folders under the host's data root, created when used.
		public static string documentDir { get { return Folder("Documents"); } }
		public static string appdataDir { get { return Folder("AppData"); } }
		public static string presentationDir { get { return Folder("Presentations"); } }
		public static string thumbnailDir { get { return Folder("Thumbnails"); } }
		public static string symbolDir { get { return Folder("Symbols"); } }

		private static string Folder(string name)
		{
			string dir = Path.Combine(Android.HostEnv.DataRoot, name);
			Directory.CreateDirectory(dir);
			return dir;
		}

		public override void OnAppLoad()
		{
			// Presentations are looked up in the same folder the lists read.
			MonoCross.Utilities.MXDevice.DataPath = documentDir;

			NavigationMap.Add(HomeController.Uri, new HomeController());
			NavigationMap.Add(PresentationListController.Uri, new PresentationListController());
			NavigationMap.Add(PresentationItemController.RegistrationUri, new PresentationItemController());
			NavigationMap.Add(InteractiveDesignListController.Uri, new InteractiveDesignListController());
			NavigationMap.Add(InteractiveDesignController.RegisterUri, new InteractiveDesignController());
			NavigationMap.Add(InteractivePlanController.Uri, new InteractivePlanController());
		}

		public static void SetLastContext(Context context)
		{
			_lastcontext = context;
		}

		public static void ShowAlertDialog(string title, string message, bool bCancelable = true)
		{
			((Activity)_lastcontext).RunOnUiThread(() =>
			{
				var alert = new AlertDialog.Builder(_lastcontext);
				alert.SetTitle(title);
				alert.SetMessage(message);
				alert.SetCancelable(bCancelable);
				alert.SetPositiveButton("OK", (sender, e) => { });
				alert.Show();
			});
		}

		public static void ShowTipMessage(string title, string tip, Context owner, int nSeconds)
		{
			((Activity)owner).RunOnUiThread(() =>
			{
				var alert = new AlertDialog.Builder(owner);
				alert.SetTitle(title);
				alert.SetMessage(tip);
				alert.SetPositiveButton("OK", (sender, e) => { });
				alert.Show();
			});
		}

		// The loading view is a toast, which goes by itself; DisposeLoadingView has nothing to close.
		public static void ShowLoadingView(string text, Context context)
		{
			((Activity)_lastcontext).RunOnUiThread(() =>
			{
				Toast.MakeText(context, text, ToastLength.Short).Show();
			});
		}

		public static void DisposeLoadingView()
		{
		}

		public static string GetMACID(Activity act, bool b)
		{
			return CrossDeviceInfo.Current.Id;
		}

		/// <summary>
		/// Every host is reached through the WEB_SERVER setting ("host:port"); unset means not reachable.
		/// </summary>
		public static bool IsReachable(string host, Activity act)
		{
			string server = Android.HostEnv.Setting("WEB_SERVER");
			if (string.IsNullOrEmpty(server))
				return false;

			try
			{
				int colon = server.LastIndexOf(':');
				using (var client = new TcpClient())
				{
					return client.ConnectAsync(server.Substring(0, colon), int.Parse(server.Substring(colon + 1))).Wait(3000) && client.Connected;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool DownloadDBFromFTP(string dir, string remoteName, string localName, bool bForce)
		{
			try
			{
				using (Rebex.Net.Ftp ftp = new Rebex.Net.Ftp())
				{
					ftp.Connect(FtpHost);
					ftp.Login(FtpUser, FtpPassword);
					ftp.GetFile(Path.Combine("/", remoteName), Path.Combine(dir, localName));
					ftp.Disconnect();
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Date of the file on the FTP server; an old date when it cannot be asked, so the local copy stays.
		/// </summary>
		public static DateTime CheckDBFileDateFTP(string fileName)
		{
			try
			{
				using (Rebex.Net.Ftp ftp = new Rebex.Net.Ftp())
				{
					ftp.Connect(FtpHost);
					ftp.Login(FtpUser, FtpPassword);
					DateTime date = ftp.GetFileDateTime(Path.Combine("/", fileName));
					ftp.Disconnect();
					return date;
				}
			}
			catch (Exception)
			{
				return DateTime.MinValue.AddDays(1);
			}
		}
	}
}
