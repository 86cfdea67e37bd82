using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MonoCross.Navigation;

namespace ProPresenter
{
	/// <summary>
	/// Opens a presentation by file name and returns the view key: GALLERY, PDF, VIDEO or an empty
	/// string.
	/// </summary>
	public class PresentationItemController : MXController<PresentationItem>
	{
		public static string Uri(string name) { return string.Format("Presentation/{0}", name); }

		public static string RegistrationUri { get { return Uri("{PresentationName}"); } }

		public override string Load(Dictionary<string, string> parameters)
		{
			string presentation = parameters["PresentationName"];
			var files = MonoCross.Utilities.MXDevice.File.GetFileNames(MonoCross.Utilities.MXDevice.DataPath);
			// Matches by suffix, so the first data file ending in the name wins; no match leaves
			// an empty name, which no extension check takes, so the view key is empty.
			string fullFilename = files.FirstOrDefault(i => i.EndsWith(presentation)) ?? "";
			if (fullFilename.ToLower().EndsWith(".plcp"))
			{
				try
				{
					// Strips the five characters of ".plcp" to get the default gallery folder.
					string folder = fullFilename.Remove(fullFilename.Length - 5);
					string designFolder = "";
					// Entry names are decoded with the device code page so non-ASCII names come
					// out as they were written.
					ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = Encoding.Default.CodePage;
					//This will be the zip stream, closed also when reading it throws
					using ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(fullFilename));
					if (zipInStream == null)
					{
						App.DisposeLoadingView();
						Model = null;
						return "";
					}
					zipInStream.Password = "COMPANION_ARCHIVE_PASSWORD";
					//You will always get one zip entry		
					ICSharpCode.SharpZipLib.Zip.ZipEntry currentEntry = zipInStream.GetNextEntry();
					// An archive whose first entry is not encrypted is rejected, as is an empty
					// one.
					if (currentEntry == null || currentEntry.IsCrypted == false)
					{
						//The password is wrong. Exit
						App.DisposeLoadingView();
						zipInStream.Close();
						Model = null;
						return "";
					}
					//This while loop runs through all entries in the zip. As long as there are entries
					while (currentEntry != null)
					{
						//Get the file name for the current entry
						string fileName = System.IO.Path.GetFileName(currentEntry.Name);
						//If it is a directory, remember its path
						if (string.IsNullOrEmpty(fileName))
						{
							// Directory entries only set the folder the gallery is read from;
							// nothing is created here.
							string destPath = System.IO.Path.Combine(MonoCross.Utilities.MXDevice.DataPath, currentEntry.Name);

							string destDir = Path.GetDirectoryName(destPath);
							
							if (!string.IsNullOrEmpty(destDir))
							{
								designFolder = destDir;
							}
						}
						//Check for any instances where we don't want to write the file to disk. Also check the 
						//file extension. If its a valid design file, write it to disk.
						if (!string.IsNullOrEmpty(fileName))
						{
							string destFilename = currentEntry.Name.ToLower();
							// Only XML and PNG entries are written, and only when they resolve
							// inside the presentation folder, so a name with ".." cannot write
							// elsewhere.
							if ((destFilename.IndexOf(".xml") > 0 || destFilename.IndexOf(".png") > 0) && IsInsideFolder(App.presentationDir, System.IO.Path.Combine(App.presentationDir, currentEntry.Name)))
							{
								string destPath = System.IO.Path.Combine(App.presentationDir, currentEntry.Name);
								
								string destDir = Path.GetDirectoryName(destPath);

								// Keeps the deepest folder seen, so nested pictures decide which
								// folder the gallery lists.
								if (!string.IsNullOrEmpty(destDir) && destDir.Length > designFolder.Length)
								{
									designFolder = destDir;
								}

								//We also have to create the directory
								if (!Directory.Exists(destDir))
								{
									MonoCross.Utilities.MXDevice.File.CreateDirectory(destDir);
								}
								//Write the bytes to the file stream
								using FileStream fileStreamWriter = File.Create(destPath);
								if (fileStreamWriter != null && fileStreamWriter.CanRead)
								{
									// Reading stops when the stream returns zero, which marks the
									// end of the current entry, not of the archive.
									byte[] buffer = new byte[4096];
									int currentBytesRead = 4096;
									do
									{
										currentBytesRead = zipInStream.Read(buffer, 0, buffer.Length);
										if (currentBytesRead > 0)
										{
											fileStreamWriter.Write(buffer, 0, currentBytesRead);
										}
									} while (currentBytesRead > 0);
									
									fileStreamWriter.Close();
								}
							}
						}
						//Get the next entry in the ZIP file.
						currentEntry = zipInStream.GetNextEntry();
					}
					zipInStream.Close();

					// Falls back to the archive name minus its extension when no folder was found.
					if ( !string.IsNullOrEmpty(designFolder))
					{
						folder = designFolder;
					}
					files = Directory.GetFiles(folder);
				}
				finally
				{
					// The loading view is dismissed even when extraction throws.
					App.DisposeLoadingView();
				}

				Model = null;
				// Flags the photo player to rebuild for this gallery.
				App.bNewPhotoPlayView = true;
				Model = new PresentationItem
				{
					TypeOfPresentation = PresentionType.ImageGallery,
					FullFileName = fullFilename,
					Items = files,
					PresentationName = presentation
				};
				return "GALLERY";
			}
			else if (fullFilename.ToLower().EndsWith(".pdf"))
			{
				Model = new PresentationItem
				{
					TypeOfPresentation = PresentionType.PDF,
					FullFileName = fullFilename,
					PresentationName = presentation
				};
				return "PDF";
			}
			else if (fullFilename.ToLower().EndsWith(".mp4"))
			{
				Model = new PresentationItem
				{
					TypeOfPresentation = PresentionType.Movie,
					FullFileName = fullFilename,
					PresentationName = presentation
				};
				return "VIDEO";
			}
			
			Model = null;
			return "";
		}

		/// <summary>
		/// True only when the full path starts with the base folder plus a trailing separator, so
		/// "/a/bc" is not taken as inside "/a/b".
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
	}
}
