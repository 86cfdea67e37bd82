/*
 * Loads a saved landscape plan from XML into the fragment's drawing layers, and builds the dialog
 * used to open, delete or start a plan. OpenPlanXml reads the file as PlanXML and, when the title
 * is empty, reads it again as OldPlanXML and copies those fields across. It then parses
 * pipe-separated "x,y" strings into the property, house, paver and edging point lists and the
 * plant symbol arrays, creating or refilling each layer polygon and placing it for the current
 * zoom. Finally it applies the scale and close-shape settings, the grid size, zoom and titles.
 * OpenXmlDialog lists .plcx files and either hands the tapped file to OpenPlanXml or deletes it
 * after confirmation, sharing bIsDirty, bPatternMode, nDrawMode and the point lists with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Android.App;
using Android.Dialog;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Content;
using System.Linq;

using ProPresenter;
using MonoCross.Droid;
using MonoCross.Navigation;

namespace ProLandscapeCompanion.Droid
{
	public partial class PlanViewFragment : MXFragmentView<InteractivePlan>
	{
		/// <summary>
		/// sFilename is a full path. Any exception, such as a malformed point or a file that cannot
		/// be read, is caught below and reported with a toast. Layers already rebuilt before the
		/// exception keep their new contents.
		/// </summary>
		public void OpenPlanXml(string sFilename)
		{
			try { 
				// read in the local saved plan
				// The default grid size matches "1/16" and is used when the saved scale is
				// unrecognised.
				int nScaleID = 12;

				ClearSelectedButtons();
				// This stays true while the layers are rebuilt and is cleared once the symbols are
				// placed, or when the open ends early or fails.
				bPatternMode = true;

				// With DTD processing prohibited, a file carrying a DTD makes the reader throw, so
				// it ends in the catch below. The null resolver stops the reader from fetching
				// anything outside the file.
				XmlReaderSettings xmlSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

				using (TextReader tr = new StreamReader(sFilename))
				{
					System.Xml.Serialization.XmlSerializer serializer =
						new System.Xml.Serialization.XmlSerializer(typeof(PlanXML));

					// A null result returns at once, and the finally block still clears
					// bPatternMode.
					PlanXML dc = (PlanXML)serializer.Deserialize(XmlReader.Create(tr, xmlSettings));
					if ( dc == null )
						return;

					// The first reader is still open here, so a second StreamReader opens the same
					// file again from the start for the second pass.
					if (string.IsNullOrEmpty(dc.Title))
					{
						// An older XML 2.6.x Plan version so deserialize again with old class
						serializer = null; // force release
						serializer = new System.Xml.Serialization.XmlSerializer(typeof(OldPlanXML));
						using (TextReader tr2 = new StreamReader(sFilename))
						{
							OldPlanXML dc2 = (OldPlanXML)serializer.Deserialize(XmlReader.Create(tr2, xmlSettings));

							if (dc2 != null)
							{
								// Only these fields are copied onto dc, so dc stays the single
								// object the rest of the method reads from.
								dc.Title = dc2.Title;
								dc.Date = dc2.Date;
								dc.Description = dc2.Description;
								dc.Scale = dc2.Scale;
								dc.PlanWidth = dc2.PlanWidth;
								dc.PlanHeight = dc2.PlanHeight;
								dc.CloseShape = dc2.CloseShape;
								dc.Version = dc2.Version;
								dc.UserName = dc2.UserName;
								dc.CompanyName = dc2.CompanyName;
								dc.propertyPoints = dc2.propertyPoints;
								dc.buildingPoints = dc2.buildingPoints;
								dc.paverPoints = dc2.paverPoints;
								dc.edgingPoints = dc2.edgingPoints;
								dc.symbolPoints = dc2.symbolPoints;
								dc.symbolNames = dc2.symbolNames;
								dc.symbolTypes = dc2.symbolTypes;
								dc.symbolIDs = dc2.symbolIDs;
								dc.symbolColors = dc2.symbolColors;
							}
						}
					}
					if ( dc == null )
						return;

					// An empty points string empties this layer, so no shape of the plan shown
					// before stays on the canvas.
					if (dc.propertyPoints.Length > 0)
					{
						// The old list is cleared and dropped before a fresh list is filled, so
						// points from the previous plan never mix with the loaded ones.
						if (this.propertyPoints != null)
						{
							this.propertyPoints.Clear();
							this.propertyPoints = null;
						}

						this.propertyPoints = new List<Point>();

						// The stored form is "x,y" pairs joined by '|'. For example, "10,20|30,40"
						// yields the Points (10,20) and (30,40). An entry without a comma or with
						// non-integer text throws, which ends the whole open in the catch.
						foreach (string sPoint in dc.propertyPoints.Split('|'))
						{
							string[] pt = sPoint.Split(',');

							this.propertyPoints.Add(new Point(Convert.ToInt32(pt[0]), Convert.ToInt32(pt[1])));
						}
						// The first open creates the polygon on the LayerRelativePlanView that is
						// the scroll view's first child. Later opens pass the new points to the
						// existing polygon instead of creating another.
						if (this.propertyPolygon == null)
						{
							this.propertyPolygon = new PropertyLinePolygon(this.View.Context, this.propertyPoints,
								(LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
						}
						else
						{
							this.propertyPolygon.AddPoints(this.propertyPoints);
						}

						if (this.propertyPolygon != null)
						{
							// The shift is the extra width the view gains beyond a scale of 1.
							// With nDisplayWidth 1000 and scaleFactor 2, scaledWidth is 1000 +
							// 500*2 = 2000, the base is 1500, and deltaX is 500. At a factor of 1
							// or below, only the view offset is used.
							float scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

							int scaledWidth = (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f) * scaleFactor));
							int scaledHeight = (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f) * scaleFactor));
							int deltaX = scaledWidth - (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f)));
							int deltaY = scaledHeight - (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f)));
							if (scaleFactor > 1.0f)
							{
								this.propertyPolygon.SetX(nViewXOffset + deltaX);
								this.propertyPolygon.SetY(nViewYOffset + deltaY);
							}
							else
							{
								this.propertyPolygon.SetX(nViewXOffset);
								this.propertyPolygon.SetY(nViewYOffset);
							}
						}
						// The draw mode is set only for the duration of the build, so the fragment
						// is left in noOp afterwards.
						this.nDrawMode = DrawModes.propDraw;
						this.BuildPropertyArray(true);
						this.nDrawMode = DrawModes.noOp;
					}
					else
					{
						// An empty string also drops Ppa, so the shape built from the earlier
						// points goes away together with the list.
						if (this.propertyPoints != null)
							this.propertyPoints.Clear();
						this.propertyPoints = null;
						this.Ppa = null;
					}
					// The building layer follows the same steps as the property layer: parse,
					// create or refill the polygon, offset it for zoom, then build under
					// houseDraw.
					if (dc.buildingPoints.Length > 0)
					{
						if (this.housePoints != null)
						{
							this.housePoints.Clear();
							this.housePoints = null;
						}

						this.housePoints = new List<Point>();

						foreach (string sPoint in dc.buildingPoints.Split('|'))
						{
							string[] pt = sPoint.Split(',');

							this.housePoints.Add(new Point(Convert.ToInt32(pt[0]), Convert.ToInt32(pt[1])));
						}
						if (this.housePolygon == null)
						{
							this.housePolygon = new HouseLinePolygon(this.View.Context, this.housePoints,
								(LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
						}
						else
						{
							this.housePolygon.AddPoints(this.housePoints);
						}

						if (this.housePolygon != null)
						{
							float scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

							int scaledWidth = (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f) * scaleFactor));
							int scaledHeight = (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f) * scaleFactor));
							int deltaX = scaledWidth - (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f)));
							int deltaY = scaledHeight - (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f)));
							if (scaleFactor > 1.0f)
							{
								this.housePolygon.SetX(nViewXOffset + deltaX);
								this.housePolygon.SetY(nViewYOffset + deltaY);
							}
							else
							{
								this.housePolygon.SetX(nViewXOffset);
								this.housePolygon.SetY(nViewYOffset);
							}
						}
						this.nDrawMode = DrawModes.houseDraw;
						this.BuildHouseArray(true);
						this.nDrawMode = DrawModes.noOp;
					}
					else
					{
						if (this.housePoints != null)
							this.housePoints.Clear();
						this.housePoints = null;
						this.Hpa = null;
					}
					// The paver layer repeats the same pattern and builds under paverDraw. An
					// empty string drops Vpa.
					if (dc.paverPoints.Length > 0)
					{
						if (this.paverPoints != null)
						{
							this.paverPoints.Clear();
							this.paverPoints = null;
						}

						this.paverPoints = new List<Point>();

						foreach (string sPoint in dc.paverPoints.Split('|'))
						{
							string[] pt = sPoint.Split(',');

							this.paverPoints.Add(new Point(Convert.ToInt32(pt[0]), Convert.ToInt32(pt[1])));
						}
						if (this.paverPolygon == null)
						{
							this.paverPolygon = new PaverLinePolygon(this.View.Context, this.paverPoints,
								(LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
						}
						else
						{
							this.paverPolygon.AddPoints(this.paverPoints);
						}

						if (this.paverPolygon != null)
						{
							float scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

							int scaledWidth = (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f) * scaleFactor));
							int scaledHeight = (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f) * scaleFactor));
							int deltaX = scaledWidth - (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f)));
							int deltaY = scaledHeight - (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f)));
							if (scaleFactor > 1.0f)
							{
								this.paverPolygon.SetX(nViewXOffset + deltaX);
								this.paverPolygon.SetY(nViewYOffset + deltaY);
							}
							else
							{
								this.paverPolygon.SetX(nViewXOffset);
								this.paverPolygon.SetY(nViewYOffset);
							}
						}
						this.nDrawMode = DrawModes.paverDraw;
						this.BuildPaverArray(true);
						this.nDrawMode = DrawModes.noOp;
					}
					else
					{
						if (this.paverPoints != null)
							this.paverPoints.Clear();
						this.paverPoints = null;
						this.Vpa = null;
					}
					// The edging layer repeats the pattern, but its build call takes no argument.
					// An empty string drops Epa.
					if (dc.edgingPoints.Length > 0)
					{
						if (this.edgingPoints != null)
						{
							this.edgingPoints.Clear();
							this.edgingPoints = null;
						}

						this.edgingPoints = new List<Point>();

						foreach (string sPoint in dc.edgingPoints.Split('|'))
						{
							string[] pt = sPoint.Split(',');

							this.edgingPoints.Add(new Point(Convert.ToInt32(pt[0]), Convert.ToInt32(pt[1])));
						}
						if (this.edgingPolygon == null)
						{
							this.edgingPolygon = new EdgingLinePolygon(this.View.Context, this.edgingPoints,
								(LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
						}
						else
						{
							this.edgingPolygon.AddPoints(this.edgingPoints);
						}

						if (this.edgingPolygon != null)
						{
							float scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

							int scaledWidth = (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f) * scaleFactor));
							int scaledHeight = (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f) * scaleFactor));
							int deltaX = scaledWidth - (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f)));
							int deltaY = scaledHeight - (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f)));
							if (scaleFactor > 1.0f)
							{
								this.edgingPolygon.SetX(nViewXOffset + deltaX);
								this.edgingPolygon.SetY(nViewYOffset + deltaY);
							}
							else
							{
								this.edgingPolygon.SetX(nViewXOffset);
								this.edgingPolygon.SetY(nViewYOffset);
							}
						}
						this.nDrawMode = DrawModes.edgeDraw;
						// BuildEdgeArray is called without the flag that the other three layers
						// pass.
						this.BuildEdgeArray();
						this.nDrawMode = DrawModes.noOp;
					}
					else
					{
						if (this.edgingPoints != null)
							this.edgingPoints.Clear();
						this.edgingPoints = null;
						this.Epa = null;
					}
					// Symbols are held as parallel lists in plantArray: points, names, types,
					// object IDs, symbol drawables and colours. Each list is filled from its own
					// '|'-separated string.
					if (dc.symbolPoints.Length > 0)
					{
						// All six lists are cleared together so that the same index still refers
						// to the same symbol across them.
						if (plantArray != null)
						{
							this.plantArray.ColorID.Clear();
							this.plantArray.Name.Clear();
							this.plantArray.ObjectID.Clear();
							this.plantArray.Points.Clear();
							this.plantArray.Type.Clear();
							this.plantArray.SymbolID.Clear();
						}
						else
						{
							this.plantArray = new PlantPointArray();
						}

						foreach (string sPoint in dc.symbolPoints.Split('|'))
						{
							string[] pt = sPoint.Split(',');

							this.plantArray.Points.Add(new Point(Convert.ToInt32(pt[0]), Convert.ToInt32(pt[1])));
						}

						// Names are stored as plain text, one per '|' entry, with no conversion.
						string s1 = dc.symbolNames;
						foreach (string sPoint in s1.Split('|'))
							this.plantArray.Name.Add(sPoint);

						string s2 = dc.symbolTypes;
						// arr2 is kept because the types are read again below to choose each
						// symbol's drawable.
						string[] arr2 = s2.Split('|');
						foreach (string sPoint in arr2)
							this.plantArray.Type.Add(Convert.ToInt32(sPoint));

						string s3 = dc.symbolIDs;
						string[] arr3 = s3.Split('|');
						// For each ID, the type at the same index is used, and it defaults to 1
						// when the types list is shorter. With dbArray present, the first entry
						// whose ObjectID and Type both match supplies the SymbolID. For example,
						// ID "5" with type "2" matches only a dbArray entry holding 5 and 2.
						for (int nIndex = 0; nIndex < arr3.Length; nIndex++)
						{
							string sPoint = arr3[nIndex];
							this.plantArray.ObjectID.Add(Convert.ToInt32(sPoint));
							int nType = 1;
							if (arr2.Length > nIndex)
							{
								nType = Convert.ToInt32(arr2[nIndex]);
							}
							if (this.dbArray != null)
							{
								bool bFound = false;
								for (int iCnt = 0; iCnt < this.dbArray.ObjectID.Count; iCnt++)
								{
									if (Convert.ToInt32(sPoint) == this.dbArray.ObjectID[iCnt]
										&& nType == this.dbArray.Type[iCnt])
									{
										bFound = true;
										this.plantArray.SymbolID.Add(this.dbArray.SymbolID[iCnt]);
										break;
									}
								}
								// With no match, types 1, 2 and 3 get a fixed drawable. Any other
								// type adds no SymbolID entry for that ID.
								if (!bFound)
								{
									//setup if not in database
									if (nType == 1)
									{
										this.plantArray.SymbolID.Add(Resource.Drawable.srointlot_04);
									}
									if (nType == 2)
									{
										this.plantArray.SymbolID.Add(Resource.Drawable.planting_63979);
									}
									if (nType == 3)
									{
										this.plantArray.SymbolID.Add(Resource.Drawable.animal_88473);
									}
								}
							}
							else
							{
								//setup if dbarray not init
								if (nType == 1)
								{
									this.plantArray.SymbolID.Add(Resource.Drawable.srointlot_04);
								}
								if (nType == 2)
								{
									this.plantArray.SymbolID.Add(Resource.Drawable.planting_63979);
								}
								if (nType == 3)
								{
									this.plantArray.SymbolID.Add(Resource.Drawable.animal_88473);
								}
							}
						}

						// Colours are parsed as integers in the same order as the points.
						string s4 = dc.symbolColors;
						foreach (string sPoint in s4.Split('|'))
							this.plantArray.ColorID.Add(Convert.ToInt32(sPoint));

						// The null third argument is passed when the plant polygon is created here
						// for the first time. Later opens hand the refilled array to the existing
						// polygon.
						if (this.plantPolygon == null)
						{
							this.plantPolygon = new PlantLayerPolygon(this.View.Context, this.plantArray, null,
								(LayerRelativePlanView)((HVScrollView)this.View).GetChildAt(0), this);
						}
						else
						{
							this.plantPolygon.AddPointArray(this.plantArray);
						}
						if (this.plantPolygon != null)
						{
							float scaleFactor = ((HVScrollView)this.View).GetScaleFactor();

							int scaledWidth = (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f) * scaleFactor));
							int scaledHeight = (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f) * scaleFactor));
							int deltaX = scaledWidth - (int)(nDisplayWidth + ((float)(nDisplayWidth * 0.5f)));
							int deltaY = scaledHeight - (int)(nDisplayHeight + ((float)(nDisplayHeight * 0.5f)));
							if (scaleFactor > 1.0f)
							{
								this.plantPolygon.SetX(nViewXOffset + deltaX);
								this.plantPolygon.SetY(nViewYOffset + deltaY);
							}
							else
							{
								this.plantPolygon.SetX(nViewXOffset);
								this.plantPolygon.SetY(nViewYOffset);
							}
						}
					}
					else if (this.plantPolygon != null)
					{
						this.plantPolygon.ClearPointArray();
					}
					// Pattern mode ends once all layers and symbols are in place, before the
					// settings are applied.
					bPatternMode = false;
					// now assign the scale
					if (dc.Scale == "1/8")
					{
						ProPresenter.App.Settings.Scale1 = true;
						ProPresenter.App.Settings.Scale2 = false;
						ProPresenter.App.Settings.Scale3 = false;
						ProPresenter.App.Settings.Scale4 = false;

						// "1/8" gives a grid of 24, and each halving of the fraction halves the
						// value: 1/16 gives 12, 1/32 gives 6 and 1/64 gives 3.
						nScaleID = 24;
					}
					if (dc.Scale == "1/16")
					{
						ProPresenter.App.Settings.Scale1 = false;
						ProPresenter.App.Settings.Scale2 = true;
						ProPresenter.App.Settings.Scale3 = false;
						ProPresenter.App.Settings.Scale4 = false;

						nScaleID = 12;
					}
					if (dc.Scale == "1/32")
					{
						ProPresenter.App.Settings.Scale1 = false;
						ProPresenter.App.Settings.Scale2 = false;
						ProPresenter.App.Settings.Scale3 = true;
						ProPresenter.App.Settings.Scale4 = false;

						nScaleID = 6;
					}
					if (dc.Scale == "1/64")
					{
						ProPresenter.App.Settings.Scale1 = false;
						ProPresenter.App.Settings.Scale2 = false;
						ProPresenter.App.Settings.Scale3 = false;
						ProPresenter.App.Settings.Scale4 = true;

						nScaleID = 3;
					}
					// now assign the close shape value
					if (dc.CloseShape == "1")
						ProPresenter.App.Settings.CloseShape = true;
					else if (dc.CloseShape == "0")
						ProPresenter.App.Settings.CloseShape = false;

					// The settings are written once, after both the scale and the close-shape
					// values are assigned. A CloseShape other than "1" or "0" leaves that setting
					// as it was.
					ProPresenter.App.Settings.Write();

					// now find BackImageView
					View v = ((HVScrollView)this.View).GetChildAt(0);
					// The comparison is on the exact type, so a subclass would not match. The grid
					// size and the zoom reset are applied only when the first child is exactly
					// LayerRelativePlanView.
					if (v.GetType() == typeof(LayerRelativePlanView))
					{
						if (((LayerRelativePlanView)v).ChildCount > 0)
						{
							View w = ((LayerRelativePlanView)v).GetChildAt(0);
							if (w.GetType() == typeof(BackImageView))
							{
								((BackImageView)w).GridSize = nScaleID;
								// Invalidate makes the background redraw with the new grid size.
								w.Invalidate();
							}
						}

						ResetZoom();
					}

					// The directory and the last extension are removed for display. For example,
					// "/docs/Yard.plcx" becomes "Yard".
					sFilename = System.IO.Path.GetFileName(sFilename);
					sFilename = sFilename.Remove(sFilename.LastIndexOf('.'));

					Toast.MakeText(this.View.Context, sFilename + " opened", ToastLength.Short).Show();

					// be sure to set the title bar
					MainActivity._legacybar.Title = sFilename;
					this.Title = sFilename;
					// The canvas now matches the file on disk, so it is marked as unchanged.
					this.bIsDirty = false;
				}
			}
			catch (Exception)
			{
				// The message shows sFilename as it stands when the failure happens. This is the
				// full path unless the exception came after the name was trimmed.
				Toast.MakeText(this.View.Context, "Couldn't open plan: " + sFilename, ToastLength.Long).Show();
			}
			finally
			{
				// This runs on every exit, including the early returns for a null plan, so pattern
				// mode never stays on after an open.
				bPatternMode = false;
			}
		}

		/// <summary>
		/// Builds a list dialog with the mode checkboxes and the new-plan entry, one row per saved
		/// .plcx plan, and an exit row. Any exception while building is swallowed, and no dialog
		/// appears.
		/// </summary>
		private void OpenXmlDialog()
		{
			try
			{
				// These locals are captured by the click handlers. dialog and da are assigned
				// further down, before the dialog is shown, so they are set by the time any
				// handler runs.
				Dialog dialog = null;
				DialogAdapter da = null;
				bool bDeletePlan = false;
				string sFilename = string.Empty;
				CheckboxElement open = null;
				CheckboxElement delete = null;

				// Open1 label = place in first section
				// delete check = place in first section
				// start a new plan = place in first section
				// ------------------------------------
				// Open a plan = list places in second section, one link per file
				//  tap link - uses open radio button action for open/delete and dismisses
				// ------------------------------------
				// exit

				// First Section
				Section sOpen1 = new Section("Select To Open, Delete or Start A New Plan");

				Section sOpen = new Section("Open Plan From List");

				open = new CheckboxElement("Open Plan   (Currently Selected)", true);
				// Switches to open mode by unchecking delete and updating the captions, then
				// refreshes the adapter so the list redraws the new text.
				open.Changed += (a, b) =>
				{
					bDeletePlan = false;
					delete.Value = false;
					open.Caption = "Open Plan   (Currently Selected)";
					delete.Caption = "Delete Plan";
					sOpen.Caption = "Open Plan From List";
					da.NotifyDataSetChanged();
				};
				sOpen1.Add(open);

				delete = new CheckboxElement("Delete Plan", false);
				// Switches to delete mode. From now on, tapping a plan row asks for deletion
				// instead of opening it.
				delete.Changed += delegate
				{
					bDeletePlan = true;
					open.Value = false;
					delete.Caption = "Delete Plan   (Currently Selected)";
					open.Caption = "Open Plan";
					sOpen.Caption = "Delete Plan From List";
					da.NotifyDataSetChanged();
				};
				sOpen1.Add(delete);

				var resourceNew = new ImageStringElement
				  (BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.btn_newplan), null);
				resourceNew.FontSizeLarge = 24;
				resourceNew.FontSizeSmall = 14;
				resourceNew.TextTop = "Start a New Plan";
				// Asks for confirmation first. Choosing "Yes" wipes the point lists, the built
				// shapes and the symbols, resets the modes and zoom, and titles the canvas
				// "untitled".
				resourceNew.Click += delegate
				{
					AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this.View.Context);
					alertbuilder.SetPositiveButton("Yes", delegate
					{
						alertbuilder.Dispose();
						this.bIsDirty = false;
						this.bCancelExit = false;

						if (this.propertyPoints != null)
						{
							this.propertyPoints.Clear();
							this.propertyPoints = null;
						}
						if (this.housePoints != null)
						{
							this.housePoints.Clear();
							this.housePoints = null;
						}
						if (this.paverPoints != null)
						{
							this.paverPoints.Clear();
							this.paverPoints = null;
						}
						if (this.edgingPoints != null)
						{
							this.edgingPoints.Clear();
							this.edgingPoints = null;
						}
						if (this.propertyPoints != null)
						{
							this.propertyPoints.Clear();
							this.propertyPoints = null;
						}
						// The shapes built from the points go too, so no export writes them again.
						this.Ppa = null;
						this.Hpa = null;
						this.Vpa = null;
						this.Epa = null;
						if (plantArray != null)
						{
							plantArray.ColorID.Clear();
							plantArray.Name.Clear();
							plantArray.ObjectID.Clear();
							plantArray.Points.Clear();
							plantArray.Type.Clear();
							plantArray.SymbolID.Clear();
						}
						// Both the symbol points and the symbol array are cleared on the plant
						// layer.
						if (this.plantPolygon != null)
						{
							this.plantPolygon.ClearPointArray();
							this.plantPolygon.ClearSymbolArray();
						}
						// reset the states
						this.bPatternMode = false;
						this.nDrawMode = DrawModes.noOp;
						ClearSelectedButtons();

						this.ResetZoom();

						// be sure to set the title bar
						this.Title = "untitled";
						MainActivity._legacybar.Title = "untitled";

						// The open dialog is dismissed only after the canvas has been reset.
						if (dialog != null)
						{
							dialog.Dismiss();
						}
						Toast.MakeText(this.View.Context, "New Plan started", ToastLength.Short).Show();
					});
					alertbuilder.SetNegativeButton("Cancel", delegate
					{
						alertbuilder.Dispose();
					});

					string sTitle = "Start a New Plan?";
					string sMsg = "";
					// The warning text is shown only when the canvas has unsaved changes.
					// Otherwise the message is empty.
					if (this.bIsDirty)
						sMsg = "Work on the existing drawing canvas will be lost if not saved first.";

					alertbuilder.SetTitle(sTitle);
					alertbuilder.SetMessage(sMsg);
					alertbuilder.SetCancelable(true);
					alertbuilder.Create().Show();
				};
				sOpen1.Add(resourceNew);

				// Second Section
				Section sOpen2 = new Section();

				// Files for pdf, plcd and the Favorites files are filtered out. Only names ending
				// in ".plcx", compared case-insensitively, then get a row. For example,
				// "Yard.PLCX" is listed and "Favorites.plcf" is not.
				string[] files = MonoCross.Utilities.MXDevice.File.GetFileNames(ProPresenter.App.documentDir);
				foreach (string filename in files.Where(i => ! i.EndsWith(".pdf") && ! i.EndsWith(".plcd") &&
						! i.EndsWith("Favorites.plcf") && ! i.EndsWith("Favorites.plct") && ! i.EndsWith("Favorites.plcs")))
				{
					string sTempfile = filename; // important to avoid break in chain of events for the events below
					if (sTempfile.ToLower().EndsWith(".plcx"))
					{
						string sLastModified = System.IO.Path.GetFileName(sTempfile);
						// sLastModified holds the bare file name, which is shown as the row's top
						// text.
						if (File.Exists(sTempfile))
						{
							var resource = new ImageStringElement
								(BitmapFactory.DecodeResource(this.View.Context.Resources, Resource.Drawable.icons_sprinkler), null);
							resource.FontSizeLarge = 18;
							resource.FontSizeSmall = 14;
							resource.TextTop = sLastModified;
							try
							{
								// the root filepath for file exists does not exist sometimes - catch exception
								FileInfo info = new FileInfo(sTempfile);
								if (info.FullName.Length > 1)
								{
									// The timestamp is shown in local time using the device's
									// default format.
									resource.TextBottom = "Last Modified: " + info.LastWriteTime.ToString();
								}
							}
							catch { }
							resource.Click += delegate
							{
								try
								{
									// In open mode the dialog closes before loading. In delete
									// mode it stays open so the row can show that the file was
									// deleted.
									if (dialog != null && bDeletePlan == false)
									{
										dialog.Dismiss();
									}
									if (bDeletePlan == false)
									{
										if (File.Exists(sTempfile))
										{
											OpenPlanXml(sTempfile);
										}
										else
										{
											string sTemp = System.IO.Path.GetFileName(sTempfile);
											Toast.MakeText(this.View.Context, "File not found to open: \"" + sTemp + "\"", ToastLength.Long).Show();
										}
									}
									if (bDeletePlan == true)
									{
										AlertDialog.Builder alertbuilder = new AlertDialog.Builder(this.View.Context);
										alertbuilder.SetPositiveButton("Yes", delegate
										{
											alertbuilder.Dispose();
											if (File.Exists(sTempfile))
											{
												// The row stays in the list, but its bottom text
												// changes to "-deleted-" and the adapter is
												// refreshed. A later tap reports that the file was
												// not found.
												File.Delete(sTempfile);
												resource.FontSizeSmall = 20;
												resource.TextBottom = "-deleted-";
												da.NotifyDataSetChanged();
												string sTemp = System.IO.Path.GetFileName(sTempfile);
												Toast.MakeText(this.View.Context, "\"" + sTemp + "\" deleted", ToastLength.Long).Show();
											}
											else
											{
												string sTemp = System.IO.Path.GetFileName(sTempfile);
												Toast.MakeText(this.View.Context, "File not found to delete: \"" + sTemp + "\"", ToastLength.Long).Show();
											}
										}
										);

										alertbuilder.SetNegativeButton("Cancel", delegate
										{
											alertbuilder.Dispose();
										}
										);
										string sTitle = "Delete Plan?";
										string sName = System.IO.Path.GetFileName(sTempfile);
										string sFN = "\" " + sName + " \"";
										alertbuilder.SetTitle(sTitle);
										alertbuilder.SetMessage(sFN);
										alertbuilder.SetCancelable(true);
										alertbuilder.Create().Show();
									}
								}
								catch { }
							};
							sOpen.Add(resource);
						}
					}
				}
				// When no .plcx rows were added, a placeholder row takes their place.
				if (sOpen.Count < 1)
				{
					StringElement zeroPlans = new StringElement("No plans created to open.", Resource.Color.dark_gray_fg);
					zeroPlans.Value = "Create a new plan.";
					sOpen.Add(zeroPlans);
				}

				// Third Section
				Section sTwo = new Section("");
				var ExitButton = new StringElement("Exit", Resource.Color.dark_gray_fg);
				ExitButton.FontSize = 28;
				ExitButton.FontColor = Color.Blue;
				ExitButton.bCenter = true;
				ExitButton.Click += delegate
				{
					try
					{
						if (dialog != null)
						{
							dialog.Dismiss();
						}
					}
					catch { }
				};
				sTwo.Add(ExitButton);

				// Top Section Root in Dialog
				RootElement root = new RootElement("")
				{
					sOpen1, sOpen2, sOpen, sTwo
				};

				da = new DialogAdapter(this.View.Context, root, null);
				ListView rootListView = new ListView(this.View.Context);
				rootListView.Adapter = da;

				// Create a dialog and set the adapter, same as any other ListView
				dialog = new Dialog(this.View.Context, Resource.Style.Theme_App_Lite_Dialog);
				dialog.SetTitle("Open or Delete PRO Landscape Companion Plan");
				ColorDrawable drawable = new ColorDrawable(Color.LightGray);
				dialog.Window.SetBackgroundDrawable(drawable);
				// The dialog takes 75% of the screen width and the full height, anchored to the
				// top left. For example, a 1080-pixel-wide screen gives an 810-pixel dialog.
				int deviceWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.75f);
				dialog.Window.SetLayout(deviceWidth, Resources.DisplayMetrics.HeightPixels);
				dialog.SetContentView(rootListView);
				dialog.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);
				// Touching outside the dialog or pressing back closes it without changing
				// anything.
				dialog.SetCanceledOnTouchOutside(true);
				dialog.SetCancelable(true);
				dialog.Show();
			}
			catch { }
		}
	}
}
