/*
 * Holds the UI strings as public static fields. Each field starts as an empty string and is filled
 * from Localization.Get when UpdateText runs. Nothing here is per instance: the constructor does
 * nothing and all state is static. A field keeps whatever it last received until UpdateText
 * assigns it again, so UpdateText has to run again whenever the localized text should change.
 */
using UnityEngine;

namespace Lorvaren
{
    /// <summary> 
    /// 静的テキスト
    /// </summary>
    public class StaticText
    {
        /// <summary>
        /// The constructor sets nothing; callers read the static fields without creating an
        /// instance.
        /// </summary>
        public StaticText()
        {
        }

        //null exception対策で空文字に変更
        public static string HIT_GROUND = string.Empty;
        /// <summary>
        /// Every field is public and writable, so any code can overwrite a value, and that value
        /// holds until UpdateText next assigns the field.
        /// </summary>
        public static string HIT_WALL = string.Empty;
        /// <summary>
        /// The length and corner-radius labels sit apart from the numbers. Unit handling and number
        /// formatting belong to UnitManager, not to these strings.
        /// </summary>
        public static string COURSE_LENGTH = string.Empty;
        public static string SEGMENT_LENGTH = string.Empty;
        public static string CORNER_R = string.Empty;
        public static string SEGMENT_MAX = string.Empty;
        public static string SEGMENT_MIN = string.Empty;
        public static string SHORT = string.Empty;
        public static string MAX_ITEMS = string.Empty;
        public static string MAX_AUDIENCE = string.Empty;
        public static string NEXT_CURVE = string.Empty;
        /// <summary>
        /// The CP_ prefix marks these two as drawn from the course-detail keys rather than the
        /// STATICTEXT_ keys.
        /// </summary>
        public static string CP_DELETE = string.Empty;
        public static string CP_CANCEL = string.Empty;
        public static string LOOP_CANCEL = string.Empty;
        public static string SEG_TO_CURVE = string.Empty;
        public static string SEG_TO_STRAIGHT = string.Empty;
        public static string SEG_SPLIT = string.Empty;
        /// <summary>
        /// SEG_CANCEL is filled from the same key as CP_CANCEL, so after UpdateText the two hold
        /// the same text.
        /// </summary>
        public static string SEG_CANCEL = string.Empty;
        /// <summary>
        /// Both tight-surface fields read keys without the STATICTEXT_ prefix.
        /// </summary>
        public static string SEG_TIGHTSURFACE_ON = string.Empty;
        public static string SEG_TIGHTSURFACE_OFF = string.Empty;
        /// <summary>
        /// Each SCENERY field is paired with a key below that does not follow the STATICTEXT_
        /// naming.
        /// </summary>
        public static string SCENERY_1 = string.Empty;
        public static string SCENERY_2 = string.Empty;
        public static string SCENERY_3 = string.Empty;
        public static string SCENERY_4 = string.Empty;
        public static string SCENERY_5 = string.Empty;
        public static string SCENERY_6 = string.Empty;
        public static string SIGNIN = string.Empty;
        public static string SIGNIN_FAILED = string.Empty;
        public static string SIGNIN_TIMEOUT = string.Empty;
        public static string UPLOAD_SUCCESS = string.Empty;
        public static string UPLOAD_FAILED = string.Empty;
        public static string UPLOAD_TIMEOUT = string.Empty;
        public static string TED_FAILED = string.Empty;
        public static string UPLOAD = string.Empty;
        public static string LINETOOL_CURVE = string.Empty;
        public static string LINETOOL_STRAIGHT = string.Empty;
        /// <summary>
        /// Five bank labels, one per level from 0 to 4, each with its own key.
        /// </summary>
        public static string BANK_LV0 = string.Empty;
        public static string BANK_LV1 = string.Empty;
        public static string BANK_LV2 = string.Empty;
        public static string BANK_LV3 = string.Empty;
        public static string BANK_LV4 = string.Empty;
        /// <summary>
        /// Both course-end labels read HEADMENU keys, where the key names use CONNECT and
        /// DISCONNECT rather than LOOP and ONEWAY.
        /// </summary>
        public static string COURSEEND_LOOP = string.Empty;
        public static string COURSEEND_ONEWAY = string.Empty;
        public static string PHOTO_OFF = string.Empty;
        public static string PHOTO_ON = string.Empty;
        public static string LAYOUT_MODE = string.Empty;
        public static string ITEMLAYOUT = string.Empty;
        public static string CURBLAYOUT = string.Empty;
        /// <summary>
        /// The declaration order of the zone fields differs from their order in UpdateText; no
        /// field depends on another, so the order has no effect.
        /// </summary>
        public static string LAYOUT_ZONE_CITY = string.Empty;
        public static string LAYOUT_ZONE_MOUNTAIN = string.Empty;
        public static string LAYOUT_ZONE_FOREST = string.Empty;
        public static string LAYOUT_ZONE_DESERT = string.Empty;
        /// <summary>
        /// From here to the end, each POINTITEM or ZONEITEM field is filled from a key spelled
        /// exactly like the field name.
        /// </summary>
        public static string POINTITEM_AUDIENCE = string.Empty;
        public static string POINTITEM_AURORAVISION = string.Empty;
        public static string POINTITEM_BANNER = string.Empty;
        public static string POINTITEM_BILLBOARD = string.Empty;
        public static string POINTITEM_BOARD = string.Empty;
        public static string POINTITEM_CACTUS = string.Empty;
        public static string POINTITEM_CACTUSGROUP = string.Empty;
        public static string POINTITEM_CLIFF = string.Empty;
        public static string POINTITEM_ELECTRICWIRE = string.Empty;
        public static string POINTITEM_FOREST = string.Empty;
        public static string POINTITEM_GATE = string.Empty;
        public static string POINTITEM_GATE_BOTHSIDES = string.Empty;
        public static string POINTITEM_GRASS = string.Empty;
        public static string POINTITEM_HOUSE = string.Empty;
        public static string POINTITEM_MARSHALLPOST = string.Empty;
        public static string POINTITEM_MUSTARD = string.Empty;
        public static string POINTITEM_OBJECT = string.Empty;
        public static string POINTITEM_RALLYGATE = string.Empty;
        public static string POINTITEM_ROCK = string.Empty;
        public static string POINTITEM_SIGNBOARD = string.Empty;
        public static string POINTITEM_STAND = string.Empty;
        public static string POINTITEM_STREETLIGHT = string.Empty;
        public static string POINTITEM_TENT = string.Empty;
        public static string POINTITEM_TREE = string.Empty;
        public static string POINTITEM_WOOD = string.Empty;
        public static string POINTITEM_WOODS = string.Empty;
        public static string ZONEITEM_CURBSTONE = string.Empty;

