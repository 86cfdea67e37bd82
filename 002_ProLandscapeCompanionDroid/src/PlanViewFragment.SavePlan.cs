/*
 * Saves the current plan as a ".plcx" XML file in the app's document directory, using a dialog
 * that asks for a plan name. ShowSaveAsDialog builds the dialog from Android.Dialog elements. It
 * checks the name for emptiness, invalid characters and an existing file, then calls SavePlanXml.
 * SavePlanXml flattens the fragment's point lists and plant symbols into a PlanXML or OldPlanXML
 * object and serializes it. The dialog and the save share the bIsDirty and bCancelExit flags, and
 * the "No" button reads the back, home, show and design flags to finish a pending exit without
 * saving.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Dialog;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
    public partial class PlanViewFragment : MonoCross.Droid.MXFragmentView<InteractivePlan>
	{
		public void ShowSaveAsDialog(bool bSaveDesignOnExit=false)
		{
			ClearSelectedButtons();

			bCancelExit = false;
			// Becomes true only when the plan has a title other than "untitled" and a file with
			// that title exists. It decides whether the plain Save button appears and whether
			// saving under the same name skips the overwrite prompt.
			bool bFoundExistingIsCurrent = false;

			Dialog dialog = new Dialog(this.View.Context, Resource.Style.AlertDialogTheme);

			// Starts as the current title, or empty for an untitled plan, so an untitled plan
			// can't be saved until a name is typed. The Changed handler keeps fName in step with
			// the field, and every button reads fName.
			string fName = "";
			if (Title != "untitled")
			{
				fName = Title;
				String sTryFilename = System.IO.Path.Combine(App.documentDir, fName + ".plcx");
				if (System.IO.File.Exists(sTryFilename))
					bFoundExistingIsCurrent = true;
			}

			// Captured by both SaveNamed functions and the dismiss handler, so it carries the
			// result of a save out to the code that runs when the dialog closes.
			bool bSave = false;

			Section sectHeader = new Section();
			EntryElement fileName = new EntryElement("Plan Name:", fName, 17);
			fileName.Hint = "Plan Name";
			if (Title != "untitled")
				fileName.Hint = Title;

			fileName.Changed += (sender, e) => 
			{
				fName = fileName.Value;
			};

			sectHeader.Add(fileName);

			Section sectSave = new Section();
			ButtonElement saveButton = new ButtonElement("Save Plan", (o, e) => 
			{
				if (string.IsNullOrEmpty(fName))
				{
					App.ShowAlertDialog("No Plan Name Entered.", "Please enter a Plan name to save the plan.", false);
					return;
				}

				var plan_name = fName;
				// IndexOfAny gives the position of the first disallowed character, so only that
				// one is named in the alert. The dialog stays open for another try.
				var inds = plan_name.IndexOfAny(InteractiveDesignActivity.GraphicsUtility.GetInvalidFileNameCharacters());
				if (inds >= 0)
				{
					var numResponseOnDialog = "Invalid File Name.  The name has an invalid character of: \"" + (plan_name[inds].ToString()) + "\"";
					App.ShowAlertDialog(numResponseOnDialog, "Please re-enter file name without invalid characters.", false);
					return;
				}

				// The overwrite prompt is skipped only when the name is still the current title,
				// whether saving on exit or when that title already named an existing file.
				bool bTry = true;
				// Example: the title is "Patio" and Patio.plcx exists. Keeping the name "Patio"
				// sets bTry to false, so the file is overwritten without asking. Typing "Deck"
				// when Deck.plcx exists shows the Yes/Cancel prompt instead.
				if (bSaveDesignOnExit && plan_name == Title)
					bTry = false;
				if (bFoundExistingIsCurrent && plan_name == Title)
					bTry = false;
				if (bTry)
				{
					String sTryFilename = System.IO.Path.Combine(App.documentDir, plan_name + ".plcx");
					if (System.IO.File.Exists(sTryFilename))
					{
						// Yes runs SaveNamed. Cancel closes only the prompt and leaves the save
						// dialog open with the typed name. The return below stops the direct save.
						Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);   
						builder.SetPositiveButton("Yes", delegate(object a, DialogClickEventArgs b) 
						{ 
							builder.Dispose(); 
							SaveNamed();
						});
						builder.SetNegativeButton("Cancel", delegate(object a, DialogClickEventArgs b) { builder.Dispose(); });
						String sPlanFilename = "Plan Name '" + plan_name + "' Already Exists";
						String sOverWriteFilename = "Overwrite Plan '" + plan_name + "'?";
						builder.SetTitle(sPlanFilename);    
						builder.SetMessage(sOverWriteFilename);
						builder.SetCancelable(true);
						builder.Create().Show();
						return;
					}
				}

				SaveNamed();
				// A local function, so the prompt's Yes handler and the direct path share one
				// sequence using the captured plan_name. The dialog closes before the write, and
				// the title change is queued on the view. bSave is read from bIsDirty afterwards
				// because SavePlanXml clears bIsDirty when the write gets through.
				void SaveNamed()
				{
					dialog.Dismiss();

					this.View.Invalidate();
					this.View.Post(() =>
						{
							MainActivity._legacybar.Title = plan_name;
							Title = plan_name;
						});

					String fixname = System.IO.Path.Combine(App.documentDir, plan_name + ".plcx");
					SavePlanXml(fixname);
					bSave = !bIsDirty;
				}
			});

			ButtonElement saveAsButton = new ButtonElement("Save Plan As", (o, e) => 
			{
				if (string.IsNullOrEmpty(fName))
				{
					App.ShowAlertDialog("No Plan Name Entered.", "Please enter a Plan name to save the plan.", false);
					return;
				}

				// If the plan is already saved and the name is unchanged, Save As only moves focus
				// back to the name field, so a new name must be typed. The plain Save button
				// covers the same-name case.
				if (bFoundExistingIsCurrent && fName == Title)
				{
					fileName.SetFocus();
					return;
				}

				var plan_name = fName;
				var inds = plan_name.IndexOfAny(InteractiveDesignActivity.GraphicsUtility.GetInvalidFileNameCharacters());
				if (inds >= 0)
				{
					var numResponseOnDialog = "Invalid File Name.  The name has an invalid character of: \"" + (plan_name[inds].ToString()) + "\"";
					App.ShowAlertDialog(numResponseOnDialog, "Please re-enter file name without invalid characters.", false);
					return;
				}

				// Save As has no same-name skip, so any existing file under the chosen name brings
				// up the overwrite prompt.
				String sTryFilename = System.IO.Path.Combine(App.documentDir, plan_name + ".plcx");
				if (System.IO.File.Exists(sTryFilename))
				{
					Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this.View.Context);   
					builder.SetPositiveButton("Yes", delegate(object a, DialogClickEventArgs b) 
					{ 
						builder.Dispose(); 
						SaveNamed();
					});
					builder.SetNegativeButton("Cancel", delegate(object a, DialogClickEventArgs b) { builder.Dispose(); });
					String sPlanFilename = "Plan Name '" + plan_name + "' Already Exists";
					String sOverWriteFilename = "Overwrite Plan '" + plan_name + "'?";
					builder.SetTitle(sPlanFilename);    
					builder.SetMessage(sOverWriteFilename);
					builder.SetCancelable(true);
					builder.Create().Show();
					return;
				}

				SaveNamed();
				void SaveNamed()
				{
					dialog.Dismiss();

					this.View.Invalidate();
					this.View.Post(() =>
						{
							MainActivity._legacybar.Title = plan_name;
							Title = plan_name;
						});

					String fixname = System.IO.Path.Combine(App.documentDir, plan_name + ".plcx");
					SavePlanXml(fixname);
					bSave = !bIsDirty;
				}
			});

			// Discards the changes and finishes whichever exit was pending. Exceptions in this
			// handler are swallowed.
			ButtonElement noButton = new ButtonElement("No", (o, e) => 
			{
				try
				{
					bSave = false;
					bCancelExit = false;

					base.Activity.RunOnUiThread (() => 
					{
						dialog.Dismiss ();
					});

					// The back-key branch runs independently of the other branches and hands the
					// key press back to the activity once bIsDirty is false.
					if (bBackKeyPressed)
					{
						bBackKeyPressed = false;
						bCancelExit = false;
						bIsDirty = false;
						base.Activity.OnBackPressed();
					}
					// Design wins over show, and show over home, because each earlier test
					// excludes the later flags. Each branch clears the shared MainActivity view
					// references and picks a drop-down position: home 0, show 1, design 2.
					// Example: with show and home both set and design not set, only the show
					// branch runs; it selects 1 and clears both flags.
					if (bHomePressed && !bShowPressed && !bDesignPressed)
					{
						bHomePressed = false;
						bCancelExit = false;
						bIsDirty = false;
						ProLandscapeCompanion.Droid.MainActivity.homeView = null;
						ProLandscapeCompanion.Droid.MainActivity.designView = null;
						ProLandscapeCompanion.Droid.MainActivity.designList = null;
						ProLandscapeCompanion.Droid.MainActivity.presentationList = null;
						ProLandscapeCompanion.Droid.MainActivity.planView = null;

						ProLandscapeCompanion.Droid.MainActivity._legacybar.DropDownSelectedItemPosition = 0;
						ProLandscapeCompanion.Droid.MainActivity._legacybar.Invalidate();
					}
					if (bShowPressed && !bDesignPressed)
					{
						bHomePressed = false;
						bShowPressed = false;
						bCancelExit = false;
						bIsDirty = false;
						ProLandscapeCompanion.Droid.MainActivity.homeView = null;
						ProLandscapeCompanion.Droid.MainActivity.designView = null;
						ProLandscapeCompanion.Droid.MainActivity.designList = null;
						ProLandscapeCompanion.Droid.MainActivity.presentationList = null;
						ProLandscapeCompanion.Droid.MainActivity.planView = null;

						ProLandscapeCompanion.Droid.MainActivity._legacybar.DropDownSelectedItemPosition = 1;
						ProLandscapeCompanion.Droid.MainActivity._legacybar.Invalidate();
					}
					if (bDesignPressed)
					{
						bDesignPressed = false;
						bHomePressed = false;
						bShowPressed = false;
						bCancelExit = false;
						bIsDirty = false;
						ProLandscapeCompanion.Droid.MainActivity.homeView = null;
						ProLandscapeCompanion.Droid.MainActivity.designView = null;
						ProLandscapeCompanion.Droid.MainActivity.designList = null;
						ProLandscapeCompanion.Droid.MainActivity.presentationList = null;
						ProLandscapeCompanion.Droid.MainActivity.planView = null;

						ProLandscapeCompanion.Droid.MainActivity._legacybar.DropDownSelectedItemPosition = 2;
						ProLandscapeCompanion.Droid.MainActivity._legacybar.Invalidate();
					}
				}
				catch{}
			});

			ButtonElement cancelButton = new ButtonElement("Cancel", (o, e) => 
			{
				// Leaves bCancelExit true after the dialog closes. The dismiss handler doesn't
				// reset it because SaveNamed hasn't run, so bSave is still false.
				bCancelExit = true;
				dialog.Dismiss();
			});

			// The plain Save button appears only for a plan already stored under its title, and No
			// appears only when saving on exit. Save As and Cancel always appear.
			if (bFoundExistingIsCurrent)
				sectSave.Add(saveButton);
			sectSave.Add(saveAsButton);
			if (bSaveDesignOnExit)
				sectSave.Add(noButton);
			sectSave.Add(cancelButton);

			RootElement root = new RootElement("Save Plan") { sectHeader, sectSave };				

			DialogAdapter adapter = new DialogAdapter(this.View.Context, root, null);				
			ListView lv = new ListView(this.View.Context);
			lv.Adapter = adapter;

			// Layout and showing are posted to the view's queue, so Title is read when the post
			// runs. The dialog takes half the screen width and the full height, anchored to the
			// top-left.
			this.View.Post(() =>
				{
					String sPlan = Title;

					String sTitle = "Save \" " + sPlan + " \"";
					if (bSaveDesignOnExit)
						sTitle = "Before Leaving Save? \" " + sPlan + " \"";

					dialog.SetTitle(sTitle);
					dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
					DisplayMetrics dm = Resources.DisplayMetrics;
					int dialogHeight = dm.HeightPixels;
					dialog.Window.SetLayout(Resources.DisplayMetrics.WidthPixels / 2, dialogHeight);   

					lv.SetBackgroundColor(Color.Argb(235, 200, 200, 200));

					dialog.SetContentView(lv);  
					dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);    
					dialog.SetCanceledOnTouchOutside(true); 
					dialog.SetCancelable(true);
					dialog.Show();

					// Only a dismissal after a Save or Save As that wrote the file clears the dirty
					// flag. "No", "Cancel" and a failed save leave bSave false.
					dialog.DismissEvent += (sender, e) =>
					{
						if (bSave)
						{
							bIsDirty = false;
							bCancelExit = false;
						}
					};
				});
		}

		/// <summary>
		/// An explicit Save As, so the dialog has no "No" button.
		/// </summary>
		public void SaveAsPlanXml()
		{
			ShowSaveAsDialog();
		}

		/// <summary>
		/// Writes the plan to sFilename, replacing any existing file. On success it shows a toast
		/// and clears bIsDirty. Any exception, including one from opening the file, shows a failure
		/// toast and leaves bIsDirty as it was.
		/// </summary>
		public void SavePlanXml(String sFilename)
		{
			try
			{
                ClearSelectedButtons ();
				// Settings are re-read so the version and scale flags below reflect what is
				// stored. If no companion version is stored yet, the version from the info data is
				// copied in and written back.
				ProPresenter.App.Settings.Read();

                bool bCloudVersion = false;
                string ppVersion = ProPresenter.App.Settings.CompanionVersion;

                InfoDataItem info = new InfoDataItem ();

                if (string.IsNullOrEmpty(ppVersion) && ObjectFinder.Instance.GetInfoData(info) && !string.IsNullOrEmpty(info.Version))
                {
                    ProPresenter.App.Settings.CompanionVersion = info.Version;
                    ppVersion = ProPresenter.App.Settings.CompanionVersion;
                    ProPresenter.App.Settings.Write();
                }

                // A version string containing "23." through "27." selects PlanXML with version
                // "3.1". Any other string, or an empty one, selects OldPlanXML with "3.0".
                // Example: "24.2" gives 3.1, and "22.0" gives 3.0.
                if (!string.IsNullOrEmpty(ppVersion))
                {
                    if (ppVersion.Contains ("23.") || ppVersion.Contains ("24.") ||
                        ppVersion.Contains ("25.") || ppVersion.Contains ("26.") ||
                        ppVersion.Contains ("27."))
                        bCloudVersion = true;
                    else
                        bCloudVersion = false;
                }

				System.IO.Stream xmlStream = null;
				PlanXML plan = new PlanXML();
                OldPlanXML oldplan = null;
                if (!bCloudVersion)
                    oldplan = new OldPlanXML();

                string sPlanName = System.IO.Path.GetFileName (sFilename);
                // Strips the last extension, so ".../Back Yard.plcx" gives "Back Yard". A name
                // with no dot makes LastIndexOf return -1, Remove throws, and the outer catch
                // reports failure.
                sPlanName = sPlanName.Remove(sPlanName.LastIndexOf('.'));

                plan.Title = sPlanName;
				plan.Date = DateTime.Now.ToString();
				plan.Version = "3.1";
                if (!bCloudVersion)
                    plan.Version = "3.0";

				// The flags are checked in order and the first one set wins. With none set, the
				// scale is "1/64".
				if (ProPresenter.App.Settings.Scale1)
					plan.Scale = "1/8";
				else if (ProPresenter.App.Settings.Scale2)
					plan.Scale = "1/16";
				else if (ProPresenter.App.Settings.Scale3)
					plan.Scale = "1/32";
				else
					plan.Scale = "1/64";

                plan.PlanWidth = nBackImageWidth.ToString();
                plan.PlanHeight = nBackImageHeight.ToString();

				if (ProPresenter.App.Settings.CloseShape)
					plan.CloseShape = "1";
				else
					plan.CloseShape = "0";

				if (ObjectFinder.Instance.GetInfoData (info))
				{
					if (!string.IsNullOrEmpty (info.Salesperson))
						plan.UserName = info.Salesperson;
					if (!string.IsNullOrEmpty (info.Company))
						plan.CompanyName = info.Company;
					if (!string.IsNullOrEmpty (info.Version))
						plan.Description = info.Version;
				}

				// Each point list is written as "X,Y" pairs joined by "|". For example, (10,20)
				// and (30,40) give "10,20|30,40". A null or empty list leaves the field
				// unassigned.
				if (propertyPoints != null && propertyPoints.Count > 0)
				{
					for (int i = 0; i < propertyPoints.Count; i++)
					{
						plan.propertyPoints += string.Format ("{0},{1}", propertyPoints [i].X, propertyPoints [i].Y);
						if (i < propertyPoints.Count - 1)
							plan.propertyPoints += "|";
					}
				}

				if (housePoints != null && housePoints.Count > 0)
				{
					for (int i = 0; i < housePoints.Count; i++)
					{
						plan.buildingPoints += string.Format ("{0},{1}", housePoints [i].X, housePoints [i].Y);
						if (i < housePoints.Count - 1)
							plan.buildingPoints += "|";
					}
				}

				if (paverPoints != null && paverPoints.Count > 0)
				{
					for (int i = 0; i < paverPoints.Count; i++)
					{
						plan.paverPoints += string.Format ("{0},{1}", paverPoints [i].X, paverPoints [i].Y);
						if (i < paverPoints.Count - 1)
							plan.paverPoints += "|";
					}
				}

				if (edgingPoints != null && edgingPoints.Count > 0)
				{
					for (int i = 0; i < edgingPoints.Count; i++)
					{
						plan.edgingPoints += string.Format ("{0},{1}", edgingPoints [i].X, edgingPoints [i].Y);
						if (i < edgingPoints.Count - 1)
							plan.edgingPoints += "|";
					}
				}

				// This block runs only when there is at least one symbol point. Names, object IDs,
				// types and colour IDs are then each joined by "|" over their own Count, apart
				// from the point count.
				if (plantArray != null && plantArray.Points.Count > 0)
				{
					for (int i = 0; i < plantArray.Points.Count; i++)
					{
						plan.symbolPoints += string.Format ("{0},{1}", plantArray.Points [i].X, plantArray.Points [i].Y);
						if (i < plantArray.Points.Count - 1)
							plan.symbolPoints += "|";
					}

					for (int i = 0; i < plantArray.Name.Count; i++)
					{
						plan.symbolNames += plantArray.Name [i];
						if (i < plantArray.Name.Count - 1)
							plan.symbolNames += "|";
					}
					for (int i = 0; i < plantArray.ObjectID.Count; i++)
					{
						plan.symbolIDs += string.Format ("{0}", plantArray.ObjectID [i]);
						if (i < plantArray.ObjectID.Count - 1)
							plan.symbolIDs += "|";
					}
					for (int i = 0; i < plantArray.Type.Count; i++)
					{
						plan.symbolTypes += string.Format ("{0}", plantArray.Type [i]);
						if (i < plantArray.Type.Count - 1)
							plan.symbolTypes += "|";
					}
					for (int i = 0; i < plantArray.ColorID.Count; i++)
					{
						plan.symbolColors += string.Format ("{0}", plantArray.ColorID [i]);
						if (i < plantArray.ColorID.Count - 1)
							plan.symbolColors += "|";
					}
				}

				try
				{
					// FileMode.Create truncates an existing file, which is how a confirmed
					// overwrite takes effect. The finally block closes the stream even if
					// serialization throws, and the exception still reaches the outer catch.
					xmlStream = new System.IO.FileStream(sFilename, System.IO.FileMode.Create);
					if (xmlStream != null)
					{
						// The old format gets a field-by-field copy of the finished PlanXML, so a
						// field added to the plan must also be copied here to reach old-format
						// files.
						if (!bCloudVersion && oldplan != null)
						{
							oldplan.Title = plan.Title;
							oldplan.Date = plan.Date;
							oldplan.Description = plan.Description;
							oldplan.Scale = plan.Scale;
							oldplan.PlanWidth = plan.PlanWidth;
							oldplan.PlanHeight = plan.PlanHeight;
							oldplan.CloseShape = plan.CloseShape;
							oldplan.Version = plan.Version;
							oldplan.UserName = plan.UserName;
							oldplan.CompanyName = plan.CompanyName;
							oldplan.propertyPoints = plan.propertyPoints;
							oldplan.buildingPoints = plan.buildingPoints;
							oldplan.paverPoints = plan.paverPoints;
							oldplan.edgingPoints = plan.edgingPoints;
							oldplan.symbolPoints = plan.symbolPoints;
							oldplan.symbolNames = plan.symbolNames;
							oldplan.symbolTypes = plan.symbolTypes;
							oldplan.symbolIDs = plan.symbolIDs;
							oldplan.symbolColors = plan.symbolColors;

							System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(OldPlanXML));
							if (xmlSer != null)
							{
								xmlSer.Serialize(xmlStream, oldplan);
							}
						}
						else
						{
							// Serialize the data to XML
							System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(PlanXML));
							if (xmlSer != null)
							{
								xmlSer.Serialize(xmlStream, plan);
							}
						}
					}
				}
				finally
				{
					if (xmlStream != null)
					{
						xmlStream.Close();
						xmlStream.Dispose ();
					}
					xmlStream = null;
				}

				// Reached only when the write didn't throw. The cleared bIsDirty is what SaveNamed
				// turns into bSave.
				Toast.MakeText (this.View.Context, sPlanName + " saved", ToastLength.Long).Show ();
				bIsDirty = false; 
			}
			catch (System.Exception)
			{
				Toast.MakeText (this.View.Context, "Couldn't save plan: " + sFilename, ToastLength.Long).Show ();
			}
		}
    }
}
