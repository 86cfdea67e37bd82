/*
 * Loads an interactive design by unpacking password-protected zip archives into App.libraryDir and
 * parsing the extracted layout.xml into design items. Load picks the favorites archive name from
 * App.bIsContractor, App.bIsInTrial and App.bIsHome, and loads it into App.ModelFavorites before
 * the design. It then either builds a blank "New Design" from the extracted Favorites folder or
 * loads the named design. LoadDesign calls UnzipArchive, which clears the target folder, picks the
 * password and calls UnZipIDFile to extract and relocate files. The static App.bNewView flag
 * steers LoadDesign, so its value at each call matters.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using MonoCross.Navigation;

namespace ProPresenter
{
	public class InteractiveDesignController : MXController<InteractiveDesign>
	{
		public const string DesignNameKey = "DesignName";
		/// <summary>
		/// Builds a route such as "InteractiveDesigns/Garden.plcd"; an empty name gives
		/// "InteractiveDesigns/", which Load returns on failure.
		/// </summary>
		public static string Uri(string filename) { return string.Format("InteractiveDesigns/{0}", filename); }

		/// <summary>
		/// The {DesignName} segment matches DesignNameKey, the key Load reads from its parameters.
		/// </summary>
		public static string RegisterUri { get { return Uri("{DesignName}"); } }

		/// <summary>
		/// Returns Uri("") when the NEW path finds no favorites archive or a named design fails to
		/// load, and the empty string otherwise.
		/// </summary>
		public override string Load(Dictionary<string, string> parameters)
		{
			string designName = parameters[DesignNameKey];

			Model = null;
			
			#region Ensure Favorites Db File Exists
			// In home mode the favorites archive lives in App.regDir; if neither App.regDir nor
			// App.documentDir holds Favorites.plcf, the bundled asset is copied into
			// App.documentDir.
			if (App.bIsHome)
			{
				if (!Directory.Exists(App.regDir))
				{
					Directory.CreateDirectory(App.regDir);
				}

				string name = "Favorites.plcf";

				string filename = Path.Combine(App.regDir, name);
				if (!File.Exists(filename))
				{
					string sdCardDb = Path.Combine(App.documentDir, name);
					if (!File.Exists(sdCardDb))
					{
						using (Stream stream = App._lastcontext.Assets.Open(name))
						using (FileStream fs = File.Create(sdCardDb)) 
						{
							if (stream != null)
								stream.CopyTo(fs);
						}

						if (File.Exists(sdCardDb))
						{
							// Broadcasts a media-scan request for the copied file so the media
							// store picks it up.
							var uri = Android.Net.Uri.FromFile(new Java.IO.File(sdCardDb));
							App._lastcontext.SendBroadcast(new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile, uri));
						}
					}
				}
			}
			#endregion

			#region Design New Load

			// Picks the favorites archive by role: Favorites.plcf by default, .plct for a
			// contractor in trial, .plcs for a contractor out of trial; home mode keeps the name
			// but looks in App.regDir.
			if (designName == "NEW")
			{
				string name = "Favorites.plcf";
				string favoritesFilename = Path.Combine(App.documentDir, name);
				if (App.bIsContractor && App.bIsInTrial)
				{
					name = "Favorites.plct";
					favoritesFilename = Path.Combine(App.documentDir, name);
				}
				else if (App.bIsContractor && !App.bIsInTrial)
				{
					name = "Favorites.plcs";
					favoritesFilename = Path.Combine(App.documentDir, name);
				}

				if (App.bIsHome)
				{
					favoritesFilename = Path.Combine(App.regDir, name);
				}

				if (File.Exists(favoritesFilename))
				{
					// The two LoadDesign calls must stay in this order: the first, with
					// App.bNewView false, unzips the favorites into libraryDir/Favorites, and the
					// second, with the flag true, copies the template from that folder.
					App.bNewView = false;
					
					if (!string.IsNullOrEmpty(App.libraryDir))
					{
						string designFolder = Path.Combine(App.libraryDir, "Favorites");

						if (!Directory.Exists(designFolder))
						{
							Directory.CreateDirectory(designFolder);
						}
					}

					App.ModelFavorites = LoadDesign(favoritesFilename);
					App.bNewView = true;
					Model = LoadDesign(favoritesFilename, true);

				}
				else
				{
					// Without a favorites archive there is no template, so the loading view
					// closes, an alert shows and the failure route is returned.
					App.DisposeLoadingView();
					App.bNewView = false;

					string message = "Can't Create New Design, Invalid Or Missing Favorites File";
					string addition = "";
					App.ShowAlertDialog(message, addition);
					return Uri("");
				}
				return "";
			}
			#region Original Code
			App.bNewView = false;
			#endregion

			// Loading the favorites first recreates libraryDir/Favorites, which LoadDesign
			// requires for every design.
			string favfilename = "Favorites.plcf";
			string favoritesfilename = Path.Combine(App.documentDir, favfilename);
			if (App.bIsContractor && App.bIsInTrial)
			{
				favfilename = "Favorites.plct";
				favoritesfilename = Path.Combine(App.documentDir, favfilename);
			}
			else if (App.bIsContractor && !App.bIsInTrial)
			{
				favfilename = "Favorites.plcs";
				favoritesfilename = Path.Combine(App.documentDir, favfilename);
			}
			if (App.bIsHome)
			{
				favoritesfilename = Path.Combine(App.regDir, favfilename);
			}
			
			App.ModelFavorites = LoadDesign(favoritesfilename);

			// LoadDesign shows an alert before every null return, so only the loading view is
			// closed here.
			Model = LoadDesign(designName);
			if ( Model == null )
			{
				App.DisposeLoadingView();
				return Uri("");
			}
			#endregion

			return "";
		}

		private string LoadReturnString() 
		{
			return "";
		}

		private void CreateDesign()
		{
			var files = MonoCross.Utilities.MXDevice.File.GetFileNames(MonoCross.Utilities.MXDevice.DataPath);

			string designFolder = Path.Combine(MonoCross.Utilities.MXDevice.DataPath, "Favorites");
			if (Directory.Exists(designFolder))
			{
				Directory.Delete(designFolder, true);
			}

			bool result = UnzipArchive(files.FirstOrDefault(f => f.EndsWith("Favorites.plcf")));

			Model = new InteractiveDesign
			{
				BaseDirectory = designFolder
			};
		}

		/// <summary>
		/// Builds an InteractiveDesign from an archive path. With bIsNew it assembles a blank "New
		/// Design" from copies of the Favorites template; otherwise it unzips the archive unless
		/// App.bNewView is set, finds the extracted folder and parses its layout.xml into
		/// DesignItem objects. Returns null after an alert when the design folder, the Favorites
		/// folder or the layout file is missing.
		/// </summary>
		public static InteractiveDesign LoadDesign(string design, bool bIsNew = false )
		{
			#region New Design From Favorites

			if (bIsNew)
			{
				design = "New Design";

				string newFolder = Path.Combine(App.libraryDir, design);

				if (Directory.Exists(newFolder))
				{
					Directory.Delete(newFolder, true);
				}
				Directory.CreateDirectory(newFolder);

				var newBackground = new Background();
				newBackground.Image = "Layer1.png";
				var newItems = new List<DesignItem>();
				string[] newFiles = null;
				string newLayoutFile = string.Empty;

				string favoritesFolder = Path.Combine(App.libraryDir, "Favorites");
				// If libraryDir/Favorites is missing, nothing is copied and Layout comes back
				// empty.
				if (Directory.Exists(favoritesFolder))
				{
					string filter = "*";
					string[] favoriteFiles = Directory.GetFiles(favoritesFolder, filter, SearchOption.AllDirectories);
					int favoriteCount = favoriteFiles.Count();
					if (favoriteCount > 0)
					{
						foreach (string file in favoriteFiles)
						{
							// Matches by substring of the full path across all subfolders and
							// copies each match directly into the new folder, dropping its
							// subfolder.
							if (file.Contains("Layer1.png") || file.Contains("layout.xml") || file.Contains("FavoriteObjects.db"))
							{
								string copyName = Path.GetFileName(file);
								string copyFilename = newFolder + "/" + copyName;
								MonoCross.Utilities.MXDevice.File.Copy(file, copyFilename);
								if (file.Contains("layout.xml"))
								{
									newLayoutFile = copyFilename;
								}
							}
						}
					}
				}

				return new InteractiveDesign
					{
						Title = design,
						BaseDirectory = newFolder,
						BasePhotograph = newBackground,
						Layout = newLayoutFile,
						Files = newFiles,
						Items = newItems
					};
			}

			#endregion

			string[] files = null;
			var fileNames = MonoCross.Utilities.MXDevice.File.GetFileNames(App.documentDir);

			#region PLCT - Original Contractor Design File Type
			bool isFavorites = false;
			string endsFile = design.ToLower();
			// A path containing "favorites.p" in any case marks the favorites archive, whose old
			// extracted folder is deleted first.
			if ( endsFile.Contains("favorites.p") && !bIsNew)
			{
				isFavorites = true;

				string favoritesFolder = Path.Combine(App.libraryDir, "Favorites");

				if (Directory.Exists(favoritesFolder))
				{
					Directory.Delete(favoritesFolder, true);
				}
				
			}
			#endregion

			#region Unzip Design File
			string endsWithFile = design.ToLower();
			// In home mode the favorites are always read from App.regDir/Favorites.plcf, whatever
			// name was passed; otherwise the archive is the App.documentDir file whose name equals
			// design's file name. Nothing is unzipped while App.bNewView is set.
			if (!App.bNewView && App.bIsHome && endsWithFile.Contains("favorites.p") )
			{
				string fileName = "Favorites.plcf";
				string favoritesPath = Path.Combine(App.regDir, fileName);

				UnzipArchive(favoritesPath);
			}
			else if ( !App.bNewView && fileNames.Count() > 0)
			{
				// With no match FirstOrDefault gives null, so UnzipArchive throws on its first
				// line and returns false without an alert.
				UnzipArchive(fileNames.FirstOrDefault(i => Path.GetFileName(i) == Path.GetFileName(design)));
			}
			#endregion

			// "/docs/Garden.plcd" becomes "/docs/Garden"; design must contain a '.' or Remove
			// throws.
			design = design.Remove(design.LastIndexOf('.'));

			#region Ensure Favorites Key Exists On New Design Load

			// With App.bNewView set, the old "New Design" folder is deleted, so the checks below
			// fall through to the Favorites files.
			if ( App.bNewView ) 
			{
				design = "New Design";

				string newFolder = Path.Combine(App.libraryDir, design);

				if (Directory.Exists(newFolder))
				{
					Directory.Delete(newFolder, true);
				}
			}

			#endregion

			// Path.Combine returns design itself when design is rooted, so a full path like
			// "/docs/Garden" is looked up as it stands, not under App.libraryDir.
			string designFolder = Path.Combine(App.libraryDir, design);
			if (!App.bNewView && Directory.Exists(designFolder))
			{
				files = Directory.GetFiles(designFolder, "*", SearchOption.AllDirectories);
			}
			else if (!App.bNewView && !Directory.Exists(designFolder) && !isFavorites)
			{
				App.DisposeLoadingView();

				string message = "Invalid Design File";
				string addition = "The design file selected isn't a valid PLCD file.\nThe design file could be corrupt from a device interruption during the save process.";
				App.ShowAlertDialog(message, addition);

				App.DisposeLoadingView();
				return null;
			}

			string faveFolder = Path.Combine(App.libraryDir, "Favorites");

			// Past this point every design needs the extracted Favorites folder.
			if (!Directory.Exists(faveFolder))
			{
				App.DisposeLoadingView();

				string message = "Invalid Or Missing Favorites File";
				string addition = "";
				App.ShowAlertDialog(message, addition);

				App.DisposeLoadingView();
				return null;
			}

			// For the favorites archive the design folder becomes libraryDir/Favorites and its
			// object databases replace those in App.appdataDir.
			if (isFavorites && !App.bNewView && Directory.Exists(faveFolder) )
			{
				files = Directory.GetFiles(faveFolder, "*", SearchOption.AllDirectories);
				designFolder = faveFolder;

				#region Clean Up Old Objects.db files

				// Deleted first so no stale copy remains when the archive holds none.
				string objdbFilename = Path.Combine(App.appdataDir, "FavoriteObjects.db");

				if (File.Exists(objdbFilename))
				{
					File.Delete(objdbFilename);
				}

				string dbfilter = "*.db";
				string[] dbfiles = Directory.GetFiles(faveFolder, dbfilter, SearchOption.AllDirectories);
				int count = dbfiles.Count();
				if (count > 0)
				{
					foreach (string file in dbfiles)
					{
						// Each matching .db is copied by file name into App.appdataDir with
						// overwrite, only when that folder exists.
						if (file.Contains("FavoriteObjects.db") || file.Contains("Objects.db") )
						{
							string filename = Path.GetFileName(file);
							string loaddbFilename = Path.Combine(App.appdataDir, filename);

							if ( Directory.Exists(App.appdataDir) )
							{
								File.Copy(file, loaddbFilename, true);
							}
						}
					}
				}
				#endregion
			}

			var background = new Background();
			var items = new List<DesignItem>();
			string layoutFile = string.Empty;
			// Files is null only when App.bNewView is set, and then the layout comes from the
			// Favorites folder; the name match ignores case.
			if (files != null)
			{
				layoutFile = files.FirstOrDefault(f => f.EndsWith("layout.xml", true, CultureInfo.CurrentCulture));
			}
			else
			{
				files = Directory.GetFiles(faveFolder, "*", SearchOption.AllDirectories);
				if (files != null)
				{
					layoutFile = files.FirstOrDefault(f => f.EndsWith("layout.xml", true, CultureInfo.CurrentCulture));
				}
			}

			if (string.IsNullOrEmpty(layoutFile))
			{
				string message = "Invalid Or Missing Favorites File";
				string addition = "";
				App.ShowAlertDialog(message, addition);
				return null;
			}


			// With XmlResolver null the reader resolves no external DTDs or entities named in the
			// layout.
			using (XmlReader reader = new XmlTextReader(layoutFile) { XmlResolver = null })
			{
				while (reader.Read())
				{
					// Name also matches end tags, where GetAttribute returns null, so Background
					// and Item must be empty elements: a closing </Background> clears the image
					// and a closing </Item> makes Remove below throw.
					if (reader.Name == "Background")
					{
						background.Image = reader.GetAttribute("image");
					}
					else if (reader.Name == "Item")
					{
						// Name is the file name without folder or extension and Type its parent
						// folder, or "Items" with none. With '/' as separator, "Shrubs/Rose.png"
						// gives Rose and Shrubs, while "a/Shrubs/Rose.png" gives Rose and
						// "/Shrubs". The image needs a '.'.
						var imageName = reader.GetAttribute("image");
						string name = imageName.Remove(imageName.LastIndexOf('.'));
						string type = "Items";
						if ( imageName.LastIndexOf(Path.DirectorySeparatorChar) != -1 )
						{
							name = name.Remove(0, name.LastIndexOf(Path.DirectorySeparatorChar) + 1);
							type = imageName.Remove(imageName.LastIndexOf(Path.DirectorySeparatorChar));
							if (type.LastIndexOf(Path.DirectorySeparatorChar) != -1)
							{
								type = type.Substring(type.LastIndexOf(Path.DirectorySeparatorChar));
							}
						}

						// Numbers parse with the invariant culture, so "1.5" reads the same in any
						// locale; a missing or non-numeric attribute throws out of LoadDesign.
						items.Add(new DesignItem
							{
								Name = name,
								ImageFileName = reader.GetAttribute("image"),
								ImageDirectory = designFolder,
								Type = type,
								Position = new System.Drawing.PointF( float.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture)),
								Size = new System.Drawing.SizeF(float.Parse(reader.GetAttribute("width"), CultureInfo.InvariantCulture), float.Parse(reader.GetAttribute("height"), CultureInfo.InvariantCulture)),
								Angle = float.Parse(reader.GetAttribute("angle"), CultureInfo.InvariantCulture),
								IsPattern = float.Parse(reader.GetAttribute("ispattern"), CultureInfo.InvariantCulture),
								IsHidden = float.Parse(reader.GetAttribute("ishidden"), CultureInfo.InvariantCulture),
								IsLocked = float.Parse(reader.GetAttribute("islocked"), CultureInfo.InvariantCulture),
								PictureIndex = float.Parse(reader.GetAttribute("pictureindex"), CultureInfo.InvariantCulture),
								Var1 = float.Parse(reader.GetAttribute("var1"), CultureInfo.InvariantCulture),
								Var2 = reader.GetAttribute("var2"),
								ObjectID = float.Parse(reader.GetAttribute("objectid"), CultureInfo.InvariantCulture),
								Common = reader.GetAttribute("common"),
								Botanical = reader.GetAttribute("botanical"),
								Spanish = reader.GetAttribute("spanish")
							});
					}
				}
			}
			// The favorites background is always Layer1.png, whatever the layout says.
			if ( isFavorites && !App.bNewView )
			{
				background.Image = "Layer1.png";
				designFolder = faveFolder;
			}

            if (files != null)
            {
                // Keeps only .png paths (case-sensitive) and drops any ending with the background
                // image name, so the background isn't listed.
                files = files.Where(f => f.EndsWith(".png") && !f.EndsWith(background.Image)).ToArray();
            }

			return new InteractiveDesign
			       	{
			       		Title = design,
			       		BaseDirectory = designFolder,
			       		BasePhotograph = background,
			       		Layout = layoutFile,
			       		Files = files,
						Items = items
			       	};
		}

		/// <summary>
		/// Extracts the .xml, .png and .db entries of a password-protected zip into destination,
		/// then moves the extracted folder to libraryDir/&lt;zip name&gt; if it landed elsewhere.
		/// Returns false for a missing file, an unencrypted first entry or any exception; files
		/// already written stay.
		/// </summary>
		private static bool UnZipIDFile(string zipFilename, string destination, string zipPassword)
		{
			try
			{
				ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = System.Text.Encoding.Default.CodePage;
				if (!File.Exists(zipFilename))
				{
					return false;
				}
				ICSharpCode.SharpZipLib.Zip.ZipInputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(zipFilename));
				if (zipStream == null)
				{
					return false;
				}
				if (!string.IsNullOrEmpty(zipPassword))
				{
					zipStream.Password = zipPassword;
				}

				//You will always get one zip entry
				ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry = zipStream.GetNextEntry();
				// An archive whose first entry isn't encrypted is rejected.
				if (theEntry != null && theEntry.IsCrypted == false)
				{
					//The password is wrong. Exit
					zipStream.Close();
					zipStream.Dispose();
					zipStream = null;
					return false;
				}
				string usable = "";
				//This while loop runs through all entries in the zip. As long as there are entries
				while (theEntry != null)
				{
					string directoryName =  destination;

					

					//Get the file name for the current entry
					string fileName = Path.GetFileName(theEntry.Name);
					//If it is a directory, we don't have to do anything since the path already created
					if (!string.IsNullOrEmpty(fileName))
					{
						string destFilename = theEntry.Name.ToLower();
						// Directory entries have an empty file name and are skipped. A file is
						// written only if its lowercased name contains ".xml", ".png" or ".db"
						// past the first character and it resolves under destination, so
						// "../x.png" is dropped.
						if ((destFilename.IndexOf(".xml") > 0 || destFilename.IndexOf(".png") > 0 || destFilename.IndexOf(".db") > 0) && IsInsideFolder(directoryName, Path.Combine(directoryName, theEntry.Name)))
						{
							string destPath = Path.Combine(directoryName, theEntry.Name);
							if (!string.IsNullOrEmpty(destPath))
							{
								// Remembers the last .xml path to learn where the archive
								// unpacked; this check keeps the original case, so "Layout.XML" is
								// written but not remembered.
								if (destPath.IndexOf(".xml") > 0)
								{
									usable = destPath;
								}
							}
						    string destDir = Path.GetDirectoryName(destPath);
							//We also have to create the directory
							if (!Directory.Exists(destDir))
							{
								MonoCross.Utilities.MXDevice.File.CreateDirectory(destDir);
							}
							//Write the bytes to the file stream
							FileStream fileStreamWriter = File.Create(destPath);
							if (fileStreamWriter != null && fileStreamWriter.CanRead)
							{
								// Copies the current entry in 4096-byte chunks until Read returns
								// 0 at its end.
								byte[] buffer = new byte[4096];
								int currentBytesRead = 4096;
								do
								{
									currentBytesRead = zipStream.Read(buffer, 0, buffer.Length);
									if (currentBytesRead > 0)
									{
										fileStreamWriter.Write(buffer, 0, currentBytesRead);
									}
								} while (currentBytesRead > 0);
								fileStreamWriter.Close();
								fileStreamWriter = null;
								buffer = null;
							}
						}
					}
					//Get the next entry in the ZIP file.
					theEntry = zipStream.GetNextEntry();
				}

				zipStream.Close();
				zipStream.Dispose();
				zipStream = null;

				#region Check For Files Not Copied To Documents Library Folder And Correct It

				// Example: "Garden.plcd" whose entries sit under "Old/" extracts to
				// libraryDir/Old, which is copied to libraryDir/Garden, the folder LoadDesign
				// looks for, and then deleted.
				if (!string.IsNullOrEmpty(zipFilename) && !string.IsNullOrEmpty(usable))
				{
					string fileStr = Path.GetFileName(zipFilename);
					fileStr = fileStr.Remove(fileStr.LastIndexOf('.'));
					string libDir = Path.Combine(App.libraryDir,fileStr);
					
					string usableDir = Path.GetDirectoryName(usable);

					if (!string.IsNullOrEmpty(libDir) && !string.IsNullOrEmpty(usableDir) && libDir != usableDir)
					{
						if (Directory.Exists(usableDir))
						{
							if (!Directory.Exists(libDir))
							{
								MonoCross.Utilities.MXDevice.File.CreateDirectory(libDir);
							}

							MonoCross.Utilities.MXDevice.File.CopyDirectory(usableDir, libDir, true);

							if (Directory.Exists(usableDir))
							{
								Directory.Delete(usableDir, true);
							}
						}
					}
				}

				#endregion
			}
			catch (System.Exception e)
			{
				string errMsg = e.Message;
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Root gets a trailing separator so "/lib2/a" isn't inside "/lib", and GetFullPath
		/// collapses ".." so "/lib/../x" fails. An empty baseDir means the current directory.
		/// </summary>
		private static bool IsInsideFolder(string baseDir, string path)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal);
		}

		/// <summary>
		/// Clears the old extraction, picks the password by extension and extracts into
		/// App.libraryDir, showing an alert when UnZipIDFile fails.
		/// </summary>
		private static bool UnzipArchive(string zipFile)
		{
			try
			{
				string dirName = zipFile.Remove(zipFile.LastIndexOf('.'));
				//Clean up extracted files
				//Clean Up location if exists
				string usableFile = Path.GetFileName(zipFile);
				// "/docs/Garden.plcd" gives "Garden", so libraryDir/Garden is deleted to start
				// clean.
				string dir = usableFile.Remove(usableFile.LastIndexOf('.'));
				string libDir = Path.Combine(App.libraryDir,dir);
				if (Directory.Exists(libDir))
				{
					Directory.Delete(libDir, true);
				}

				string defaultPassword = "COMPANION_ARCHIVE_PASSWORD";
				string endsExt = zipFile.ToLower();

				// Any archive not named .plct or .plcs, such as .plcf or .plcd, keeps the first
				// password.
				if (endsExt.Contains(".plct"))
					defaultPassword = "CONTRACTOR_TRIAL_ARCHIVE_PASSWORD";
				if (endsExt.Contains(".plcs"))
					defaultPassword = "CONTRACTOR_ARCHIVE_PASSWORD";

				//Unzip & copy files to document library directory
				if (!UnZipIDFile(zipFile, App.libraryDir, defaultPassword))
				{
					App.DisposeLoadingView();

					string message = string.Empty;
					string addition = string.Empty;
					// The case-sensitive "Favorites.plc" match decides whether the alert names the
					// favorites file or a design file.
					if (zipFile.Contains("Favorites.plc"))
					{
						message = "Invalid Or Missing Favorites File";
						addition = "";
					}
					else
					{
						message = "Invalid Design File";
						addition = "The design file selected isn't a valid PLCD file.\nThe design file could be corrupt from a device interruption during the save process.";
					}
					App.ShowAlertDialog(message, addition);
					return false;
				}
				return true;

			}
			catch
			{
				// Exceptions, including a null zipFile, return false without an alert.
				return false;
			}
		}
	}
}
