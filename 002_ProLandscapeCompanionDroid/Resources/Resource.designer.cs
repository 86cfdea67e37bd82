// Resource ids of the app (what the Android build tools generate as Resource.designer.cs).
// Ids follow Android's 0x7fTTnnnn scheme; the ids the code writes as numbers keep their values.

namespace ProLandscapeCompanion.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int dark_gray_fg = 0x7f050000;
        }

        public partial class Drawable
        {
            public const int EdgingLineV2 = 0x7f070000;
            public const int HardscapeV2 = 0x7f070001;
            public const int HouseLineV2 = 0x7f070002;
            public const int PDFicon = 0x7f070003;
            public const int PlantOutlineV2 = 0x7f070004;
            public const int PriceDollar = 0x7f070005;
            public const int PropertyLineV2 = 0x7f070006;
            public const int Send = 0x7f070007;
            public const int accessory_symbol = 0x7f07017c;
            public const int addshapeicon = 0x7f070008;
            public const int animal_88473 = 0x7f070009;
            public const int background_with_shadow_new = 0x7f070094;
            public const int btn_newplan = 0x7f07000a;
            public const int bulbwhiteicon = 0x7f07000b;
            public const int bulbwhiteiconoff = 0x7f07000c;
            public const int cameraicon = 0x7f07000d;
            public const int cancelicon = 0x7f07000e;
            public const int cancelpatternicon = 0x7f07000f;
            public const int centericon = 0x7f070010;
            public const int closeButton = 0x7f070011;
            public const int closeshapeicon = 0x7f070012;
            public const int cloudicon = 0x7f070013;
            public const int copyicon = 0x7f070014;
            public const int defbg = 0x7f070015;
            public const int deleteicon = 0x7f070016;
            public const int deviceicon = 0x7f070017;
            public const int draw_line = 0x7f070018;
            public const int draw_line2 = 0x7f070019;
            public const int edit_line = 0x7f07001a;
            public const int edit_line2 = 0x7f07001b;
            public const int galleryicon = 0x7f07001c;
            public const int helpicon = 0x7f07001d;
            public const int hideicon = 0x7f07001e;
            public const int ic_crop_square_white_24dp = 0x7f07001f;
            public const int ic_flag_white_24dp = 0x7f070020;
            public const int ic_menu_clear_playlist = 0x7f070021;
            public const int ic_menu_clear_playlist_g = 0x7f070022;
            public const int ic_menu_data = 0x7f070023;
            public const int ic_menu_erase = 0x7f070024;
            public const int ic_menu_erase_r = 0x7f0700cf;
            public const int ic_menu_star = 0x7f070025;
            public const int ic_menu_symbol = 0x7f070026;
            public const int ic_menu_undo = 0x7f070027;
            public const int ic_menu_undo_g = 0x7f070028;
            public const int ic_menu_undo_r = 0x7f0700bf;
            public const int icon_edging = 0x7f070029;
            public const int icons_sprinkler = 0x7f07002a;
            public const int lightsicon = 0x7f07002b;
            public const int lockicon = 0x7f07002c;
            public const int lockobjecticon = 0x7f07002d;
            public const int mailicon = 0x7f07002e;
            public const int markerminusicon = 0x7f07002f;
            public const int menuicon = 0x7f070030;
            public const int newicon = 0x7f070031;
            public const int objecticon = 0x7f070032;
            public const int pagearrowdownadjust = 0x7f070033;
            public const int planting_63979 = 0x7f070034;
            public const int popover_bottom_new = 0x7f070035;
            public const int popover_left_new = 0x7f070036;
            public const int popover_right_new = 0x7f070037;
            public const int popover_top_new = 0x7f070038;
            public const int saveicon = 0x7f070039;
            public const int sendicon = 0x7f07003a;
            public const int settingsicon = 0x7f07003b;
            public const int showicon = 0x7f07003c;
            public const int slideshowicon = 0x7f07003d;
            public const int srointlot_04 = 0x7f07003e;
            public const int stone = 0x7f07003f;
            public const int symbol_allium_horticulture_3000 = 0x7f070040;
            public const int symbol_clippedprivethedge_horticulture_2000 = 0x7f070041;
            public const int symbol_purespruce_horticulture_1000 = 0x7f070042;
            public const int trashcanicon = 0x7f070043;
            public const int undoicon = 0x7f070044;
            public const int unlockicon = 0x7f070045;
            public const int videoIconFile2 = 0x7f070046;
            public const int zoomicon = 0x7f070047;
        }

        public partial class Id
        {
            public const int HttpCatalogExplorerBackButton = 0x7f080000;
            public const int HttpCatalogExplorerCancelButton = 0x7f080001;
            public const int HttpCatalogExplorerExpandableListView = 0x7f080002;
            public const int HttpCatalogExplorerGridView = 0x7f080003;
            public const int HttpCatalogExplorerSearchView = 0x7f080004;
            public const int action_add = 0x7f080005;
            public const int action_append = 0x7f080006;
            public const int action_append2 = 0x7f080007;
            public const int action_camera = 0x7f080008;
            public const int action_cancelaction = 0x7f080009;
            public const int action_cancelpoint = 0x7f08000a;
            public const int action_cancelpoint2 = 0x7f08000b;
            public const int action_center = 0x7f08000c;
            public const int action_change = 0x7f08000d;
            public const int action_clear = 0x7f08000e;
            public const int action_collect = 0x7f08000f;
            public const int action_delete = 0x7f080010;
            public const int action_device = 0x7f080011;
            public const int action_draw = 0x7f080012;
            public const int action_draw2 = 0x7f080013;
            public const int action_dxf = 0x7f080014;
            public const int action_email = 0x7f080015;
            public const int action_export = 0x7f080016;
            public const int action_ftp = 0x7f080017;
            public const int action_ftp2 = 0x7f080018;
            public const int action_ftp3 = 0x7f080019;
            public const int action_gallery = 0x7f08001a;
            public const int action_help = 0x7f08001b;
            public const int action_hide = 0x7f08001c;
            public const int action_import = 0x7f08001d;
            public const int action_lighting = 0x7f08001e;
            public const int action_lock = 0x7f08001f;
            public const int action_lock2 = 0x7f080020;
            public const int action_new = 0x7f080021;
            public const int action_objectinfo = 0x7f080022;
            public const int action_paste = 0x7f080023;
            public const int action_photo = 0x7f080024;
            public const int action_present = 0x7f080025;
            public const int action_rotateleft = 0x7f080026;
            public const int action_rotateright = 0x7f080027;
            public const int action_save = 0x7f080028;
            public const int action_send = 0x7f080029;
            public const int action_starthouse = 0x7f08002a;
            public const int action_unhide = 0x7f08002b;
            public const int action_upload = 0x7f08002c;
            public const int action_zoomin = 0x7f08002d;
            public const int balloon_view = 0x7f08002e;
            public const int bottomtext = 0x7f08002f;
            public const int content_container_view = 0x7f080030;
            public const int expandableListView = 0x7f080031;
            public const int icon = 0x7f080032;
            public const int legacy_bar = 0x7f080033;
            public const int listView1 = 0x7f080034;
            public const int listview1 = 0x7f080035;
            public const int mainfragment = 0x7f080036;
            public const int menu_PlanViewClear = 0x7f0800e3;
            public const int menu_PlanViewUndo = 0x7f0800da;
            public const int root = 0x7f080037;
            public const int text1 = 0x7f080038;
            public const int text2 = 0x7f080039;
            public const int textview1 = 0x7f08003a;
            public const int toptext = 0x7f08003b;
        }

        public partial class Layout
        {
            public const int HttpCatalogExplorerView = 0x7f0b0000;
            public const int HttpImageGridView = 0x7f0b0001;
            public const int PresentationListRow = 0x7f0b0002;
            public const int dialog_button = 0x7f0b0040;
            public const int legacy_bar_view = 0x7f0b0003;
            public const int list_item = 0x7f0b0004;
            public const int planpopover_expandablelistview = 0x7f0b0005;
            public const int proposal_layout = 0x7f0b0006;
            public const int quote_content = 0x7f0b0007;
        }

        public partial class Menu
        {
            public const int menu_legacy = 0x7f0c0000;
        }

        public partial class Raw
        {
            public const int ApSvc = 0x7f0f0000;
            public const int flower_dot_3 = 0x7f0f002a;
            public const int flower_star_3 = 0x7f0f0001;
            public const int icon_flower = 0x7f0f0002;
            public const int icon_shrub = 0x7f0f0003;
            public const int icon_tree = 0x7f0f0004;
            public const int shrub_clipped_2 = 0x7f0f0005;
            public const int shrub_round_2 = 0x7f0f0015;
            public const int tree_deciduous_1 = 0x7f0f0006;
            public const int tree_evergreen_1 = 0x7f0f0007;
        }

        public partial class String
        {
            public const int app_name = 0x7f100000;
            public const int title_action_add = 0x7f100001;
            public const int title_action_append = 0x7f100002;
            public const int title_action_append2 = 0x7f100003;
            public const int title_action_camera = 0x7f100004;
            public const int title_action_cancelaction = 0x7f100005;
            public const int title_action_cancelpoint = 0x7f100006;
            public const int title_action_cancelpoint2 = 0x7f100007;
            public const int title_action_center = 0x7f100008;
            public const int title_action_change = 0x7f100009;
            public const int title_action_clear = 0x7f10000a;
            public const int title_action_collect = 0x7f10000b;
            public const int title_action_delete = 0x7f10000c;
            public const int title_action_device = 0x7f10000d;
            public const int title_action_draw = 0x7f10000e;
            public const int title_action_draw2 = 0x7f10000f;
            public const int title_action_dxf = 0x7f100010;
            public const int title_action_email = 0x7f100011;
            public const int title_action_export = 0x7f100012;
            public const int title_action_ftp = 0x7f100013;
            public const int title_action_ftp2 = 0x7f100014;
            public const int title_action_ftp3 = 0x7f100015;
            public const int title_action_gallery = 0x7f100016;
            public const int title_action_help = 0x7f100017;
            public const int title_action_hide = 0x7f100018;
            public const int title_action_import = 0x7f100019;
            public const int title_action_lighting = 0x7f10001a;
            public const int title_action_lock = 0x7f10001b;
            public const int title_action_lock2 = 0x7f10001c;
            public const int title_action_new = 0x7f10001d;
            public const int title_action_objectinfo = 0x7f10001e;
            public const int title_action_paste = 0x7f10001f;
            public const int title_action_photo = 0x7f100020;
            public const int title_action_present = 0x7f100021;
            public const int title_action_rotateleft = 0x7f100022;
            public const int title_action_rotateright = 0x7f100023;
            public const int title_action_save = 0x7f100024;
            public const int title_action_unhide = 0x7f100025;
            public const int title_action_upload = 0x7f100026;
            public const int title_action_zoomin = 0x7f100027;
        }

        public partial class Style
        {
            public const int AlertDialogTheme = 0x7f110000;
            public const int ThemeOverlaySettings = 0x7f1102dc;
            public const int ThemePopup = 0x7f110001;
            public const int Theme_App_Lite_Dialog = 0x7f1102db;
        }
    }
}
