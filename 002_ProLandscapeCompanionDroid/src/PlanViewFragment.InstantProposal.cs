/*
 * Builds and shows a full-screen price quote dialog for the current plan. It groups the placed
 * plant points by name, counts them, looks up a price and size for each name, and measures the
 * edging lines along spline paths, then lists one row per plant kind plus an edging row with a
 * running total. The grouped lists are built in parallel, so one index refers to one plant kind in
 * all of them. Those lists go to a PriceQuote object shared by the row editors and to the Email,
 * Share and PDF buttons, which call SendQuoteAs with mode 0, 1 or 2. The remaining methods resize
 * the scaled plan for zoom, forward touch positions, store the chosen plant product and draw type
 * in settings, and reset every drawing tool's selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

using MonoCross.Droid;
using MonoCross.Navigation;

using ProLandscapeCompanion;

using Android.Dialog;
using ProPresenter;

namespace ProLandscapeCompanion.Droid
{
	/// <summary>This is the plan view scroll container</summary>
	public partial class PlanViewFragment : MXFragmentView<ProPresenter.InteractivePlan>
	{
		/// <summary>Creates and sets up the price quote dialog</summary>
		public void ShowInstantProposal()
		{
			// A quote needs the plant layer and at least one plant point; otherwise a toast is
			// shown and no dialog is built.
			if (plantPolygon == null || plantArray == null || plantArray.Points.Count < 1)
			{
                Toast.MakeText(View.Context, "To plant symbols to generate price quote\nAdd some symbols to plan", ToastLength.Long).Show();
				return;
			}
			try
			{
				Dialog dlg = new Dialog(View.Context, Android.Resource.Style.Theme);

				// The screen's pixel height becomes the dialog height. The screen width is read
				// but immediately replaced by half the fragment view's width.
				int nDHeight = Resources.DisplayMetrics.HeightPixels;
                int nDWidth = Resources.DisplayMetrics.WidthPixels;

                nDWidth = View.Width;
                nDWidth = nDWidth / 2;

                // nH3 and nH2 split the view height between the header and the list (25/75). nH4
                // is the header's actual height, taken from the screen height. Example: a view
                // height of 800 gives nH3 = 200 and nH2 = 600.
                int nH3 = (int)((float)(View.Height) * .25f);
                int nH2 = (int)((float)(View.Height) * .75f);
                int nH4 = (int)((float)(nDHeight) * .25f);
                // On screens taller than 750 px with a density above 2, the split becomes 35/65.
                if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2.0f)  
                {  
                    nH3 = (int)((float)(View.Height) * .35f);
                    nH2 = (int)((float)(View.Height) * .65f);
                    nH4 = (int)((float)(nDHeight) * .35f);
                }
                // This first nHeight is only used to derive nChk. The text boxes end up nH3 - nChk
                // = 2 * nHeight tall. Example: screen height 1000 gives nH4 = 250, nHeight = 87,
                // and with nH3 = 200 the text is 174 tall.
                int nHeight = (int)((float)(nH4) * .35f);
                int nChk = (nH3 - nHeight) - nHeight;
                int nChk2 = (nH3 - nHeight) - nHeight;
				float nTxt = 16;
				float nBtn = 18;
				int nBbtH = 50;
				int nTextPad = (int)((float)(nH3) * .025f);

                // The button height is 15% of nH3, clamped to 10..50. Example: nH3 = 200 gives 30.
                nBbtH = (int)((float)(nH3) * .15f);
                if (nBbtH > 50)
                {
                    nBbtH = 50;
                }
                if (nBbtH < 10)
                {
                    nBbtH = 10;
                }

                // Dense tall screens get a dialog 75% of the view wide instead of half.
                if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2.0f) 
                {
                    nDWidth = (int)((float)(View.Width) * .75f); 
                }

                // The window's horizontal offset starts equal to the dialog width. Dense screens
                // replace it with a quarter of the view width and use smaller text and button
                // sizes.
                dlg.Window.SetLayout(nDWidth, nDHeight);
                dlg.Window.Attributes.X = nDWidth;

                if (Resources.DisplayMetrics.HeightPixels > 750 && Resources.DisplayMetrics.Density > 2.0f) 
                {  
                    dlg.Window.Attributes.X = (int)((float)(View.Width) * .25f); 
                    nTxt = 12;
                    nBtn = 14;
                }

				// nHeight is reused as 1.5 button heights, so the button row's top sits that far
				// above nH3. Example: nBbtH = 30 and nH3 = 200 put the buttons at Y = 155.
				nHeight = (int)((float)nBbtH * 1.5f);  
				dlg.Window.Attributes.Y = 0;
				dlg.SetTitle("Price Quote");
				dlg.SetCancelable(true);

                // The buttons' handlers capture this variable and the quote-for entry updates it,
                // so a send uses the title as it stands at click time.
                string sQuoteTitle = this.Title; 

                // The white container holds the gray header at the top and the item list below it
                // at Y = nH4.
                FrameLayout summaryback = new FrameLayout(View.Context);
                summaryback.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, -1);
                summaryback.SetBackgroundColor(Color.WhiteSmoke);

                summaryback.SetX(0);
                summaryback.SetY(0);

                RelativeLayout buttonlayout = new RelativeLayout (View.Context);
                buttonlayout.LayoutParameters = new ViewGroup.LayoutParams (nDWidth, nH4);
                buttonlayout.SetBackgroundColor(Color.LightGray);
                buttonlayout.SetX (0);
                buttonlayout.SetY (0);

                // Settings are reread so the address block shows the latest saved values.
                ProPresenter.App.Settings.Read();
                // Company and each address line get their own line, then "City State, Zip" share
                // one line. Phone goes on a new line with the salesperson after it. Any empty part
                // is left out, so a salesperson with no phone is appended to the zip line.
                string sBody = string.Empty;

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Company)) { sBody += ProPresenter.App.Settings.Company + System.Environment.NewLine; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address1)) { sBody += ProPresenter.App.Settings.Address1 + System.Environment.NewLine; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Address2)) { sBody += ProPresenter.App.Settings.Address2 + System.Environment.NewLine; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.City)) { sBody += ProPresenter.App.Settings.City + " "; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.State)) { sBody += ProPresenter.App.Settings.State + ", "; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Zip)) { sBody += ProPresenter.App.Settings.Zip; }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Phone)) 
                { 
                    sBody += System.Environment.NewLine + ProPresenter.App.Settings.Phone;
                }

                if (!string.IsNullOrEmpty(ProPresenter.App.Settings.Salesperson))
                {
                    sBody += ", Salesperson: " + ProPresenter.App.Settings.Salesperson;
                }

                // The left half of the header shows the business address block.
                var mContent = new TextView(View.Context);
                mContent.Text = sBody; 
                mContent.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                mContent.SetTextColor(Color.Black);
                mContent.TextSize = nTxt;
                mContent.SetWidth((nDWidth / 2) - nTextPad);
                mContent.SetHeight(nH3 - nChk);
                mContent.SetX(nTextPad);
                mContent.SetY(buttonlayout.GetY() + nTextPad);  
                mContent.Gravity = GravityFlags.Top | GravityFlags.Left;
                buttonlayout.AddView(mContent);

                // The right half starts empty. It receives "Quote For" and the total once all rows
                // are priced, and is handed to the editors so they can refresh it.
                TextView text2 = new TextView(View.Context);
                text2.Text = "";
                text2.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                text2.SetTextColor(Color.Black);
                text2.TextSize = nTxt;
                text2.SetWidth((nDWidth / 2) - (nTextPad * 2));
                text2.SetHeight(nH3 - nChk2);
                text2.SetX((nDWidth / 2) + nTextPad);
                text2.SetY(buttonlayout.GetY() + nTextPad);  
                text2.Gravity = GravityFlags.Top | GravityFlags.Right;
                buttonlayout.AddView(text2);

                // The four buttons each take a quarter of the width side by side. Example: width
                // 600 puts them at X = 0, 150, 300 and 450.
                Button btnExit = new Button(View.Context);
                btnExit.Text = "Exit";
                btnExit.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                btnExit.SetTextColor(Color.Blue);
                btnExit.TextSize = nBtn;
                btnExit.SetWidth(nDWidth/4);
                btnExit.SetHeight(nBbtH);
                btnExit.SetX(0);
                btnExit.SetY(nH3 - nHeight);  
                btnExit.Click += delegate
                {
                    dlg.Dismiss();
                };
                buttonlayout.AddView(btnExit);

                // The Email, Share and PDF click handlers are attached further down, after the
                // item lists have been filled.
                Button btnEmail = new Button(View.Context);
                btnEmail.Text = "Email";
                btnEmail.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                btnEmail.SetTextColor(Color.Blue);
                btnEmail.TextSize = nBtn;
                btnEmail.SetWidth(nDWidth/4);
                btnEmail.SetHeight(nBbtH);
                btnEmail.SetX(nDWidth/4);
                btnEmail.SetY(nH3 - nHeight);  
                buttonlayout.AddView(btnEmail);

                Button btnShare = new Button(View.Context);
                btnShare.Text = "Share";
                btnShare.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                btnShare.SetTextColor(Color.Blue);
                btnShare.TextSize = nBtn;
                btnShare.SetWidth(nDWidth/4);
                btnShare.SetHeight(nBbtH);
                btnShare.SetX((nDWidth/4)+(nDWidth/4));
                btnShare.SetY(nH3 - nHeight);  
                buttonlayout.AddView(btnShare);

                Button btnPDF = new Button(View.Context);
                btnPDF.Text = "PDF";
                btnPDF.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                btnPDF.SetTextColor(Color.Blue);
                btnPDF.TextSize = nBtn;
                btnPDF.SetWidth(nDWidth/4);
                btnPDF.SetHeight(nBbtH);
                btnPDF.SetX((nDWidth/4)+(nDWidth/4)+(nDWidth/4));
                btnPDF.SetY(nH3 - nHeight);  
                buttonlayout.AddView(btnPDF);

                summaryback.AddView(buttonlayout);
  
                ListView proposalList = new ListView(View.Context);
                proposalList.LayoutParameters = new ViewGroup.LayoutParams(nDWidth, nH2 + 20);
                proposalList.SetX(0);
                proposalList.SetY(nH4);

                string oName = string.Empty;
                string sPrice = string.Empty;
                string sSize = string.Empty;
                string sCount = string.Empty;
                string sNotes = string.Empty;
                double fQuoteTotal = 0; 
                // These lists stay index-aligned per distinct plant name. Price starts at 0 and
                // size empty until the lookup pass fills them.
                List<double> aiObjectCount = new List<double>();
                List<double> aiObjectPrice = new List<double>(); 
                List<string> asObjectName = new List<string>(); 
                List<string> asObjectSize = new List<string>(); 
                List<int> aiObjectID = new List<int>();

                // Gets one entry per counted point, including ones with an empty name. It serves
                // only as the pool for counting.
                List<string> asObjectTotalCount = new List<string>();
                List<int> aiSymbolID = new List<int>(); 
                List<int> aiObjectMode = new List<int>(); 
                float linearfootage = 0.0f;

                if (plantArray.Points.Count > 0)
                {
                    for (int i = 0; i < plantArray.Points.Count; i++)
                    {
                        // A point with X or Y equal to -1 is neither counted nor listed.
                        if (plantArray.Points[i].X != -1 && plantArray.Points[i].Y != -1)
                        {
                            bool bInc = false;
                            string sName = plantArray.Name[i];

                            // asObjectName holds each distinct non-empty name once, in first-seen
                            // order. The ID, symbol and type lists are filled at the same index,
                            // from the first plant with that name.
                            if (asObjectName.Count > 0)
                            {
                                for (int j = 0; j < asObjectName.Count; j++)
                                {
                                    if (!string.IsNullOrEmpty(asObjectName[j]))
                                    {
                                        if (sName == asObjectName[j])
                                        {
                                            bInc = true;
                                        }
                                    }
                                }
                            }
                            // Only a new non-empty name adds entries, so the ID, symbol and type
                            // stored are those of its first point.
                            if (!bInc && !string.IsNullOrEmpty(sName))
                            {
                                asObjectName.Add(sName);
                                aiObjectID.Add(plantArray.ObjectID[i]);
                                aiSymbolID.Add(plantArray.SymbolID[i]);
                                aiObjectMode.Add(plantArray.Type[i]);

                                aiObjectPrice.Add(0);
                                asObjectSize.Add(string.Empty);
                            }
                            asObjectTotalCount.Add(sName);
                        }
                    }
                }

                // The second pass counts how often each distinct name occurs. Example: points
                // named Oak, Elm, Oak give names [Oak, Elm] and counts [2, 1]. Empty names never
                // enter asObjectName, so the counts stay aligned with it.
                if ((asObjectName.Count) > 0)
                {
                    for (int i = 0; i < asObjectName.Count; i++)
                    {
                        int nCount = 0;

                        if (!string.IsNullOrEmpty(asObjectName[i]))
                        {
                            string sName = asObjectName[i];

                            for (int j = 0; j < asObjectTotalCount.Count; j++)
                            {
                                if (sName == asObjectTotalCount[j])
                                {
                                    nCount++;
                                }
                            }
                            aiObjectCount.Add(nCount); 
                        }
                    }
                }

                // The section lists the quote-for entry, the notes, one row per plant kind and, if
                // present, the edging row.
                Section summary = new Section();

                MultilineEntryElement quotefor = new MultilineEntryElement("Quote For: ", sQuoteTitle);
                quotefor.Lines = 1;
                quotefor.ReturnKeyType = Android.Dialog.UIReturnKeyType.Done;
                quotefor.Value = sQuoteTitle; 
                quotefor.Hint = sQuoteTitle;  
                quotefor.Changed += delegate
                {
                    sQuoteTitle = quotefor.Value;
                };
                quotefor.KeyboardType = UIKeyboardType.Default;
                summary.Add(quotefor);

                // The notes element itself, not its text, is passed to SendQuoteAs.
                MultilineEntryElement notes = new MultilineEntryElement("Notes: ", string.Empty);
                notes.Lines = 1;
                notes.ReturnKeyType = Android.Dialog.UIReturnKeyType.Done;
                notes.Hint = "Add project notes";  
                notes.KeyboardType = UIKeyboardType.Default;
                summary.Add(notes);

                // The quote the rows' editors share.
                PriceQuote quote = new PriceQuote { fragment = this, nDHeight = nDHeight, nDWidth = nDWidth, text2 = text2, quotefor = quotefor, proposalList = proposalList, aiObjectCount = aiObjectCount, aiObjectPrice = aiObjectPrice, aiObjectID = aiObjectID, asObjectSize = asObjectSize };

                // The third pass looks up each plant kind's data and builds its row.
                if (asObjectName.Count > 0)
                {
                    for (int i = 0; i < asObjectName.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(asObjectName[i]))
                        {
                            ObjectsDataItem o = new ObjectsDataItem();
                            ObjectFinder.Instance.GetObjectData(o, aiObjectID[i], asObjectName[i]);

                            double nCount = aiObjectCount[i];
                            oName = asObjectName[i];

                            sCount = string.Format("{0}", nCount);

                            sSize = o.Size;
                            // An empty catalog price counts as zero. The looked-up price and size
                            // overwrite the defaults at the same index.
                            sPrice = o.Price == string.Empty ? "0" : o.Price;
                            if (!string.IsNullOrEmpty(sPrice))
                            {
                                aiObjectPrice[i] = System.Convert.ToDouble(sPrice);
                            }
                            if (!string.IsNullOrEmpty(sSize))
                            {
                                asObjectSize[i] = sSize;
                            }
                            // The top text is the name, the bottom text is "count - unit price
                            // size", and the right text is the line total. Example: count 3 at
                            // price 12.5 gives a total of 37.5, shown in currency format.
                            string title = oName;
                            string txt = sCount + " - ";
                            double v = System.Convert.ToDouble(sPrice);
                            string s = string.Format("{0:C}", v);
                            txt += s+" "+sSize;
                            double fTotal = (double)(nCount) * ((double)(System.Convert.ToDouble(sPrice)));
                            string ft = string.Format("{0:C}", fTotal);

                            bool bIsSVG = false;

                            Bitmap bitmap = null;

                            // Symbol IDs above 1000 are tried as a 100x100 symbol bitmap. If none
                            // results, the object type picks a tree, shrub or flower icon (1, 2,
                            // 3); any other type leaves no image.
                            if (aiSymbolID[i] > 1000) {
                                bitmap = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, aiSymbolID[i], 100, 100, ref bIsSVG, null);
                            }

                            if (bitmap == null) {
                                if (aiObjectMode[i] == 1)
                                {
                                    bitmap = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.icon_tree, 100, 100, ref bIsSVG, null);
                                }
                                else if (aiObjectMode[i] == 2)
                                {
                                    bitmap = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.icon_shrub, 100, 100, ref bIsSVG, null);
                                }
                                else if (aiObjectMode[i] == 3)
                                {
                                    bitmap = XamSvg.SvgFactory.GetBitmap(View.Context.Resources, Resource.Raw.icon_flower, 100, 100, ref bIsSVG, null);
                                }
                            }

                            ImageStringElement e = new ImageStringElement(bitmap, null);
                            e.FontSizeLarge = 16;
                            e.FontSizeSmall = 14;
                            e.TextTop = title;
                            e.TextBottom = txt;
                            e.TextRight = ft;
                            fQuoteTotal += fTotal;

                            // These fields let the editors map the row back to index i of the
                            // shared lists.
                            e.nIndex = i;
                            e.nCount = nCount;
                            e.sPrice = sPrice; 
                            e.sSize = sSize;
                            e.sName = title;
                            e.Tapped += delegate
                            {
                                // The row's edit chooser; OnEditChoiceClick opens the chosen editor.
                                RowEditChooser edit = new RowEditChooser { row = new QuoteRow { e = e, quote = quote }, editdialog = new Dialog(View.Context, Android.Resource.Style.Theme) };
                                // The chooser offers four fixed choices. Their handling lives in
                                // OnEditChoiceClick.
                                ListView lvEdit = new ListView(View.Context);
                                lvEdit.Adapter = new ArrayAdapter<string>(View.Context, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, new[] { "Edit Quantity", "Edit Price", "Edit Size", "Cancel" });
                                lvEdit.ItemClick += edit.OnEditChoiceClick;
                                edit.editdialog.SetTitle("Edit " + title);
                                edit.editdialog.SetContentView(lvEdit);
                                edit.editdialog.Show();
                            };
                            summary.Add(e);
                        }
                    }
                }

                // The edging row is only added when edging points exist.
                if (edgingPolygon != null && edgingPoints != null && edgingPoints.Count > 0)
                {
                    if (edgingPoints.Count > 0)
                    {
                        // Points are split into separate lines at (-1,-1) separators. Example: A,
                        // B, sep, C, D gives [A, B] and [C, D]. A separator at the very last index
                        // does not split.
                        List<PointArray> paEdgingPoints = new List<PointArray>();

                        PointArray linePoints = new PointArray();

                        for (int k = 0; k < edgingPoints.Count; k++)
                        {
                            if (edgingPoints[k].X == -1 && edgingPoints[k].Y == -1 && k < edgingPoints.Count - 1)
                            {
                                // The current line is copied before being stored, because
                                // linePoints is cleared and reused for the next line.
                                PointArray linePoints2 = new PointArray();

                                for (int o = 0; o < linePoints.Points.Count; o++)
                                {
                                    linePoints2.Points.Add(linePoints.Points[o]);
                                }

                                paEdgingPoints.Add(linePoints2);

                                linePoints.Points.RemoveRange(0, linePoints.Points.Count);
                            }
                            else
                            {
                                // Points with X or Y equal to -1 are dropped. At the last index
                                // the current line object itself is stored.
                                if (edgingPoints[k].X != -1 && edgingPoints[k].Y != -1)
                                    linePoints.Points.Add(edgingPoints[k]);
                                if (k == edgingPoints.Count - 1)
                                {
                                    paEdgingPoints.Add(linePoints);
                                }
                            }
                        }

                        linearfootage = 0;
                        List<Point> result = new List<Point>();
                        List<List<Point>> Edges = new List<List<Point>>();
                        Edges.Clear();
                        result.Clear();
                        for (int i = 0; i < paEdgingPoints.Count; i++)
                        {
                            // Each line is smoothed into a spline path using a value of 20, and
                            // the path is what gets measured.
                            edgingPolygon.createSplinePath(20, paEdgingPoints[i].Points, out result);
                            Edges.Add(result);
                        }

                        for (int j = 0; j < Edges.Count; j++)
                        {
                            float fSize = 0;
                            // The length is the sum of straight distances between consecutive
                            // spline points. A pair is skipped only when one of its points is
                            // exactly (-1,-1). Example: (0,0) to (3,4) adds 5.
                            for (int i = 0; i < Edges[j].Count - 1; ++i)
                            {
                                Point p1 = Edges[j][i];

                                if (p1.X != -1 || p1.Y != -1)
                                {
                                    Point p2 = Edges[j][i + 1];
                                    if (p2.X != -1 || p2.Y != -1)
                                    {
                                        float distX = p1.X - p2.X;
                                        float distY = p1.Y - p2.Y;
                                        fSize += (float)System.Math.Sqrt((distX * distX) + (distY * distY));
                                    }
                                }
                            }
                            linearfootage += fSize;
                        }
                    }

                    string sEText = string.Empty;
                    float fr2 = 0;
                    // The measured length is divided by 12, or by 24, 6 or 3 when Scale1, Scale3
                    // or Scale4 is set, and rounded to one decimal. Example: 240 at the default
                    // gives 20'. With ShowMetric that becomes 6.1m (20 × 0.3048).
                    if (linearfootage > 0)
                    {
                        float nValue = 12;
                        if (ProPresenter.App.Settings.Scale1)
                        {
                            nValue = 24;
                        }
                        else if (ProPresenter.App.Settings.Scale3)
                        {
                            nValue = 6;
                        }
                        else if (ProPresenter.App.Settings.Scale4)
                        {
                            nValue = 3;
                        }
                        float nFPI = linearfootage / nValue;
                        fr2 = (float)System.Math.Round(nFPI, 1);
                        sEText = fr2.ToString() + "'";
                        if (ProPresenter.App.Settings.ShowMetric)
                        {
                            nFPI = nFPI * 0.3048f;
                            fr2 = (float)System.Math.Round(nFPI, 1);
                            sEText = fr2.ToString() + "m";
                        }
                    }

                    // The rounded length is the edging quantity. It stays 0 when no length was
                    // measured.
                    sCount = string.Format("{0}", fr2);
                    sSize = "linear foot";
                    if (ProPresenter.App.Settings.ShowMetric)
                    {
                        sSize = "linear meter";
                    }

                    // The edging price defaults to 0.50 unless an EdgingPrice setting exists.
                    // Example: 20 linear feet at 0.50 totals 10.
                    sPrice = string.Format("{0:0.00}", 0.50);
                    if (!string.IsNullOrEmpty(ProPresenter.App.Settings.EdgingPrice))
                    {
                        sPrice = ProPresenter.App.Settings.EdgingPrice;
                    }
                    string title = "Edging";
                    string txt = sEText;
                    double nCount = fr2;

                    double v = System.Convert.ToDouble(sPrice);
                    string s = string.Format("{0:C}", v);
                    txt += " @ "+s+" "+sSize;
                    double fTotal = (double)(nCount) * (System.Convert.ToDouble(sPrice));
                    string ft = string.Format("{0:C}", fTotal);

                    ImageStringElement e = new ImageStringElement(BitmapFactory.DecodeResource(View.Context.Resources, Resource.Drawable.icon_edging), null);
                    e.FontSizeLarge = 16;
                    e.FontSizeSmall = 14;
                    e.TextTop = title;
                    e.TextBottom = txt;
                    e.TextRight = ft;  

                    fQuoteTotal += fTotal;
                    // This index is one past the last plant row, so it never addresses a plant
                    // entry in the parallel lists.
                    e.nIndex = asObjectName.Count;  
                    e.nCount = nCount;
                    e.sPrice = sPrice; 
                    e.sSize = sSize; 
                    e.sName = title;

                    // The fields must be assigned before tvPrice_Click runs, because it reads
                    // these values from the fragment rather than from arguments.
                    e.Tapped += delegate
                    {
                        // tvPrice_Click edits the edging row through the open quote's state.
                        this.e = e;
                        this.sPrice = e.sPrice;
                        this.aiObjectCount = aiObjectCount;
                        this.aiObjectPrice = aiObjectPrice;
                        this.quotefor = quotefor;
                        this.text2 = text2;
                        this.nDHeight = nDHeight;
                        this.nDWidth = nDWidth;
                        tvPrice_Click(e, EventArgs.Empty);
                    };
                    summary.Add(e);
                }

                // The grand total is the sum of every plant line and the edging line.
                string qTotal = string.Format("{0:C}", fQuoteTotal);

                // The header is refreshed from the entry's current value so it matches what the
                // buttons will send.
                sQuoteTitle = quotefor.Value;
                text2.Text = "Quote For:" + System.Environment.NewLine + sQuoteTitle + System.Environment.NewLine + System.Environment.NewLine + "Total: " + qTotal;

                RootElement eSummary = new RootElement("Objects");
                eSummary.Add(summary);

                var root = eSummary;
                // Each button passes the same lists, which PriceQuote also references, so edits
                // made through the row editors are included. The first argument selects email (0),
                // share (1) or PDF (2).
                btnEmail.Click += delegate
                {
                    SendQuoteAs(0, asObjectName, aiObjectCount, aiObjectPrice, asObjectSize, sQuoteTitle, notes);
		        };

                btnShare.Click += delegate
                {
                    SendQuoteAs(1, asObjectName, aiObjectCount, aiObjectPrice, asObjectSize, sQuoteTitle, notes);
                };

                btnPDF.Click += delegate
                {
                    SendQuoteAs(2, asObjectName, aiObjectCount, aiObjectPrice, asObjectSize, sQuoteTitle, notes);
                };

                // The adapter renders the root's section as the rows of the list view.
                DialogAdapter adapter = new DialogAdapter(this.View.Context, root, null);

                proposalList.Adapter = adapter; 
                summaryback.AddView(proposalList);

                // The container is added at the full dialog size only after the list has its
                // adapter, then the dialog is shown.
                dlg.AddContentView(summaryback, new ViewGroup.LayoutParams(nDWidth, nDHeight));
                dlg.Show(); 
            }
            catch
            {
                ProPresenter.App.ShowAlertDialog("Problem Building Price Quote", "Please restart and try again or try a different design file.", false);
				return;
            }
		}

        /// <summary>
        /// Reads the scroll container's scale factor. Only when its first child is the layered plan
        /// view does it resize that child to the display size times the scale and scale it to
        /// match. Example: width 1000 at scale 1.5 becomes 1500.
        /// </summary>
        public void DoZoom(bool bFromPinch = false)
        {
            Android.Views.View child = ((HVScrollView)this.View).GetChildAt(0);

            float fScale = ((HVScrollView)this.View).GetScaleFactor();

            if (child.GetType() == typeof(LayerRelativePlanView))
            {
                float nX = 0;
                float nY = 0;

                int nTop = 0;

                nX = nDisplayWidth * fScale;
                nY = nDisplayHeight * fScale;

                child.LayoutParameters = new Android.Widget.FrameLayout.LayoutParams((int)nX, (int)nY + nTop);

                child.ScaleX = fScale;
                child.ScaleY = fScale;
            }
        }
		
        /// <summary>
        /// Forwards the last touch position to the scroll container that is this fragment's view.
        /// </summary>
        public void SetLastMotionXY(float x, float y)  
		{
            ((HVScrollView)this.View).SetLastMotionXY(x, y);
		}
        
        /// <summary>
        /// Selects tree drawing (type 1) and stores the product's name, object ID and symbol ID as
        /// the current item. The first write saves the draw type on its own before the rest.
        /// </summary>
        public void SetTreeMode(PlanProduct p)
        {
            ProPresenter.App.Settings.DrawType = 1;
            ProPresenter.App.Settings.Write(); 

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
        }

        /// <summary>
        /// Same as SetTreeMode but with draw type 2.
        /// </summary>
        public void SetShrubMode(PlanProduct p)
        {
            ProPresenter.App.Settings.DrawType = 2;
            ProPresenter.App.Settings.Write(); 

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
        }

        /// <summary>
        /// Same as SetTreeMode but with draw type 3.
        /// </summary>
        public void SetFlowerMode(PlanProduct p)
        { 
            ProPresenter.App.Settings.DrawType = 3;
            ProPresenter.App.Settings.Write(); 

			ProPresenter.App.Settings.CurrentName = p.Name;
			ProPresenter.App.Settings.CurrentID = p.nObjectID;
			ProPresenter.App.Settings.CurrentSymbolID = p.nSymbolID;
			ProPresenter.App.Settings.Write();
        }

		/// <summary>Clears selected/active set id</summary>
        public void ClearSelectedButtons()
        {
            // An exception here stops the remaining reset steps and is silently ignored.
            try
            {
                HidePlantTools();

                // Each of the five line and plant tools is unflagged and its button shown as
                // unselected.
                ePropertyLine.IsSelected = false;
                ePropertyLine.UnSelectButton();

                eHouseLine.IsSelected = false;
                eHouseLine.UnSelectButton();

                ePlant.IsSelected = false;
                ePlant.UnSelectButton();

                ePaverLine.IsSelected = false;
                ePaverLine.UnSelectButton();

                eEdgingLine.IsSelected = false;
                eEdgingLine.UnSelectButton();

                // -1 means no item is selected. The draw mode returns to noOp and pattern mode
                // ends.
                this.nSelectIndex = -1;

                bSelect = false;
                nDrawMode = DrawModes.noOp;
                bPatternMode = false;

                // Both popups are refreshed and lose focus so no tool input stays active.
                pop.Update();
                popPlant.Update();

                popPlant.ContentView.ClearFocus();
                pop.ContentView.ClearFocus();

                MainActivity.SetHelpPlanViewBar();

                // Only layers that exist are redrawn, so they no longer show a selection.
                if (this.propertyPolygon != null)
                    this.propertyPolygon.Invalidate();
                if (this.housePolygon != null)
                    this.housePolygon.Invalidate();
                if (this.paverPolygon != null)
                    this.paverPolygon.Invalidate();
                if (this.edgingPolygon != null)
                    this.edgingPolygon.Invalidate();

                if (this.plantPolygon != null)
                    this.plantPolygon.Invalidate();
            }
            catch
            {
            }
        }
    }
}
