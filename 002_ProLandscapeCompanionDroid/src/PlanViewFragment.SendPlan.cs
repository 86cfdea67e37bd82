/*
 * Shows a "Share Plan" dialog that exports the plan in several forms: a picture made by
 * BuildPlanImage, a DXF written by SavePlanDXF, a PDF built with iTextSharp, or the saved .plcx
 * file. Files are named after Title and written either to DCIM/Plans or to
 * ProPresenter.App.documentDir. Once written, they are emailed, shared, opened or announced to the
 * media scanner. DXF, PDF and cloud items require Title to differ from "untitled". Because the
 * click handler is async, the dialog is dismissed only after the awaited steps for the chosen item
 * have finished.
 */
using System;
using System.IO;
using System.Drawing;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Provider;
using Android.OS;
using MonoCross;

using ProPresenter;
using MonoCross.Droid;
using MonoCross.Navigation;
using XamSvg;
using Path = System.IO.Path;
using Bitmap = Android.Graphics.Bitmap;
#pragma warning disable CS0436 // Type conflicts with imported type
namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan> 
	{
		public void ShowSendPlanDialog()
		{
			// Building and showing the dialog is posted to the view's message queue, so it runs on
			// the UI thread and this method returns before the dialog appears.
			this.View.Post (() => {
				Dialog senddialog = new Dialog(this.View.Context, Android.Resource.Style.Theme);
			ListView listView = new ListView(this.View.Context);
			// Each string's index is the e.Position tested by the switch below, so reordering or
			// inserting items means renumbering the cases too.
			string[] items = {"Email Image of Plan", "Email Companion Plan File", "Save Image of Plan to Gallery", "Email Plan File as DXF", "Save Plan File As DXF in Documents", "Email Plan as PDF", "Save Plan As PDF in Documents", "Save Plan to Cloud", "Cancel"};
			ArrayAdapter<string> adapter =
				new ArrayAdapter<string>(
					this.View.Context,
					Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, items);
			listView.Adapter = adapter;
			// The handler is async, so an item that awaits an email composer or launcher reaches
			// the final Dismiss only after that await completes.
			listView.ItemClick += async (object sender, AdapterView.ItemClickEventArgs e) => {
				switch (e.Position)
				{
						case 0: // Email Image of Plan...
							try 
							{
								Bitmap bitmap = BuildPlanImage();
								if (bitmap != null)
								{
									// The public DCIM/Plans folder is created if missing. The
									// second Exists check covers Mkdirs failing, in which case
									// nothing is written and the bitmap is only recycled.
									Java.IO.File dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim),"Plans");
									if (!dir.Exists())
									{
										dir.Mkdirs();
									}
									if (dir.Exists())
									{
										// With Title "Garden" the image goes to
										// DCIM/Plans/Garden.jpg. FileMode.Create replaces any
										// earlier copy, unlike the gallery item, which picks a
										// fresh name.
										string thePath = Path.Combine(dir.AbsolutePath, Title + ".jpg");
										FileStream stream = new FileStream(thePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
										// JPEG at quality 60 keeps the email attachment small. The
										// bitmap is recycled right after compressing to free its
										// pixel memory before the email composer opens.
										bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
										stream.Close();
										stream.Dispose();
										stream = null;
										bitmap.Recycle();
										bitmap.Dispose();
										bitmap = null;

										var message = new Xamarin.Essentials.EmailMessage
										{
											Subject = Title,
											Body = Title + " Plan",
										};
										message.Attachments.Add (new Xamarin.Essentials.EmailAttachment(thePath));
										await Xamarin.Essentials.Email.ComposeAsync(message);
									}
									else
									{
										bitmap.Recycle();
										bitmap.Dispose();
										bitmap = null;
									}
								}
							} catch (Exception exc) {
								string err = exc.Message;
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't Email Image of Plan",ToastLength.Long).Show();
							}
							break;

						case 1: // Email Companion Plan File...
							try 
							{
								// Only a previously saved .plcx file can be sent. If it does not
								// exist, this item does nothing and shows no message.
								string theFile = Path.Combine(ProPresenter.App.documentDir,Title + ".plcx");

								if (File.Exists(theFile))
								{
									var message = new Xamarin.Essentials.EmailMessage
									{
										Subject = Title,
										Body = Title + " Companion Plan File",
									};
									message.Attachments.Add (new Xamarin.Essentials.EmailAttachment(theFile));
									await Xamarin.Essentials.Email.ComposeAsync(message);
								}
							} catch (Exception exc) {
								string err = exc.Message;
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't Email Companion Plan File \"" + Title + ".plcx\"",ToastLength.Long).Show();
							}
							break;

						case 2: // Save Image of Plan to Gallery...
							try 
							{
								Bitmap bitmap = BuildPlanImage();
								if (bitmap != null)
								{
									Java.IO.File dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim),"Plans");
									if (!dir.Exists())
									{
										dir.Mkdirs();
									}
									if (dir.Exists())
									{
										// PNG is used for the gallery copy. Compress treats PNG as
										// lossless, so the quality argument of 100 has no effect
										// on the result.
										Java.IO.File file = new Java.IO.File(dir, Title + ".png");
										if (File.Exists(file.AbsolutePath))
										{
											// The suffix starts at the count of files matching
											// Title*.png and goes up past any name taken. With
											// "Garden.png" and "Garden1.png" present, i is 2 and
											// the new name is "Garden2.png".
											int i = 0;
											var files = System.IO.Directory.GetFiles(dir.AbsolutePath, Title + "*.png");
											foreach (var f in files)
											{
												i++;
											}
											file = new Java.IO.File(dir, Title + string.Format("{0}",i) + ".png");	
											while (File.Exists(file.AbsolutePath))
											{
												i++;
												file = new Java.IO.File(dir, Title + string.Format("{0}",i) + ".png");
											}
										}
										FileStream stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
										bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
										stream.Close();
										stream.Dispose();
										stream = null;
										bitmap.Recycle();
										bitmap.Dispose();
										bitmap = null;

										// The scan broadcast tells the media scanner about the new
										// file so it shows up in the gallery app without waiting
										// for a rescan.
										Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
										this.View.Context.SendBroadcast(
											new Intent(Intent.ActionMediaScannerScanFile, uri));
										// The toast reports the name actually chosen, which may
										// carry a numeric suffix, e.g. "Garden2.png".
										if (File.Exists(file.AbsolutePath))
										{
											string fileName = Path.GetFileName(file.AbsolutePath);
											Toast.MakeText(this.View.Context,"Plan image \"" + fileName + "\" saved to gallery in folder DCIM\\Plans",ToastLength.Short).Show();
										}
									}
									else
									{
										bitmap.Recycle();
										bitmap.Dispose();
										bitmap = null;
									}
								}
							} catch {
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't save plan image to gallery",ToastLength.Long).Show();
							}
							break;

						case 3: // Email Plan File as DXF...
							try 
							{
								// A Title of "untitled" stands for a plan that was never saved.
								// break leaves the switch, so the dialog is still dismissed after
								// the switch.
								if (Title == "untitled")
								{
									Toast.MakeText(this.View.Context,"Please Save Companion Plan File Before Emailing as a DXF",ToastLength.Long).Show();
									break;
								}

								string theFile = Path.Combine(ProPresenter.App.documentDir,Title + ".dxf");
								// SavePlanDXF writes the file at the given path. Success is judged
								// only by whether the file exists afterwards.
								SavePlanDXF(theFile);

								if (File.Exists(theFile))
								{
									var message = new Xamarin.Essentials.EmailMessage
									{
										Subject = Title,
										Body = Title + " Companion Plan File as DXF",
									};
									message.Attachments.Add (new Xamarin.Essentials.EmailAttachment(theFile));
									await Xamarin.Essentials.Email.ComposeAsync(message);
								}
								else
								{
									Toast.MakeText(this.View.Context,"Couldn't Create DXF File \"" + Title + ".dxf\" to Email",ToastLength.Long).Show();
								}

							} catch {
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't Create DXF File \"" + Title + ".dxf\" to Email",ToastLength.Long).Show();
							}
							break;

						case 4: // Save Plan File as DXF in Documents...
							try 
							{
								if (Title == "untitled")
								{
									Toast.MakeText(this.View.Context,"Please Save Companion Plan File Before Saving as a DXF",ToastLength.Long).Show();
									break;
								}

								string theFile = Path.Combine(ProPresenter.App.documentDir,Title + ".dxf");
								// The DXF lands in documentDir under Title, so saving again
								// overwrites the previous DXF of the same plan.
								SavePlanDXF(theFile);

								if (File.Exists(theFile))
								{
									Toast.MakeText(this.View.Context,"DXF File \"" + Title + ".dxf\" saved to documents folder",ToastLength.Short).Show();
								}
								else
								{
									Toast.MakeText(this.View.Context,"Couldn't save DXF File \"" + Title + ".dxf\" to documents folder",ToastLength.Long).Show();
								}
							} catch {
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't save DXF File \"" + Title + ".dxf\" to documents folder",ToastLength.Long).Show();
							}
							break;

						case 5: // Email Plan as PDF...
							try 
							{
								if (Title == "untitled")
								{
									Toast.MakeText(this.View.Context,"Please Save Companion Plan File Before Emailing as a PDF",ToastLength.Long).Show();
									break;
								}

								// The PDF path is worked out before the bitmap is built so the
								// inner catch and the later existence check refer to the same
								// file.
								string thePDFFile = Path.Combine(ProPresenter.App.documentDir,Title + ".pdf");

								Bitmap bitmap = BuildPlanImage(); 
								if (bitmap == null)
								{
									Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
									break;
								}
								Toast.MakeText(this.View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

								FileStream fs = null;
								try 
								{
									// Any older PDF is deleted first, so the File.Exists check
									// after writing reflects only this run's output and never
									// mails a stale file.
									if (File.Exists(thePDFFile))
									{
										File.Delete(thePDFFile);
									}
									// The document is US Letter, 612 by 792 points. The title
									// paragraph and the plan image are its only content.
									iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);
									if (document != null)
									{
										fs = new FileStream(thePDFFile, FileMode.Create);
										if (fs != null)
										{
											iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fs);
											if (writer != null)
											{
												document.Open();
												string message = Title;
												// Courier is one of the standard PDF fonts, so with
												// embedding off no font file has to be bundled. The
												// paragraph shows the plan Title in 10-point type.
												iTextSharp.text.pdf.BaseFont baseFont = iTextSharp.text.pdf.BaseFont.CreateFont("Courier", "Cp1252", false);
												iTextSharp.text.Font font = new iTextSharp.text.Font(baseFont, 10, iTextSharp.text.Font.NORMAL);
												iTextSharp.text.Paragraph para = new iTextSharp.text.Paragraph(message, font);
												Stream stream = new MemoryStream();
												bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
												// Compress leaves the memory stream positioned at
												// its end. Rewinding lets Image.GetInstance read the
												// PNG bytes from the start.
												stream.Seek(0, SeekOrigin.Begin); 
												bitmap.Recycle();
												bitmap.Dispose();
												bitmap = null;
												iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(stream); 
												stream.Close();
												stream.Dispose();
												stream = null;
												// Both limits use the page width, so the image fits
												// inside a square. With Letter width 612 and
												// iTextSharp's default 36-point margins, it fits
												// within 540 by 540 points and keeps its aspect
												// ratio.
												gif.ScaleToFit(document.PageSize.Width - (document.LeftMargin + document.RightMargin), document.PageSize.Width - (document.LeftMargin + document.RightMargin));
												gif.Border = iTextSharp.text.Rectangle.BOX;
												gif.BorderColor = iTextSharp.text.BaseColor.Black;
												gif.BorderWidth = 5f;
												document.Add(para);
												document.Add(gif);
												// The document is closed before the stream so the
												// writer flushes the complete PDF into the file
												// first.
												document.Close();
												writer.Close();
												if (fs != null)
												{
													fs.Close();
													fs.Dispose();
													fs = null;
												}
												// The loading view is removed once the file is
												// complete, whether or not the later existence check
												// succeeds.
												ProPresenter.App.DisposeLoadingView();
												if (File.Exists(thePDFFile))
												{
													Java.IO.File file = new Java.IO.File(thePDFFile);
													Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
													this.View.Context.SendBroadcast(
														new Intent(Intent.ActionMediaScannerScanFile, uri));
												}
												else
												{
													Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
												}
											}
											else
											{
												Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
											}
										}
										else
										{
											Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
										}
									}
									else
									{
										Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
									}
								}
							catch 
							{
								// The half-written PDF is closed and removed, so it is neither
								// mailed nor reported as saved.
								if (fs != null)
								{
									fs.Close();
									File.Delete(thePDFFile);
								}
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't save PDF File \"" + Title + ".pdf\" to documents folder",ToastLength.Long).Show();
							}

							// Mailing runs after the inner try so that a PDF removed by the inner
							// catch is not attached. Instead, the missing file produces the
							// "Couldn't Create" toast.
							if (File.Exists(thePDFFile))
							{
								var message = new Xamarin.Essentials.EmailMessage
									{
										Subject = Title,
										Body = Title + " Companion Plan File as PDF",
									};
									message.Attachments.Add (new Xamarin.Essentials.EmailAttachment(thePDFFile));
									await Xamarin.Essentials.Email.ComposeAsync(message);
								}
								else
								{
									Toast.MakeText(this.View.Context,"Couldn't Create PDF File \"" + Title + ".pdf\" to Email",ToastLength.Long).Show();
								}

							} catch (Exception exc) {
								string err = exc.Message;
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't Create PDF File \"" + Title + ".pdf\" to Email",ToastLength.Long).Show();
							}
							break;
						case 6: // Save Plan as PDF in Documents...
							try 
							{
								// theFile and thePDFFile resolve to the same path. The outer
								// checks and the inner catch use theFile, while the writer uses
								// thePDFFile.
								string theFile = Path.Combine(ProPresenter.App.documentDir, Title + ".pdf");

								if (Title == "untitled")
								{
									Toast.MakeText(this.View.Context, "Please Save Companion Plan File Before Saving as a PDF", ToastLength.Long).Show();
									break;
								}

								Bitmap bitmap = BuildPlanImage(); 
								if (bitmap == null)
								{
									Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
									break;
								}
								Toast.MakeText(this.View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

								FileStream fs = null;
								try 
								{
									string thePDFFile = Path.Combine(ProPresenter.App.documentDir,Title + ".pdf");
									if (File.Exists(thePDFFile))
									{
										File.Delete(thePDFFile);
									}
									iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);
									if (document != null)
									{
										fs = new FileStream(thePDFFile, FileMode.Create);
										if (fs != null)
										{
											iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fs);
											if (writer != null)
											{
												document.Open();
												string message = Title;
												iTextSharp.text.pdf.BaseFont baseFont = iTextSharp.text.pdf.BaseFont.CreateFont("Courier", "Cp1252", false);
												iTextSharp.text.Font font = new iTextSharp.text.Font(baseFont, 10, iTextSharp.text.Font.NORMAL);
												iTextSharp.text.Paragraph para = new iTextSharp.text.Paragraph(message, font);
												Stream stream = new MemoryStream();
												bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
												stream.Seek(0, SeekOrigin.Begin); 
												bitmap.Recycle();
												bitmap.Dispose();
												bitmap = null;
												iTextSharp.text.Image gif = iTextSharp.text.Image.GetInstance(stream); 
												stream.Close();
												stream.Dispose();
												stream = null;
												gif.ScaleToFit(document.PageSize.Width - (document.LeftMargin + document.RightMargin), document.PageSize.Width - (document.LeftMargin + document.RightMargin));
												gif.Border = iTextSharp.text.Rectangle.BOX;
												gif.BorderColor = iTextSharp.text.BaseColor.Black;
												gif.BorderWidth = 5f;
												document.Add(para);
												document.Add(gif);
												document.Close();
												writer.Close();
												if (fs != null)
												{
													fs.Close();
													fs.Dispose();
													fs = null;
												}
												ProPresenter.App.DisposeLoadingView();
												if (File.Exists(thePDFFile))
												{
													Java.IO.File file = new Java.IO.File(thePDFFile);
													Android.Net.Uri uri = Android.Net.Uri.FromFile(file);
													this.View.Context.SendBroadcast(
														new Intent(Intent.ActionMediaScannerScanFile, uri));

													// After saving, the PDF is handed to whatever viewer
													// the system offers. A failure to launch one only
													// shows a toast, since the file is already saved.
													try 
													{
														Xamarin.Essentials.OpenFileRequest orequest = new Xamarin.Essentials.OpenFileRequest();
														orequest.File = new Xamarin.Essentials.ReadOnlyFile(thePDFFile);
														await Xamarin.Essentials.Launcher.OpenAsync(orequest);
													} catch {
														Toast.MakeText(this.View.Context,"Could not start PDF viewer.",ToastLength.Long).Show();
													}
												}
												else
												{
													Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
												}
											}
											else
											{
												Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
											}
										}
										else
										{
											Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
										}
									}
									else
									{
										Toast.MakeText(this.View.Context,"Could not create PDF.",ToastLength.Long).Show();
									}
								}
							catch 
							{
								// The half-written PDF is closed and removed, so it is not
								// reported as saved.
								if (fs != null)
								{
									fs.Close();
									File.Delete(theFile);
								}
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't save PDF File \"" + Title + ".pdf\" to documents folder",ToastLength.Long).Show();
							}
							// The saved or failed toast depends only on whether the file exists
							// after the build attempt, so a failure can show two toasts: one from
							// the catch and this one.
							if (File.Exists(theFile))
							{
								Toast.MakeText(this.View.Context,"PDF File \"" + Title + ".pdf\" saved to documents folder",ToastLength.Short).Show();
							}
							else
							{
								Toast.MakeText(this.View.Context,"Couldn't save PDF File \"" + Title + ".pdf\" to documents folder",ToastLength.Long).Show();
							}
							} catch {
								senddialog.Dismiss();
								Toast.MakeText(this.View.Context,"Couldn't save PDF File \"" + Title + ".pdf\" to documents folder",ToastLength.Long).Show();
							}
							break;
						case 7:
							if (Title == "untitled")
							{
								Toast.MakeText(this.View.Context,"Please save Companion Plan File before uploading to Cloud",ToastLength.Long).Show();
							}
							else
							{
								// The dialog is dismissed both through RunOnUiThread and through a
								// posted action before the share sheet is requested.
								this.Activity.RunOnUiThread(() => {
									senddialog.Dismiss();
								});
								this.View.Post(() => {
									senddialog.Dismiss();
								});

								// The share request is delayed by 500 ms and runs on the view's
								// queue, after the dismiss actions posted just above.
								this.View.PostDelayed(async () => {
									string theFile = Path.Combine(ProPresenter.App.documentDir, Title + ".plcx");
									if (File.Exists(theFile))
									{
										// A fixed rectangle at 100,100 sized 150 by 200 is passed
										// as the share request's presentation source bounds.
										Rectangle bounds = new Rectangle { X = 100,
											Width = 150,
											Height = 200,
											Y = 100 };
										if (System.IO.File.Exists (theFile)) 
											{ 
												var shareRequest = new Xamarin.Essentials.ShareFileRequest { 
													Title = "Share File", 
													File = new Xamarin.Essentials.ShareFile (theFile) }; 
												shareRequest.PresentationSourceBounds = new System.Drawing.Rectangle (bounds.X, bounds.Y, bounds.Width, bounds.Height); 
												await Xamarin.Essentials.Share.RequestAsync (shareRequest); 
											}
									}
								}, 500);
							}
							break;
						// Cancel only dismisses. The unconditional Dismiss after the switch also
						// runs, so the dialog gets dismissed twice.
						case 8:
							senddialog.Dismiss();
							break;
				}
				// Every item ends here, including those that left the switch early through break,
				// so the dialog always closes after a choice is handled.
				senddialog.Dismiss();
			};
			senddialog.SetTitle("Share Plan");
			senddialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
			int h = base.Resources.DisplayMetrics.HeightPixels;
			// The dialog is half the screen wide and full height, e.g. 540 by 1920 pixels on a
			// 1080 by 1920 display, and is centered by the gravity set below.
			senddialog.Window.SetLayout(base.Resources.DisplayMetrics.WidthPixels/2, h);
			listView.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));
			senddialog.SetContentView( listView );
			senddialog.Window.SetGravity(GravityFlags.Center);
			// Tapping outside the dialog or pressing back closes it without running any item.
			senddialog.SetCanceledOnTouchOutside(true);
			senddialog.SetCancelable(true);
			senddialog.Show();
			});

		}
	}
}
#pragma warning restore CS0436 // Type conflicts with imported type