        static public void UpdateText()
        {
            // Each line takes the string Localization.Get returns for its key at this moment. The
            // fields hold copies of those results and do not follow later changes until this
            // method runs again.
            HIT_GROUND = Localization.Get ("STATICTEXT_HIT_GROUND");
            HIT_WALL = Localization.Get ("STATICTEXT_HIT_WALL");
            COURSE_LENGTH = Localization.Get ("STATICTEXT_COURSE_LENGTH");
            SEGMENT_LENGTH =  Localization.Get ("STATICTEXT_SEGMENT_LENGTH");
            CORNER_R =  Localization.Get ("STATICTEXT_CORNER_R");
            SEGMENT_MAX = Localization.Get ("STATICTEXT_SEGMENT_MAX");
            SEGMENT_MIN = Localization.Get ("STATICTEXT_SHORT");
            // Same key as the line above, so both fields get the same text.
            SHORT = Localization.Get ("STATICTEXT_SHORT");
            MAX_ITEMS = Localization.Get ("STATICTEXT_MAX_ITEMS");
            MAX_AUDIENCE = Localization.Get ("STATICTEXT_MAX_AUDIENCE");
            NEXT_CURVE = Localization.Get ("STATICTEXT_NEXT_CURVE");
            // The CP_ fields read COURSE_DETAIL keys, as noted at their declarations.
            CP_DELETE = Localization.Get ("COURSE_DETAIL_DELETE");
            CP_CANCEL = Localization.Get ("COURSE_DETAIL_CANCEL");
            LOOP_CANCEL = Localization.Get ("STATICTEXT_LOOP_CANCEL");
            SEG_TO_CURVE = Localization.Get ("STATICTEXT_SEG_TO_CURVE");
            SEG_TO_STRAIGHT = Localization.Get ("STATICTEXT_SEG_TO_STRAIGHT");
            SEG_SPLIT = Localization.Get ("STATICTEXT_SEG_SPLIT");
            SEG_CANCEL = Localization.Get ("COURSE_DETAIL_CANCEL");
            // The tight-surface keys have no STATICTEXT_ prefix.
            SEG_TIGHTSURFACE_ON = Localization.Get ("TIGHTSURFACE_ON");
            SEG_TIGHTSURFACE_OFF = Localization.Get ("TIGHTSURFACE_OFF");
            SCENERY_1 = Localization.Get ("DEATHVALLEY");
            SCENERY_2 = Localization.Get ("EIFEL");
            SCENERY_3 = Localization.Get ("ANDALUCIA");
            SCENERY_5 = Localization.Get ("EIFEL_PLAIN");
            SIGNIN = Localization.Get ("STATICTEXT_SIGNIN");
            SIGNIN_FAILED = Localization.Get ("STATICTEXT_SIGNIN_FAILED");
            SIGNIN_TIMEOUT = Localization.Get ("STATICTEXT_SIGNIN_TIMEOUT");
            UPLOAD_SUCCESS = Localization.Get ("STATICTEXT_UPLOAD_SUCCESS");
            UPLOAD_FAILED = Localization.Get ("STATICTEXT_UPLOAD_FAILED");
            UPLOAD_TIMEOUT = Localization.Get ("STATICTEXT_UPLOAD_TIMEOUT");
            TED_FAILED = Localization.Get ("STATICTEXT_TED_FAILED");
            UPLOAD = Localization.Get ("STATICTEXT_UPLOAD");
            LINETOOL_CURVE = Localization.Get ("STATICTEXT_LINETOOL_CURVE");
            // The straight line-tool label reads LAYOUT_STRAIGHT, while the curve label reads a
            // STATICTEXT_ key.
            LINETOOL_STRAIGHT = Localization.Get ("LAYOUT_STRAIGHT");
            BANK_LV0 = Localization.Get ("STATICTEXT_BANK_LV0");
            BANK_LV1 = Localization.Get ("STATICTEXT_BANK_LV1");
            BANK_LV2 = Localization.Get ("STATICTEXT_BANK_LV2");
            BANK_LV3 = Localization.Get ("STATICTEXT_BANK_LV3");
            BANK_LV4 = Localization.Get ("STATICTEXT_BANK_LV4");
            // The loop label reads the CONNECT key and the one-way label the DISCONNECT key.
            COURSEEND_LOOP = Localization.Get ("HEADMENU_COURSEEND_CONNECT");
            COURSEEND_ONEWAY = Localization.Get ("HEADMENU_COURSEEND_DISCONNECT");
            // The photo labels also read HEADMENU keys.
            PHOTO_OFF = Localization.Get ("HEADMENU_PHOTO_OFF");
            PHOTO_ON = Localization.Get ("HEADMENU_PHOTO_ON");
            LAYOUT_MODE = Localization.Get ("LAYOUT_MODE");
            ITEMLAYOUT = Localization.Get ("ITEMLAYOUT");
            CURBLAYOUT = Localization.Get ("CURBLAYOUT");
            // The zone assignments run in a different order from the declarations; each is
            // independent.
            LAYOUT_ZONE_CITY = Localization.Get ("LAYOUT_ZONE_CITY");
            LAYOUT_ZONE_DESERT = Localization.Get ("LAYOUT_ZONE_DESERT");
            LAYOUT_ZONE_FOREST = Localization.Get ("LAYOUT_ZONE_FOREST");
            LAYOUT_ZONE_MOUNTAIN = Localization.Get ("LAYOUT_ZONE_MOUNTAIN");
            // From here on, each key equals the field name, so a new item label needs a matching
            // key in the localization data.
            POINTITEM_AUDIENCE = Localization.Get ("POINTITEM_AUDIENCE");
            POINTITEM_AURORAVISION = Localization.Get ("POINTITEM_AURORAVISION");
            POINTITEM_BANNER = Localization.Get ("POINTITEM_BANNER");
            POINTITEM_BILLBOARD = Localization.Get ("POINTITEM_BILLBOARD");
            POINTITEM_BOARD = Localization.Get ("POINTITEM_BOARD");
            POINTITEM_CACTUS = Localization.Get ("POINTITEM_CACTUS");
            POINTITEM_CACTUSGROUP = Localization.Get ("POINTITEM_CACTUSGROUP");
            POINTITEM_CLIFF = Localization.Get ("POINTITEM_CLIFF");
            POINTITEM_ELECTRICWIRE = Localization.Get ("POINTITEM_ELECTRICWIRE");
            POINTITEM_FOREST = Localization.Get ("POINTITEM_FOREST");
            POINTITEM_GATE = Localization.Get ("POINTITEM_GATE");
            POINTITEM_GATE_BOTHSIDES = Localization.Get ("POINTITEM_GATE_BOTHSIDES");
            POINTITEM_GRASS = Localization.Get ("POINTITEM_GRASS");
            POINTITEM_HOUSE = Localization.Get ("POINTITEM_HOUSE");
            POINTITEM_MARSHALLPOST = Localization.Get ("POINTITEM_MARSHALLPOST");
            POINTITEM_MUSTARD = Localization.Get ("POINTITEM_MUSTARD");
            POINTITEM_OBJECT = Localization.Get ("POINTITEM_OBJECT");
            POINTITEM_RALLYGATE = Localization.Get ("POINTITEM_RALLYGATE");
            POINTITEM_ROCK = Localization.Get ("POINTITEM_ROCK");
            POINTITEM_SIGNBOARD = Localization.Get ("POINTITEM_SIGNBOARD");
            POINTITEM_STAND = Localization.Get ("POINTITEM_STAND");
            POINTITEM_STREETLIGHT = Localization.Get ("POINTITEM_STREETLIGHT");
            POINTITEM_TENT = Localization.Get ("POINTITEM_TENT");
            POINTITEM_TREE = Localization.Get ("POINTITEM_TREE");
            POINTITEM_WOOD = Localization.Get ("POINTITEM_WOOD");
            POINTITEM_WOODS = Localization.Get ("POINTITEM_WOODS");
            // The last assignment; any field not assigned above keeps the value it held before the
            // call.
            ZONEITEM_CURBSTONE = Localization.Get ("ZONEITEM_CURBSTONE");
        }
    }
}
