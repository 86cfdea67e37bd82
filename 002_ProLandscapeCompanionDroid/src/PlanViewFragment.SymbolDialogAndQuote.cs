using System;
using System.Collections.Generic;
using System.Linq;
using Android.Net;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Dialog;
using Android.Provider;
using Android.Graphics;
using Android.Content;
using Android.App;
using Android.Content.PM;
using MonoCross.Droid;
using Algorithms.UrlImageViewHelper;
using Mapping.cs;
using ProPresenter;
using SelectDetailDialog = Android.App.Dialog;
using File = System.IO.File;
using Environment = System.Environment;
using Section = Android.Dialog.Section;

using iTextSharp.text.pdf;
using iTextSharp.text;
using XamSvg;
using System.Reflection;
using Java.IO;

using Xamarin.Essentials;
using ProLandscapeCompanion;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using Android.Content.Res;


#if __UNIFIED__
using Android.Support.V4.App;
#endif

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
    {
        /// <summary>
        /// Static, so all instances share these values. They are used both as the popup's size and
        /// as its offset; the x offset is nPopWidth.
        /// </summary>
        public static int nPopWidth = 1;
		public static int nPopHeight = 1;
		public static int nPopY = 1;

		public class SolidShadow : Android.Views.View.DragShadowBuilder
		{
			readonly float width;
			readonly float height;
			readonly Paint paint;

			public SolidShadow(View view, Color color) : base(view) 
			{
				width = view.Width;
				height = view.Height;

				paint = new Paint();
				paint.Color = color;
				paint.SetStyle(Paint.Style.Fill);
			}

			public override void OnDrawShadow(Canvas canvas)
			{
				base.OnDrawShadow(canvas);
				canvas.DrawRect(0f, 0f, width, height, paint);
				View.Draw(canvas);
			}
		}


		public void SelectSymbolDialog(string sSymbol, int nObjectID, int nType = 1)
        {
            try
            {
				int[] items = typeof(Resource.Raw)
									.GetFields()
									.Where(f => f.IsLiteral)
									.Select(f => (int)f.GetRawConstantValue())
									.ToArray();

				string[] sFileNames = typeof(Resource.Raw)
										.GetFields()
										.Select(f => f.Name)
										.ToArray();

				if (SelectSymDialog != null)
				{
					SelectSymDialog.Hide();
					SelectSymDialog.Dismiss();
					SelectSymDialog.Dispose();
					SelectSymDialog = null;
				}
				
                Section sectionOne = new Section("Select Symbol For: " + sSymbol);

				#region Add Records to Section
				for (int ii = 0; ii < items.Length; ii++)
				{
					try
					{
						bool bSVG = false;
						int rscid = items[ii];
						string sRscName = string.Empty;
						if (ii < sFileNames.Length)
						{
							sRscName = sFileNames[ii];
						}

						if (nType == 1 && !sRscName.Contains("_1"))
						{
							continue;
						}

						if (nType == 2 && !sRscName.Contains("_2"))
						{
							continue;
						}

						if (nType == 3 && !sRscName.Contains("_3"))
						{
							continue;
						}

						Bitmap svg_image = XamSvg.SvgFactory.GetBitmap(this.View.Context.Resources, items[ii], 60, 60, ref bSVG, null);

						if (svg_image != null)
						{
							ImageStringElement symbol = new ImageStringElement(svg_image);
							symbol.Click += (sender, e) =>
							{
								// hide outer window
								Activity.RunOnUiThread(() =>
								{
									if (plantDBDialog != null)
									{
										plantDBDialog.Hide();
									}
								});

								Activity.RunOnUiThread(() =>
								{
									if (plantDBDialog != null)
									{
										plantDBDialog.Hide();
										plantDBDialog.Dismiss();
										plantDBDialog.Dispose();
										plantDBDialog = null;
                                    }
                                });
                                
								nSymbolChangeID = symbol.nIndex;

                                Activity.RunOnUiThread(() =>
                                {
                                    if (plantDBDialog != null)
                                    {
                                        plantDBDialog.Hide();
                                    }
                                });

                                if (nSymbolChangeID > -1)
                                {
									if (dbArray != null)
									{
										dbArray.ClearArray();
									}
									
									Activity.RunOnUiThread(() =>
									{
										Toast.MakeText(this.View.Context, "Changing symbol for: " + symbol.sName + "...", ToastLength.Short).Show();
									});

									this.View.PostDelayed(async () =>
									{
										try
										{
											await ChangePlanSymbol((int)symbol.Tag, symbol.nIndex, symbol.sName);
											await GetSymbolsFromDatabase(false);
                                        }
                                        catch
                                        {
                                            Toast.MakeText(this.View.Context, "Couldn't change symbol", ToastLength.Long).Show();
                                        }
									}, 500);
                                }

								this.View.Post(() =>
								{
									if (SelectSymDialog != null)
									{
										SelectSymDialog.Hide();
										SelectSymDialog.Dismiss();
									}
								});
							};
							symbol.Tag = nObjectID;
							symbol.nIndex = rscid;
							symbol.FontSizeLarge = 16;
							symbol.FontSizeSmall = 14;
							string sType = "Tree: ";
							if (nType == 2) 
							{ 
								sType = "Shrub: "; 
							}
							if (nType == 3) 
							{ 
								sType = "Flower: "; 
							}
							symbol.TextTop = sType + sRscName;
							symbol.sName = sRscName;
							sectionOne.Add(symbol);
						}
                    }
                    catch { }
                }
				#endregion

				#region Setup Exit Button
				Section exitbutton = new Section("");
                StringElement manageFav = new StringElement("Exit", Resource.Drawable.closeButton);
                manageFav.FontSize = 28;
                manageFav.FontColor = Color.Blue;
                manageFav.bCenter = true;
                manageFav.Click += (sender, e) =>
                {
                    try
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                if (SelectSymDialog != null)
                                {
                                    SelectSymDialog.Hide();
                                    SelectSymDialog.Dismiss();
                                }
                            }
                            catch { }
                        });
                    }
					catch { }
				};
				exitbutton.Add(manageFav);
				#endregion

				var root = new RootElement("Objects")
				{
					exitbutton,
					sectionOne
				};

				DialogAdapter adapter = new DialogAdapter(this.View.Context, root);
				ListView lv = new ListView(this.View.Context);
				lv.Adapter = adapter;

				this.View.Post(() =>
				{
					SelectSymDialog = new SelectDetailDialog(this.View.Context, Android.Resource.Style.Theme);
					SelectSymDialog.SetTitle("Select Plan Symbol For Favorite Object");
					SelectSymDialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

					var l = (int)(Resources.DisplayMetrics.WidthPixels * .5);
					SelectSymDialog.Window.SetLayout(l, Resources.DisplayMetrics.HeightPixels);

					lv.SetBackgroundColor(Android.Graphics.Color.Argb(255, 200, 200, 200));

					SelectSymDialog.SetContentView(lv);
					SelectSymDialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
					SelectSymDialog.SetCanceledOnTouchOutside(true);
					SelectSymDialog.SetCancelable(true);
					SelectSymDialog.Show();
					SelectSymDialog.DismissEvent += (sender, e) =>
					{
						try
						{
							if (SelectSymDialog != null)
							{
								SelectSymDialog.Hide();
								SelectSymDialog.Dismiss();
								SelectSymDialog.Dispose();
								SelectSymDialog = null;
							}
						}
						catch { }
					};
				});
            }
            catch
            {
                Toast.MakeText(this.View.Context, "Couldn't open symbol change dialog", ToastLength.Long).Show();
            }
        }

		public PlanPopoverExpandableListView GetPELV()
		{
			if (popover != null)
			{
				return popover;
			}

			return null;
		}

		public async void SendQuote()
		{
			try
			{
				int nDWidth = this.Resources.DisplayMetrics.WidthPixels;

				var percentHeight = (int)Math.Max(400, Resources.DisplayMetrics.HeightPixels * 0.5);
				var nDHeight = percentHeight;

				var dlg = new Android.App.Dialog(this.View.Context, Android.Resource.Style.ThemeDeviceDefaultLightNoActionBar);
				dlg.SetCanceledOnTouchOutside(true);
				dlg.SetCancelable(true);
				dlg.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustResize);
				dlg.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

				LinearLayout mlayout = new LinearLayout(this.View.Context);
				var inflater = (LayoutInflater)this.View.Context.GetSystemService(Android.Content.Context.LayoutInflaterService);

				View contentView = inflater.Inflate(Resource.Layout.quote_content, null);
				mlayout.AddView(contentView);

				TextView text1 = (TextView)contentView.FindViewById(Resource.Id.text1);
				text1.LayoutParameters = new ListView.LayoutParams(ListView.LayoutParams.WrapContent, ListView.LayoutParams.WrapContent);
				text1.Text = "Quick Quote";
				text1.Invalidate();

				TextView text2 = (TextView)contentView.FindViewById(Resource.Id.text2);
                string sQuoteTitle = "";

                double fQuoteTotal = 0.00;
				text2.Text = "Quote For:" + Environment.NewLine + sQuoteTitle +
					Environment.NewLine + Environment.NewLine +
					"Total: " + string.Format("{0:C}", fQuoteTotal);

				var list1 = new List<string> { "mail", "send", "notepad" };

				ArrayAdapter<string> adapter1 = new ArrayAdapter<string>
					(this.View.Context, Resource.Layout.list_item, list1);

				ListView lv1 = (ListView)(ViewGroup)contentView.FindViewById(Resource.Id.listview1);
				lv1.Adapter = adapter1;

				LayoutInflater listInflater = (LayoutInflater)this.View.Context.GetSystemService(Android.Content.Context.LayoutInflaterService);
				View proposalView = listInflater.Inflate(Resource.Layout.proposal_layout, null);
				mlayout.AddView(proposalView);

				TextView label = (TextView)(proposalView.FindViewById(Resource.Id.text1));

				ListView proposalList = (ListView)(proposalView.FindViewById(Resource.Id.listView1));
				proposalList.LayoutParameters = new LinearLayout.LayoutParams(nDWidth / 2, nDHeight);

				UrlImageViewHelper helper = UrlImageViewHelper.SetUrlDrawableAsync(label, "https://www.vendor.example/downloads/logo.png");

				string sURL1 = "https://www.vendor.example/downloads/logo.png";
				StringElement image1 = new StringElement(Resource.Drawable.defbg);
				image1.imgURI = sURL1;
				image1.FontSize = 28;
				image1.FontColor = Color.Green;
				image1.Click += (sender, e) =>
				{
					Mapping.cs.Utilities.OpenLinkInEmbeddedBrowser("https://www.vendor.example/index.php", "ProLand");
				};

				string sURL2 = "https://partner.example/app/images/partner_logo.png";
				StringElement image2 = new StringElement(Resource.Drawable.defbg);
				image2.imgURI = sURL2;
				image2.FontSize = 28;
				image2.FontColor = Color.Blue;
				image2.Click += (sender, e) =>
				{
					Mapping.cs.Utilities.OpenLinkInEmbeddedBrowser("https://www.vendor.example/app/BannerDesigner.aspx", "Banner Partner");
				};

				Section h1 = new Section("");
				h1.Add(image1);
				h1.Add(image2);

				Section sectionOne = new Section("Proposal");

				#region Add Records to Section
				List<int> aiObjectID = new List<int>();
                List<string> asObjectName = new List<string>();
                List<double> aiObjectCount = new List<double>();
                List<double> aiObjectPrice = new List<double>();
                List<string> asObjectSize = new List<string>();
                for (int ii = 0; ii < 5; ii++)
				{
					try
					{
						Bitmap svg_image = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.defbg);

						ImageStringElement e = new ImageStringElement(svg_image);
						e.Click += delegate
						{
							try
							{
								Android.App.Dialog editdialog = new Android.App.Dialog(this.View.Context, Android.Resource.Style.ThemeDeviceDefaultLightNoActionBar);

								ListView editMenu = new ListView(this.View.Context);
								var editItems = new string[] { "Edit Quantity", "Edit Price", "Edit Size", "Cancel" };
								var editAdapter = new ArrayAdapter<string>(this.View.Context, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, editItems);
								editMenu.Adapter = editAdapter;
								editMenu.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs eventArgs) =>
								{
									if (eventArgs != null)
									{
										if (eventArgs.Position == 0)
										{
											// Code here to edit quantity
											PaintClipListDialog(Convert.ToInt32(e.Tag));
										}

										if (eventArgs.Position == 1)
										{
											// Code here to edit price per item
											PaintPriceListDialog(Convert.ToInt32(e.Tag));
										}

										if (eventArgs.Position == 2)
										{
											// Code here to edit object size
											PaintSizeListDialog(Convert.ToInt32(e.Tag));
										}

										editdialog.Dismiss();
									}
								};

								editdialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));

								editdialog.Window.SetLayout(nDWidth / 2, nDHeight);

								editMenu.SetBackgroundColor(Android.Graphics.Color.Argb(235, 200, 200, 200));

								editdialog.SetContentView(editMenu);
								editdialog.Window.SetGravity(GravityFlags.Center);
								editdialog.SetCanceledOnTouchOutside(true);
								editdialog.SetCancelable(true);
								editdialog.Show();

							}
							catch (System.Exception ex)
							{
								var message = ex.Message;
								Toast.MakeText(this.View.Context, "Couldn't open edit menu", ToastLength.Long).Show();
							}
						};
						e.Tag = Mapping.cs.ObjectFinder.Instance.ObjectTypeID;
						e.nIndex = -1;
						e.FontSizeLarge = 16;
						e.FontSizeSmall = 14;
						string sType = "Tree: ";
						if (Mapping.cs.Utilities.ObjectTypeFromSymbol(Mapping.cs.Utilities.GetSymbolFromObjectType(Mapping.cs.ObjectFinder.Instance.ObjectTypeID)) == 2)
						{
							sType = "Shrub: ";
						}
						if (Mapping.cs.Utilities.ObjectTypeFromSymbol(Mapping.cs.Utilities.GetSymbolFromObjectType(Mapping.cs.ObjectFinder.Instance.ObjectTypeID)) == 3)
						{
							sType = "Flower: ";
						}
						e.TextTop = sType + Mapping.cs.ObjectFinder.Instance.ObjectCategory;
						e.sName = Mapping.cs.ObjectFinder.Instance.ObjectCategory;

						aiObjectID.Add(Mapping.cs.ObjectFinder.Instance.ObjectID);
						asObjectName.Add(e.sName);
						aiObjectCount.Add(1.0);
						aiObjectPrice.Add(60.00);
						asObjectSize.Add("#1 container");

						sectionOne.Add(e);
					}
					catch { }
				}
				#endregion

				MultilineEntryElement quotefor = new MultilineEntryElement("Quote For", sQuoteTitle);
				quotefor.Changed += (sender, e) =>
				{
					sQuoteTitle = quotefor.Value;
					string sTotal = string.Format("{0:C}", fQuoteTotal);
					text2.Text = "Quote For:" + Environment.NewLine + sQuoteTitle +
						Environment.NewLine + Environment.NewLine +
						"Total: " + sTotal;
					text2.Invalidate();
				};

				MultilineEntryElement notes = new MultilineEntryElement("Notes", string.Empty);

				Section quoteInfo = new Section("Quote");
				quoteInfo.Add(quotefor);
				quoteInfo.Add(notes);

				Section exitbutton = new Section("");
				StringElement closeQuote = new StringElement("Exit", Resource.Drawable.closeButton);
				closeQuote.FontSize = 28;
				closeQuote.FontColor = Color.Blue;
				closeQuote.bCenter = true;
				closeQuote.Click += (sender, e) =>
				{
					if (dlg != null)
					{
						dlg.Dismiss();
					}
				};
				exitbutton.Add(closeQuote);

				var proposal = new RootElement("Proposal")
				{
					exitbutton,
					h1,
					quoteInfo,
					sectionOne
				};

				DialogAdapter adapter2 = new DialogAdapter(this.View.Context, proposal);
				proposalList.Adapter = adapter2;

				lv1.ItemClick += (sender, e) =>
				{
					if (e != null)
					{
						SendQuoteAs(e.Position, asObjectName, aiObjectCount, aiObjectPrice, asObjectSize, sQuoteTitle, notes);
					}
				};

				this.View.Post(() =>
				{
					dlg.SetTitle("Send Quote");
					dlg.Window.SetLayout(nDWidth, nDHeight);

					dlg.SetContentView(mlayout);
					dlg.Window.SetGravity(GravityFlags.Top);
					dlg.SetCanceledOnTouchOutside(true);
					dlg.SetCancelable(true);
					dlg.Show();

					dlg.DismissEvent += (sender, e) =>
					{
						Save();
					};
				});
			}
			catch
			{
				Toast.MakeText(this.View.Context, "Couldn't open Send Quote", ToastLength.Long).Show();
			}
		}

		/// <summary>
		/// Sends the quote made of these lists, title and notes: nPosition 0 e-mails it, 1 shares it
		/// as a PDF and 2 opens it as a PDF.
		/// </summary>
		public async void SendQuoteAs(int nPosition, List<string> asObjectName, List<double> aiObjectCount, List<double> aiObjectPrice, List<string> asObjectSize, string sQuoteTitle, MultilineEntryElement notes)
		{
			string sBody = string.Empty;
			double fQuoteTotal = 0.00;
			try
			{
				if (nPosition == 0)
				{
					// Code here to email message
					if (string.IsNullOrEmpty(sQuoteTitle))
					{
						sQuoteTitle = this.Title;
					}

					if (!string.IsNullOrEmpty(sQuoteTitle))
					{
						string title = "Quote For " + sQuoteTitle;

						sBody = string.Empty;
						InfoDataItem infoData = new InfoDataItem();
                        ProPresenter.ObjectFinder.Instance.GetInfoData(infoData);

                        if (!string.IsNullOrEmpty(infoData.Company))
                        {
                            sBody += infoData.Company + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(infoData.Address1))
                        {
                            sBody += infoData.Address1 + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(infoData.Address2))
                        {
                            sBody += infoData.Address2 + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(infoData.City))
                        {
                            sBody += infoData.City + " ";
                        }

                        if (!string.IsNullOrEmpty(infoData.State))
                        {
                            sBody += infoData.State + ", ";
                        }

                        if (!string.IsNullOrEmpty(infoData.Zip))
                        {
                            sBody += infoData.Zip;
                        }

                        if (!string.IsNullOrEmpty(infoData.Phone))
                        {
                            sBody += Environment.NewLine + infoData.Phone;
                        }

                        if (!string.IsNullOrEmpty(infoData.Salesperson))
                        {
                            sBody += ", Salesperson: " + infoData.Salesperson;
                        }
                        
                        sBody += Environment.NewLine +
                            Environment.NewLine;

						sBody += "Quote For " + sQuoteTitle +
							Environment.NewLine +
							Environment.NewLine;

						fQuoteTotal = 0.00;
                        for (int ii = 0; ii < aiObjectCount.Count; ii++)
						{
							if (aiObjectPrice != null)
							{
								if (ii < aiObjectPrice.Count)
								{
									string sLine = "";
									
                                    string sCount = string.Format("{0}", aiObjectCount[ii]);
									string sSize = asObjectSize[ii];
									string sPrice = string.Format("{0}", aiObjectPrice[ii]);

									sLine = sCount + " - " + asObjectName[ii] + "  ";
									double nCurrency = Convert.ToDouble(sPrice);
									string sCurrency = string.Format("{0:C}", nCurrency);
									string sLine2 = sCurrency + " " + sSize;
									sLine += sLine2;

									double fTotal = aiObjectCount[ii] * aiObjectPrice[ii];
									string sTotal = string.Format("{0:C}", fTotal);

									int spaces = 80 - (sLine.Length + sTotal.Length);
									for (int jj = 0; jj < spaces; jj++)
									{
										sLine += " ";
									}
									sLine += sTotal;

									sBody += sLine + Environment.NewLine;

									fQuoteTotal += fTotal;
								}
							}
						}

                        string sNotes = notes.Value;
                        if (!string.IsNullOrEmpty(sNotes))
                        {
                            sBody += Environment.NewLine + sNotes + Environment.NewLine;
                        }

                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);
						sBody += Environment.NewLine +
							"Quote Total " + sQuoteTotal;

						var email = new Xamarin.Essentials.EmailMessage
						{
							Subject = title,
							Body = sBody
						};

						await Xamarin.Essentials.Email.ComposeAsync(email);
					}
                }

				if (nPosition == 1)
				{
					// Code here to share PDF
					Toast.MakeText(this.View.Context, "Creating sharing content, please wait...", ToastLength.Long).Show();

					if (string.IsNullOrEmpty(sQuoteTitle))
					{
						sQuoteTitle = this.Title;
					}

					if (!string.IsNullOrEmpty(sQuoteTitle))
					{
						string title = "Quote For " + sQuoteTitle;

						sBody = string.Empty;
						InfoDataItem infoData = new InfoDataItem();
						ProPresenter.ObjectFinder.Instance.GetInfoData(infoData);

						if (!string.IsNullOrEmpty(infoData.Company))
						{
							sBody += infoData.Company + Environment.NewLine;
						}

						if (!string.IsNullOrEmpty(infoData.Address1))
						{
							sBody += infoData.Address1 + Environment.NewLine;
						}

						if (!string.IsNullOrEmpty(infoData.Address2))
						{
							sBody += infoData.Address2 + Environment.NewLine;
						}

						if (!string.IsNullOrEmpty(infoData.City))
						{
							sBody += infoData.City + " ";
						}

						if (!string.IsNullOrEmpty(infoData.State))
						{
							sBody += infoData.State + ", ";
						}

						if (!string.IsNullOrEmpty(infoData.Zip))
						{
							sBody += infoData.Zip;
						}

                        if (!string.IsNullOrEmpty(infoData.Phone))
                        {
                            sBody += Environment.NewLine + infoData.Phone;
                        }

                        if (!string.IsNullOrEmpty(infoData.Salesperson))
                        {
                            sBody += ", Salesperson: " + infoData.Salesperson;
                        }
                        
                        sBody += Environment.NewLine +
							Environment.NewLine;

						sBody += "Quote For " + sQuoteTitle +
							Environment.NewLine +
							Environment.NewLine;

						fQuoteTotal = 0.00;
                        for (int ii = 0; ii < aiObjectCount.Count; ii++)
						{
							if (aiObjectPrice != null)
							{
								if (ii < aiObjectPrice.Count)
								{
                                    string sLine = "";

									string sCount = string.Format("{0}", aiObjectCount[ii]);
									string sSize = asObjectSize[ii];
									string sPrice = string.Format("{0}", aiObjectPrice[ii]);

									sLine = sCount + " - " + asObjectName[ii] + "  ";
									double nCurrency = Convert.ToDouble(sPrice);
									string sCurrency = string.Format("{0:C}", nCurrency);
									string sLine2 = sCurrency + " " + sSize;
									sLine += sLine2;

									double fTotal = aiObjectCount[ii] * aiObjectPrice[ii];
									string sTotal = string.Format("{0:C}", fTotal);

									int spaces = 80 - (sLine.Length + sTotal.Length);
									for (int jj = 0; jj < spaces; jj++)
									{
										sLine += " ";
									}
									sLine += sTotal;
									
									sBody += sLine + Environment.NewLine;

									fQuoteTotal += fTotal;
									
								}
							}
						}

                        string sNotes = notes.Value;
                        if(!string.IsNullOrEmpty(sNotes))
                        {
                            sBody += Environment.NewLine + sNotes + Environment.NewLine;
                        }

                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);
						sBody += Environment.NewLine +
							"Quote Total " + sQuoteTotal;
					}

					string sFile = System.IO.Path.Combine(ProPresenter.App.documentDir, this.Title + ".pdf");

					if (File.Exists(sFile))
					{
						File.Delete(sFile);
					}

					Document doc = new Document(iTextSharp.text.PageSize.Letter);
					FileStream fs = new FileStream(sFile, FileMode.Create);
					PdfWriter writer = PdfWriter.GetInstance(doc, fs);
					doc.Open();

					BaseFont bf = BaseFont.CreateFont(BaseFont.COURIER, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
					iTextSharp.text.Font font = new iTextSharp.text.Font(bf, 10, iTextSharp.text.Font.NORMAL);
					Paragraph p = new Paragraph(sBody, font);

					doc.Add(p);
					doc.Close();
					writer.Close();

					if (fs != null)
					{
						fs.Close();
						fs.Dispose();
						fs = null;
					}

					if (File.Exists(sFile))
					{
						Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(sFile));
						Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile, uri);
						this.View.Context.SendBroadcast(mediaScanIntent);

						Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
						{
							await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                            {
                                Title = "Share",
                                File = new ShareFile(sFile)
                            });
						});
					}
				}

				if (nPosition == 2)
				{
					// Code here to edit pdf file
					Toast.MakeText(this.View.Context, "Creating PDF, please wait...", ToastLength.Long).Show();

					if (string.IsNullOrEmpty(sQuoteTitle))
					{
						sQuoteTitle = this.Title;
					}

					if(!string.IsNullOrEmpty(sQuoteTitle))
					{
						string title = "Quote For " + sQuoteTitle;

						sBody = string.Empty;
                        InfoDataItem infoData = new InfoDataItem();
                        ProPresenter.ObjectFinder.Instance.GetInfoData(infoData);

                        if (!string.IsNullOrEmpty(infoData.Company))
                        {
                            sBody += infoData.Company + Environment.NewLine;
                        }

                        if (!string.IsNullOrEmpty(infoData.Address1))
                        {
                            sBody += infoData.Address1 + Environment.NewLine;
                        }

						if (!string.IsNullOrEmpty(infoData.Address2))
						{
							sBody += infoData.Address2 + Environment.NewLine;
						}

						if (!string.IsNullOrEmpty(infoData.City))
						{
							sBody += infoData.City + " ";
						}

						if (!string.IsNullOrEmpty(infoData.State))
						{
							sBody += infoData.State + ", ";
						}

						if (!string.IsNullOrEmpty(infoData.Zip))
						{
							sBody += infoData.Zip;
						}

                        if (!string.IsNullOrEmpty(infoData.Phone))
                        {
                            sBody += Environment.NewLine + infoData.Phone;
                        }

                        if (!string.IsNullOrEmpty(infoData.Salesperson))
                        {
                            sBody += ", Salesperson: " + infoData.Salesperson;
                        }
                        
                        sBody += Environment.NewLine +
							Environment.NewLine;

						sBody += "Quote For " + sQuoteTitle +
							Environment.NewLine +
							Environment.NewLine;

						
                        fQuoteTotal = 0.00;
                        for (int ii = 0; ii < aiObjectCount.Count; ii++)
						{
							if (aiObjectPrice != null)
							{
								if (ii < aiObjectPrice.Count)
								{
									string sLine = "";

                                    string sCount = string.Format("{0}", aiObjectCount[ii]);
									string sSize = asObjectSize[ii];
									string sPrice = string.Format("{0}", aiObjectPrice[ii]);

									sLine = sCount + " - " + asObjectName[ii] + "  ";
									double nCurrency = Convert.ToDouble(sPrice);
									string sCurrency = string.Format("{0:C}", nCurrency);
									string sLine2 = sCurrency + " " + sSize;
									sLine += sLine2;

									double fTotal = aiObjectCount[ii] * aiObjectPrice[ii];
									string sTotal = string.Format("{0:C}", fTotal);

									int spaces = 80 - (sLine.Length + sTotal.Length);
									for (int jj = 0; jj < spaces; jj++)
									{
										sLine += " ";
									}
									sLine += sTotal;

									sBody += sLine + Environment.NewLine;

									fQuoteTotal += fTotal;
								}
							}
						}

                        string sNotes = notes.Value;
                        if (!string.IsNullOrEmpty(sNotes))
                        {
                            sBody += Environment.NewLine + sNotes + Environment.NewLine;
                        }

                        string sQuoteTotal = string.Format("{0:C}", fQuoteTotal);
						sBody += Environment.NewLine +
							"Quote Total " + sQuoteTotal;
					}

					string sFile = System.IO.Path.Combine(ProPresenter.App.documentDir, this.Title + ".pdf");

					if (File.Exists(sFile))
					{
						File.Delete(sFile);
					}

					Document doc = new Document(iTextSharp.text.PageSize.Letter);
					FileStream fs = new FileStream(sFile, FileMode.Create);
					PdfWriter writer = PdfWriter.GetInstance(doc, fs);
					doc.Open();

					BaseFont bf = BaseFont.CreateFont(BaseFont.COURIER, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
					iTextSharp.text.Font font = new iTextSharp.text.Font(bf, 10, iTextSharp.text.Font.NORMAL);
					Paragraph p = new Paragraph(sBody, font);

					doc.Add(p);
					doc.Close();
					writer.Close();

					if (fs != null)
					{
						fs.Close();
						fs.Dispose();
						fs = null;
					}

					ProPresenter.App.DisposeLoadingView();

					if (File.Exists(sFile))
					{
						Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(sFile));
						Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile, uri);
						this.View.Context.SendBroadcast(mediaScanIntent);

						try
						{
							await Xamarin.Essentials.Launcher.OpenAsync(
								new Xamarin.Essentials.OpenFileRequest
								{
									File = new Xamarin.Essentials.ReadOnlyFile(sFile)
								});
						}
						catch
						{
							Toast.MakeText(this.View.Context, "Could not start PDF viewer.", ToastLength.Long).Show();
						}
					}
					else
					{
						Toast.MakeText(this.View.Context, "Could not create PDF.", ToastLength.Long).Show();
					}
				}
			}
			catch
			{
				Toast.MakeText(this.View.Context, "Couldn't send quote", ToastLength.Long).Show();
			}
		}
	}
}
