using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ProPresenter
{
	/// <summary>
	/// The app's settings, kept as "Name=Value" lines in settings.txt under the host's data root.
	/// Only the properties are kept. The licence state (IsValidPlus, IsInTrial) is held in fields,
	/// which only the licence code sets and which are never read from the file.
	/// </summary>
	public class AppSettings
	{
		public bool IsValidPlus;
		public bool IsInTrial;

		public string Name { get; set; }
		public string Company { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Phone { get; set; }
		public string Salesperson { get; set; }
		public string CompanionVersion { get; set; }
		public string EdgingPrice { get; set; }

		public string CurrentName { get; set; }
		public int CurrentID { get; set; }
		public int CurrentSymbolID { get; set; }
		public int DrawType { get; set; }
		public int ColorID { get; set; }

		public bool Scale1 { get; set; }
		public bool Scale2 { get; set; } = true;
		public bool Scale3 { get; set; }
		public bool Scale4 { get; set; }
		public bool Snap1 { get; set; }
		public bool Snap2 { get; set; }
		public bool Snap3 { get; set; }
		public bool CloseShape { get; set; }
		public bool ShowText { get; set; }
		public bool ShowMetric { get; set; }
		public bool UseNoSVG { get; set; }

		// One-time tips are shown until the user turns them off.
		public bool TipDropbox { get; set; } = true;
		public bool TipLighting { get; set; } = true;

		private static string FileName()
		{
			return Path.Combine(Android.HostEnv.DataRoot, "settings.txt");
		}

		public void Read()
		{
			if (!File.Exists(FileName()))
				return;

			foreach (string line in File.ReadAllLines(FileName()))
			{
				int n = line.IndexOf('=');
				if (n < 0)
					continue;

				PropertyInfo p = GetType().GetProperty(line.Substring(0, n));
				if (p != null)
					p.SetValue(this, Convert.ChangeType(line.Substring(n + 1), p.PropertyType, CultureInfo.InvariantCulture));
			}
		}

		public void Write()
		{
			var lines = new List<string>();
			foreach (PropertyInfo p in GetType().GetProperties())
				lines.Add(p.Name + "=" + Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture));

			Directory.CreateDirectory(Android.HostEnv.DataRoot);
			File.WriteAllLines(FileName(), lines);
		}
	}
}
