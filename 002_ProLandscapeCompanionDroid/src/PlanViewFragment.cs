/*
 * Builds the scrollable drawing surface for an InteractivePlan and keeps the editor's shared state
 * in public fields. OnCreateView makes a white square background bitmap, shows it in an image view
 * inside a layer view that is 1.5 times the screen in each dimension, and wraps that layer view in
 * a two-way scroll container. The scroll and layer views are both built with this fragment, so
 * these fields are state they can reach. OnCreateView writes the background size, centering
 * offsets and view extents into the fields, and OnCreate only calls the base implementation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Dialog;
using MonoCross;
using MonoCross.Droid;
using MonoCross.Navigation;
using ProPresenter;
using ProLandscapeCompanion;
using PortableStorage;


namespace ProLandscapeCompanion.Droid
{
    [Activity(Label = "PlanViewFragment")]			
    public partial class PlanViewFragment : MXFragmentView <InteractivePlan>
    {

        /// <summary>
        /// Offsets that center the background inside the larger layer view; they stay zero when the
        /// layer is not larger on that axis.
        /// </summary>
        public System.Int32 nViewXOffset = 0;
        public System.Int32 nViewYOffset = 0;
        public System.Int32 nDisplayWidth = 0;
        public System.Int32 nDisplayHeight = 0;
        public System.Int32 nViewHeight = 0;
        public System.Boolean bIsZoomed = false;
        public float fDragX = 0.0f;
        public float fDragY = 0.0f;
        public float fBaseHeight = 0.0f;
        public System.Boolean bIsDirty = false;
        public System.Boolean bIsBackgroundDirty = false;
        public System.Boolean bCancelExit = false;
        public System.Boolean bBackKey = false;
        public System.Boolean bBackKeyPressed = false;
        public System.Boolean bHomePressed = false;
        public System.Boolean bShowPressed = false;
        public System.Boolean bDesignPressed = false;
        public System.Boolean bNewDesign = false;
        public System.Boolean bLockBackground = false;
        public System.Boolean bPointerDown = false;
        public System.Boolean bIsMoving = false;
        /// <summary>
        /// Start at 1 and are replaced with the real bitmap size in OnCreateView.
        /// </summary>
        public System.Int32 nBackImageWidth = 1;
        public System.Int32 nBackImageHeight = 1;
        PopupWindow pop = null;
        PopupWindow popPlant = null;

        /// <summary>
        /// Set in OnCreateView to the layer view's layout height and width.
        /// </summary>
        public System.Int32 nViewBottom;
        public System.Int32 nViewRight;
        public System.Int32 nOrgViewWidth = 0;
        public System.Int32 nOrgViewHeight = 0; 
        public System.Int32 nOrgViewX = 0;
        public System.Int32 nOrgViewY = 0;

        public PropertyLinePolygon propertyPolygon = null;
        public List<Android.Graphics.Point> propertyPoints = null;
        public List<Android.Graphics.Point> propertyMidPoints = null;
        public List<PointArray> Ppa = null;

        public HouseLinePolygon housePolygon = null;
        public List<Android.Graphics.Point> housePoints = null;
        public List<Android.Graphics.Point> houseMidPoints = null;
        public List<PointArray> Hpa = null;
        public PlantLayerPolygon plantPolygon = null;
        public PlantPointArray plantArray = null;
        public PaverLinePolygon paverPolygon = null;
        public List<Android.Graphics.Point> paverPoints = null;
        public List<Android.Graphics.Point> paverMidPoints = null;
        public List<PointArray> Vpa = null;
        public EdgingLinePolygon edgingPolygon = null;
        public List<Android.Graphics.Point> edgingPoints = null;
        public List<PointArray> Epa = null;

        public bool bSelect = false;
        public bool bMove = false;
        public Android.Graphics.Point movePoint = null;
        /// <summary>
        /// Drawing begins in the no-operation mode until something changes it.
        /// </summary>
        public System.Int32 nDrawMode = DrawModes.noOp;
        public bool bPatternMode = false;
        public bool bDidScale = false;
        public System.String Title = "untitled";

        public float fImageScale = 1.0f;
        public float fLastZoomFactor = 1.0f;
        public float fGalleryBitmapSize = 100.0f;
        public float fGalleryWidth = 350.0f;
        public bool bDoInitialZoom = true;
        public float fInitialZoomFactor = 1.0f;

        ImageElement ePropertyLine = null;
        ImageElement eHouseLine = null;
        ImageElement ePlant = null;
        ImageElement ePaverLine = null;
        ImageElement eEdgingLine = null;
        ImageElement eSymbol = null;
        public PlantSymbolArray symbolArray = null;
        public DatabaseSymbolArray dbArray = null;
        public Int32 nSymbolChangeID = 0;
        ImageElement eEditSymbol = null;
        ImageElement eCurrentSymbol = null;
        ImageElement ePriceQuote = null;
        public PlanPopoverExpandableListView popover = null;
        private Dialog plantDBDialog = null;
        private Dialog SelectSymDialog = null;
        public Int32 nGlobalHandleSize = 40;
        /// <summary>
        /// -1 marks that no element is being moved or selected.
        /// </summary>
        public System.Int32 nMoveIndex = -1;
        public System.Int32 nSelectIndex = -1;
        public Android.Graphics.Rect m_clipRect = new Android.Graphics.Rect();
        public System.Int32 nDrawType = 1;
        public System.String sCurName = "";
        public System.Int32 nCurObjectID = -1;
        public System.Int32 nColorID = 1;
        public System.Int32 nCurSymbolID = -1;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The scroll container gets this fragment, so it can read and update the fields above.
            HVScrollView hv = new HVScrollView(container.Context, this);

            int bw = 0, bh = 0;

            DisplayMetrics dm = Resources.DisplayMetrics;
            // The bitmap is square, with a side of screen height plus a quarter of it, using
            // integer division; for a 1600-pixel-high screen that is 1600 + 400 = 2000.
            Android.Graphics.Bitmap bmBackground = InteractiveDesignActivity.GraphicsUtility.CreateBlankBitmap(dm.HeightPixels + dm.HeightPixels/4, dm.HeightPixels + dm.HeightPixels/4, Android.Graphics.Color.White, true);
            bw = bmBackground.Width;
            bh = bmBackground.Height;

            nBackImageWidth = bw;
            nBackImageHeight = bh;

            fBaseHeight = bh;

            LayerRelativePlanView lv = new LayerRelativePlanView(container.Context, this);
            lv.SetBackgroundColor(Android.Graphics.Color.Gray);

            // These density-independent sizes are replaced on the next two lines, so layout uses
            // raw pixels.
            int width = (int)(dm.WidthPixels / Resources.DisplayMetrics.Density);
            int height = (int)(dm.HeightPixels / Resources.DisplayMetrics.Density);
            width = dm.WidthPixels;
            height = dm.HeightPixels;

            // The layer view spans 1.5 times the screen, and the leftover space on each side is
            // half the difference. With a 1080 by 1600 screen and a 2000-pixel bitmap, the width
            // gives 1620, which is not above 2000, so there is no x offset. The height gives 2400,
            // so the y offset is (2400 - 2000) / 2 = 200.
            if (width + width / 2 > bw)
            {
                nViewXOffset = (width + width / 2 - bw) / 2;
            }
            if (height + height / 2 > bh)
            {
                nViewYOffset = (height + height / 2 - bh) / 2;
            }

            // Same 1.5 multiple used for the offsets; for non-negative widths, casting width * .5f
            // gives the same value as width / 2.
            lv.LayoutParameters = new FrameLayout.LayoutParams(width + (int)(width * .5f), height + (int)(height * .5f));

            BackImageView i1 = new BackImageView(container.Context);

            i1.SetAdjustViewBounds(true);
            // FitXy together with layout params of exactly the bitmap's size shows it at
            // one-to-one scale.
            i1.SetScaleType(ImageView.ScaleType.FitXy);
            i1.SetBackgroundColor(Android.Graphics.Color.Transparent);
            i1.DrawingCacheEnabled = true;
            i1.LayoutParameters = new RelativeLayout.LayoutParams(bw, bh);
            i1.SetImageBitmap(bmBackground);
            lv.AddView(i1);
            // The image view is positioned at the offsets only after it has been added to the
            // layer view.
            i1.SetX(nViewXOffset);
            i1.SetY(nViewYOffset);

            hv.SetBackgroundColor(Android.Graphics.Color.Gray);

            hv.AddView(lv);
            nDisplayWidth = width;
            nDisplayHeight = height;

            nDisplayWidth = width;
            nDisplayHeight = height;

            // These come from the layout parameters set above, so they equal 1.5 times the screen
            // size and not the bitmap size.
            nViewBottom = lv.LayoutParameters.Height;
            nViewRight = lv.LayoutParameters.Width;

            // The action bar title and the Title field are both set so they start out matching.
            MainActivity._legacybar.Title = "untitled";
            this.Title = "untitled";

            // The scroll container is the fragment's root view, and the layer and image views sit
            // inside it.
            return hv;
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
    }
}
