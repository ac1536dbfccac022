#pragma warning disable 1591

namespace App.Resources {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	internal class Resource2 {
		static Resource2() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource2() {
		}
		
		public static void AssignResourceIds() {
			global::Plugin.Permissions.Resource.Attribute.alpha = 2130771970;
			global::Plugin.Permissions.Resource.Attribute.coordinatorLayoutStyle = 2130771975;
			global::Plugin.Permissions.Resource.Attribute.font = 2130771980;
			global::Plugin.Permissions.Resource.Attribute.fontProviderAuthority = 2130771981;
			global::Plugin.Permissions.Resource.Attribute.fontProviderCerts = 2130771982;
			global::Plugin.Permissions.Resource.Attribute.fontProviderFetchStrategy = 2130771983;
			global::Plugin.Permissions.Resource.Attribute.fontProviderFetchTimeout = 2130771984;
			global::Plugin.Permissions.Resource.Attribute.fontProviderPackage = 2130771985;
			global::Plugin.Permissions.Resource.Attribute.fontProviderQuery = 2130771986;
			global::Plugin.Permissions.Resource.Attribute.fontStyle = 2130771987;
			global::Plugin.Permissions.Resource.Attribute.fontVariationSettings = 2130771988;
			global::Plugin.Permissions.Resource.Attribute.fontWeight = 2130771989;
			global::Plugin.Permissions.Resource.Attribute.keylines = 2130771993;
			global::Plugin.Permissions.Resource.Attribute.layout_anchor = 2130771994;
			global::Plugin.Permissions.Resource.Attribute.layout_anchorGravity = 2130771995;
			global::Plugin.Permissions.Resource.Attribute.layout_behavior = 2130771996;
			global::Plugin.Permissions.Resource.Attribute.layout_dodgeInsetEdges = 2130771997;
			global::Plugin.Permissions.Resource.Attribute.layout_insetEdge = 2130771998;
			global::Plugin.Permissions.Resource.Attribute.layout_keyline = 2130771999;
			global::Plugin.Permissions.Resource.Attribute.statusBarBackground = 2130772015;
			global::Plugin.Permissions.Resource.Attribute.ttcIndex = 2130772020;
			global::Plugin.Permissions.Resource.Color.browser_actions_bg_grey = 2130837506;
			global::Plugin.Permissions.Resource.Color.browser_actions_divider_color = 2130837507;
			global::Plugin.Permissions.Resource.Color.browser_actions_text_color = 2130837508;
			global::Plugin.Permissions.Resource.Color.browser_actions_title_color = 2130837509;
			global::Plugin.Permissions.Resource.Color.notification_action_color_filter = 2130837512;
			global::Plugin.Permissions.Resource.Color.notification_icon_bg_color = 2130837513;
			global::Plugin.Permissions.Resource.Dimension.browser_actions_context_menu_max_width = 2130903040;
			global::Plugin.Permissions.Resource.Dimension.browser_actions_context_menu_min_padding = 2130903041;
			global::Plugin.Permissions.Resource.Dimension.compat_button_inset_horizontal_material = 2130903042;
			global::Plugin.Permissions.Resource.Dimension.compat_button_inset_vertical_material = 2130903043;
			global::Plugin.Permissions.Resource.Dimension.compat_button_padding_horizontal_material = 2130903044;
			global::Plugin.Permissions.Resource.Dimension.compat_button_padding_vertical_material = 2130903045;
			global::Plugin.Permissions.Resource.Dimension.compat_control_corner_material = 2130903046;
			global::Plugin.Permissions.Resource.Dimension.compat_notification_large_icon_max_height = 2130903047;
			global::Plugin.Permissions.Resource.Dimension.compat_notification_large_icon_max_width = 2130903048;
			global::Plugin.Permissions.Resource.Dimension.notification_action_icon_size = 2130903053;
			global::Plugin.Permissions.Resource.Dimension.notification_action_text_size = 2130903054;
			global::Plugin.Permissions.Resource.Dimension.notification_big_circle_margin = 2130903055;
			global::Plugin.Permissions.Resource.Dimension.notification_content_margin_start = 2130903056;
			global::Plugin.Permissions.Resource.Dimension.notification_large_icon_height = 2130903057;
			global::Plugin.Permissions.Resource.Dimension.notification_large_icon_width = 2130903058;
			global::Plugin.Permissions.Resource.Dimension.notification_main_column_padding_top = 2130903059;
			global::Plugin.Permissions.Resource.Dimension.notification_media_narrow_margin = 2130903060;
			global::Plugin.Permissions.Resource.Dimension.notification_right_icon_size = 2130903061;
			global::Plugin.Permissions.Resource.Dimension.notification_right_side_padding_top = 2130903062;
			global::Plugin.Permissions.Resource.Dimension.notification_small_icon_background_padding = 2130903063;
			global::Plugin.Permissions.Resource.Dimension.notification_small_icon_size_as_large = 2130903064;
			global::Plugin.Permissions.Resource.Dimension.notification_subtext_size = 2130903065;
			global::Plugin.Permissions.Resource.Dimension.notification_top_pad = 2130903066;
			global::Plugin.Permissions.Resource.Dimension.notification_top_pad_large_text = 2130903067;
			global::Plugin.Permissions.Resource.Drawable.notification_action_background = 2130968620;
			global::Plugin.Permissions.Resource.Drawable.notification_bg = 2130968621;
			global::Plugin.Permissions.Resource.Drawable.notification_bg_low = 2130968622;
			global::Plugin.Permissions.Resource.Drawable.notification_bg_low_normal = 2130968623;
			global::Plugin.Permissions.Resource.Drawable.notification_bg_low_pressed = 2130968624;
			global::Plugin.Permissions.Resource.Drawable.notification_bg_normal = 2130968625;
			global::Plugin.Permissions.Resource.Drawable.notification_bg_normal_pressed = 2130968626;
			global::Plugin.Permissions.Resource.Drawable.notification_icon_background = 2130968627;
			global::Plugin.Permissions.Resource.Drawable.notification_template_icon_bg = 2130968628;
			global::Plugin.Permissions.Resource.Drawable.notification_template_icon_low_bg = 2130968629;
			global::Plugin.Permissions.Resource.Drawable.notification_tile_bg = 2130968630;
			global::Plugin.Permissions.Resource.Drawable.notify_panel_notification_icon_bg = 2130968631;
			global::Plugin.Permissions.Resource.Id.accessibility_action_clickable_span = 2131034112;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_0 = 2131034113;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_1 = 2131034114;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_10 = 2131034115;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_11 = 2131034116;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_12 = 2131034117;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_13 = 2131034118;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_14 = 2131034119;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_15 = 2131034120;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_16 = 2131034121;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_17 = 2131034122;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_18 = 2131034123;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_19 = 2131034124;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_2 = 2131034125;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_20 = 2131034126;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_21 = 2131034127;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_22 = 2131034128;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_23 = 2131034129;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_24 = 2131034130;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_25 = 2131034131;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_26 = 2131034132;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_27 = 2131034133;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_28 = 2131034134;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_29 = 2131034135;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_3 = 2131034136;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_30 = 2131034137;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_31 = 2131034138;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_4 = 2131034139;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_5 = 2131034140;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_6 = 2131034141;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_7 = 2131034142;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_8 = 2131034143;
			global::Plugin.Permissions.Resource.Id.accessibility_custom_action_9 = 2131034144;
			global::Plugin.Permissions.Resource.Id.actions = 2131034150;
			global::Plugin.Permissions.Resource.Id.action_container = 2131034146;
			global::Plugin.Permissions.Resource.Id.action_divider = 2131034147;
			global::Plugin.Permissions.Resource.Id.action_image = 2131034148;
			global::Plugin.Permissions.Resource.Id.action_text = 2131034149;
			global::Plugin.Permissions.Resource.Id.all = 2131034151;
			global::Plugin.Permissions.Resource.Id.@async = 2131034153;
			global::Plugin.Permissions.Resource.Id.blocking = 2131034154;
			global::Plugin.Permissions.Resource.Id.bottom = 2131034155;
			global::Plugin.Permissions.Resource.Id.browser_actions_header_text = 2131034156;
			global::Plugin.Permissions.Resource.Id.browser_actions_menu_items = 2131034159;
			global::Plugin.Permissions.Resource.Id.browser_actions_menu_item_icon = 2131034157;
			global::Plugin.Permissions.Resource.Id.browser_actions_menu_item_text = 2131034158;
			global::Plugin.Permissions.Resource.Id.browser_actions_menu_view = 2131034160;
			global::Plugin.Permissions.Resource.Id.center = 2131034162;
			global::Plugin.Permissions.Resource.Id.center_horizontal = 2131034163;
			global::Plugin.Permissions.Resource.Id.center_vertical = 2131034164;
			global::Plugin.Permissions.Resource.Id.chronometer = 2131034165;
			global::Plugin.Permissions.Resource.Id.clip_horizontal = 2131034166;
			global::Plugin.Permissions.Resource.Id.clip_vertical = 2131034167;
			global::Plugin.Permissions.Resource.Id.dialog_button = 2131034168;
			global::Plugin.Permissions.Resource.Id.end = 2131034169;
			global::Plugin.Permissions.Resource.Id.fill = 2131034195;
			global::Plugin.Permissions.Resource.Id.fill_horizontal = 2131034196;
			global::Plugin.Permissions.Resource.Id.fill_vertical = 2131034197;
			global::Plugin.Permissions.Resource.Id.forever = 2131034201;
			global::Plugin.Permissions.Resource.Id.icon = 2131034202;
			global::Plugin.Permissions.Resource.Id.icon_group = 2131034203;
			global::Plugin.Permissions.Resource.Id.info = 2131034204;
			global::Plugin.Permissions.Resource.Id.italic = 2131034205;
			global::Plugin.Permissions.Resource.Id.left = 2131034206;
			global::Plugin.Permissions.Resource.Id.line1 = 2131034207;
			global::Plugin.Permissions.Resource.Id.line3 = 2131034208;
			global::Plugin.Permissions.Resource.Id.none = 2131034212;
			global::Plugin.Permissions.Resource.Id.normal = 2131034213;
			global::Plugin.Permissions.Resource.Id.notification_background = 2131034214;
			global::Plugin.Permissions.Resource.Id.notification_main_column = 2131034215;
			global::Plugin.Permissions.Resource.Id.notification_main_column_container = 2131034216;
			global::Plugin.Permissions.Resource.Id.right = 2131034218;
			global::Plugin.Permissions.Resource.Id.right_icon = 2131034219;
			global::Plugin.Permissions.Resource.Id.right_side = 2131034220;
			global::Plugin.Permissions.Resource.Id.start = 2131034222;
			global::Plugin.Permissions.Resource.Id.tag_accessibility_actions = 2131034225;
			global::Plugin.Permissions.Resource.Id.tag_accessibility_clickable_spans = 2131034226;
			global::Plugin.Permissions.Resource.Id.tag_accessibility_heading = 2131034227;
			global::Plugin.Permissions.Resource.Id.tag_accessibility_pane_title = 2131034228;
			global::Plugin.Permissions.Resource.Id.tag_screen_reader_focusable = 2131034229;
			global::Plugin.Permissions.Resource.Id.tag_transition_group = 2131034230;
			global::Plugin.Permissions.Resource.Id.tag_unhandled_key_event_manager = 2131034231;
			global::Plugin.Permissions.Resource.Id.tag_unhandled_key_listeners = 2131034232;
			global::Plugin.Permissions.Resource.Id.text = 2131034233;
			global::Plugin.Permissions.Resource.Id.text2 = 2131034234;
			global::Plugin.Permissions.Resource.Id.time = 2131034236;
			global::Plugin.Permissions.Resource.Id.title = 2131034237;
			global::Plugin.Permissions.Resource.Id.top = 2131034238;
			global::Plugin.Permissions.Resource.Integer.status_bar_notification_info_maxnum = 2131099651;
			global::Plugin.Permissions.Resource.Layout.browser_actions_context_menu_page = 2131165184;
			global::Plugin.Permissions.Resource.Layout.browser_actions_context_menu_row = 2131165185;
			global::Plugin.Permissions.Resource.Layout.custom_dialog = 2131165186;
			global::Plugin.Permissions.Resource.Layout.notification_action = 2131165193;
			global::Plugin.Permissions.Resource.Layout.notification_action_tombstone = 2131165194;
			global::Plugin.Permissions.Resource.Layout.notification_template_custom_big = 2131165201;
			global::Plugin.Permissions.Resource.Layout.notification_template_icon_group = 2131165202;
			global::Plugin.Permissions.Resource.Layout.notification_template_part_chronometer = 2131165206;
			global::Plugin.Permissions.Resource.Layout.notification_template_part_time = 2131165207;
			global::Plugin.Permissions.Resource.String.status_bar_notification_info_overflow = 2131296302;
			global::Plugin.Permissions.Resource.Style.TextAppearance_Compat_Notification = 2131361800;
			global::Plugin.Permissions.Resource.Style.TextAppearance_Compat_Notification_Info = 2131361801;
			global::Plugin.Permissions.Resource.Style.TextAppearance_Compat_Notification_Line2 = 2131361803;
			global::Plugin.Permissions.Resource.Style.TextAppearance_Compat_Notification_Time = 2131361806;
			global::Plugin.Permissions.Resource.Style.TextAppearance_Compat_Notification_Title = 2131361808;
			global::Plugin.Permissions.Resource.Style.Widget_Compat_NotificationActionContainer = 2131361811;
			global::Plugin.Permissions.Resource.Style.Widget_Compat_NotificationActionText = 2131361812;
			global::Plugin.Permissions.Resource.Style.Widget_Support_CoordinatorLayout = 2131361813;
			global::Plugin.Permissions.Resource.Styleable.ColorStateListItem = Styleable2.ColorStateListItem;
			global::Plugin.Permissions.Resource.Styleable.ColorStateListItem_alpha = 2;
			global::Plugin.Permissions.Resource.Styleable.ColorStateListItem_android_alpha = 1;
			global::Plugin.Permissions.Resource.Styleable.ColorStateListItem_android_color = 0;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout = Styleable2.CoordinatorLayout;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_keylines = 0;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout = Styleable2.CoordinatorLayoutLayout;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_android_layout_gravity = 0;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_anchor = 1;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_anchorGravity = 2;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_behavior = 3;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_dodgeInsetEdges = 4;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_insetEdge = 5;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_Layout_layout_keyline = 6;
			global::Plugin.Permissions.Resource.Styleable.CoordinatorLayout_statusBarBackground = 1;
			global::Plugin.Permissions.Resource.Styleable.FontFamily = Styleable2.FontFamily;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont = Styleable2.FontFamilyFont;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_android_font = 0;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_android_fontStyle = 2;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_android_fontVariationSettings = 4;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_android_fontWeight = 1;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_android_ttcIndex = 3;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_font = 5;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_fontStyle = 6;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_fontVariationSettings = 7;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_fontWeight = 8;
			global::Plugin.Permissions.Resource.Styleable.FontFamilyFont_ttcIndex = 9;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderAuthority = 0;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderCerts = 1;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderFetchStrategy = 2;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderFetchTimeout = 3;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderPackage = 4;
			global::Plugin.Permissions.Resource.Styleable.FontFamily_fontProviderQuery = 5;
			global::Plugin.Permissions.Resource.Styleable.GradientColor = Styleable2.GradientColor;
			global::Plugin.Permissions.Resource.Styleable.GradientColorItem = Styleable2.GradientColorItem;
			global::Plugin.Permissions.Resource.Styleable.GradientColorItem_android_color = 0;
			global::Plugin.Permissions.Resource.Styleable.GradientColorItem_android_offset = 1;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_centerColor = 7;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_centerX = 3;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_centerY = 4;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_endColor = 1;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_endX = 10;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_endY = 11;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_gradientRadius = 5;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_startColor = 0;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_startX = 8;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_startY = 9;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_tileMode = 6;
			global::Plugin.Permissions.Resource.Styleable.GradientColor_android_type = 2;
			global::Plugin.Permissions.Resource.Xml.xamarin_essentials_fileprovider_file_paths = 2131492866;
			global::Xamarin.Essentials.Resource.Attribute.alpha = 2130771970;
			global::Xamarin.Essentials.Resource.Attribute.font = 2130771980;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderAuthority = 2130771981;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderCerts = 2130771982;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderFetchStrategy = 2130771983;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderFetchTimeout = 2130771984;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderPackage = 2130771985;
			global::Xamarin.Essentials.Resource.Attribute.fontProviderQuery = 2130771986;
			global::Xamarin.Essentials.Resource.Attribute.fontStyle = 2130771987;
			global::Xamarin.Essentials.Resource.Attribute.fontVariationSettings = 2130771988;
			global::Xamarin.Essentials.Resource.Attribute.fontWeight = 2130771989;
			global::Xamarin.Essentials.Resource.Attribute.ttcIndex = 2130772020;
			global::Xamarin.Essentials.Resource.Color.androidx_core_ripple_material_light = 2130837504;
			global::Xamarin.Essentials.Resource.Color.androidx_core_secondary_text_default_material_light = 2130837505;
			global::Xamarin.Essentials.Resource.Color.browser_actions_bg_grey = 2130837506;
			global::Xamarin.Essentials.Resource.Color.browser_actions_divider_color = 2130837507;
			global::Xamarin.Essentials.Resource.Color.browser_actions_text_color = 2130837508;
			global::Xamarin.Essentials.Resource.Color.browser_actions_title_color = 2130837509;
			global::Xamarin.Essentials.Resource.Color.notification_action_color_filter = 2130837512;
			global::Xamarin.Essentials.Resource.Color.notification_icon_bg_color = 2130837513;
			global::Xamarin.Essentials.Resource.Dimension.browser_actions_context_menu_max_width = 2130903040;
			global::Xamarin.Essentials.Resource.Dimension.browser_actions_context_menu_min_padding = 2130903041;
			global::Xamarin.Essentials.Resource.Dimension.compat_button_inset_horizontal_material = 2130903042;
			global::Xamarin.Essentials.Resource.Dimension.compat_button_inset_vertical_material = 2130903043;
			global::Xamarin.Essentials.Resource.Dimension.compat_button_padding_horizontal_material = 2130903044;
			global::Xamarin.Essentials.Resource.Dimension.compat_button_padding_vertical_material = 2130903045;
			global::Xamarin.Essentials.Resource.Dimension.compat_control_corner_material = 2130903046;
			global::Xamarin.Essentials.Resource.Dimension.compat_notification_large_icon_max_height = 2130903047;
			global::Xamarin.Essentials.Resource.Dimension.compat_notification_large_icon_max_width = 2130903048;
			global::Xamarin.Essentials.Resource.Dimension.notification_action_icon_size = 2130903053;
			global::Xamarin.Essentials.Resource.Dimension.notification_action_text_size = 2130903054;
			global::Xamarin.Essentials.Resource.Dimension.notification_big_circle_margin = 2130903055;
			global::Xamarin.Essentials.Resource.Dimension.notification_content_margin_start = 2130903056;
			global::Xamarin.Essentials.Resource.Dimension.notification_large_icon_height = 2130903057;
			global::Xamarin.Essentials.Resource.Dimension.notification_large_icon_width = 2130903058;
			global::Xamarin.Essentials.Resource.Dimension.notification_main_column_padding_top = 2130903059;
			global::Xamarin.Essentials.Resource.Dimension.notification_media_narrow_margin = 2130903060;
			global::Xamarin.Essentials.Resource.Dimension.notification_right_icon_size = 2130903061;
			global::Xamarin.Essentials.Resource.Dimension.notification_right_side_padding_top = 2130903062;
			global::Xamarin.Essentials.Resource.Dimension.notification_small_icon_background_padding = 2130903063;
			global::Xamarin.Essentials.Resource.Dimension.notification_small_icon_size_as_large = 2130903064;
			global::Xamarin.Essentials.Resource.Dimension.notification_subtext_size = 2130903065;
			global::Xamarin.Essentials.Resource.Dimension.notification_top_pad = 2130903066;
			global::Xamarin.Essentials.Resource.Dimension.notification_top_pad_large_text = 2130903067;
			global::Xamarin.Essentials.Resource.Drawable.notification_action_background = 2130968620;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg = 2130968621;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg_low = 2130968622;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg_low_normal = 2130968623;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg_low_pressed = 2130968624;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg_normal = 2130968625;
			global::Xamarin.Essentials.Resource.Drawable.notification_bg_normal_pressed = 2130968626;
			global::Xamarin.Essentials.Resource.Drawable.notification_icon_background = 2130968627;
			global::Xamarin.Essentials.Resource.Drawable.notification_template_icon_bg = 2130968628;
			global::Xamarin.Essentials.Resource.Drawable.notification_template_icon_low_bg = 2130968629;
			global::Xamarin.Essentials.Resource.Drawable.notification_tile_bg = 2130968630;
			global::Xamarin.Essentials.Resource.Drawable.notify_panel_notification_icon_bg = 2130968631;
			global::Xamarin.Essentials.Resource.Id.accessibility_action_clickable_span = 2131034112;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_0 = 2131034113;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_1 = 2131034114;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_10 = 2131034115;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_11 = 2131034116;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_12 = 2131034117;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_13 = 2131034118;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_14 = 2131034119;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_15 = 2131034120;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_16 = 2131034121;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_17 = 2131034122;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_18 = 2131034123;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_19 = 2131034124;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_2 = 2131034125;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_20 = 2131034126;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_21 = 2131034127;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_22 = 2131034128;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_23 = 2131034129;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_24 = 2131034130;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_25 = 2131034131;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_26 = 2131034132;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_27 = 2131034133;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_28 = 2131034134;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_29 = 2131034135;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_3 = 2131034136;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_30 = 2131034137;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_31 = 2131034138;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_4 = 2131034139;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_5 = 2131034140;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_6 = 2131034141;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_7 = 2131034142;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_8 = 2131034143;
			global::Xamarin.Essentials.Resource.Id.accessibility_custom_action_9 = 2131034144;
			global::Xamarin.Essentials.Resource.Id.actions = 2131034150;
			global::Xamarin.Essentials.Resource.Id.action_container = 2131034146;
			global::Xamarin.Essentials.Resource.Id.action_divider = 2131034147;
			global::Xamarin.Essentials.Resource.Id.action_image = 2131034148;
			global::Xamarin.Essentials.Resource.Id.action_text = 2131034149;
			global::Xamarin.Essentials.Resource.Id.@async = 2131034153;
			global::Xamarin.Essentials.Resource.Id.blocking = 2131034154;
			global::Xamarin.Essentials.Resource.Id.browser_actions_header_text = 2131034156;
			global::Xamarin.Essentials.Resource.Id.browser_actions_menu_items = 2131034159;
			global::Xamarin.Essentials.Resource.Id.browser_actions_menu_item_icon = 2131034157;
			global::Xamarin.Essentials.Resource.Id.browser_actions_menu_item_text = 2131034158;
			global::Xamarin.Essentials.Resource.Id.browser_actions_menu_view = 2131034160;
			global::Xamarin.Essentials.Resource.Id.chronometer = 2131034165;
			global::Xamarin.Essentials.Resource.Id.dialog_button = 2131034168;
			global::Xamarin.Essentials.Resource.Id.forever = 2131034201;
			global::Xamarin.Essentials.Resource.Id.icon = 2131034202;
			global::Xamarin.Essentials.Resource.Id.icon_group = 2131034203;
			global::Xamarin.Essentials.Resource.Id.info = 2131034204;
			global::Xamarin.Essentials.Resource.Id.italic = 2131034205;
			global::Xamarin.Essentials.Resource.Id.line1 = 2131034207;
			global::Xamarin.Essentials.Resource.Id.line3 = 2131034208;
			global::Xamarin.Essentials.Resource.Id.normal = 2131034213;
			global::Xamarin.Essentials.Resource.Id.notification_background = 2131034214;
			global::Xamarin.Essentials.Resource.Id.notification_main_column = 2131034215;
			global::Xamarin.Essentials.Resource.Id.notification_main_column_container = 2131034216;
			global::Xamarin.Essentials.Resource.Id.right_icon = 2131034219;
			global::Xamarin.Essentials.Resource.Id.right_side = 2131034220;
			global::Xamarin.Essentials.Resource.Id.tag_accessibility_actions = 2131034225;
			global::Xamarin.Essentials.Resource.Id.tag_accessibility_clickable_spans = 2131034226;
			global::Xamarin.Essentials.Resource.Id.tag_accessibility_heading = 2131034227;
			global::Xamarin.Essentials.Resource.Id.tag_accessibility_pane_title = 2131034228;
			global::Xamarin.Essentials.Resource.Id.tag_screen_reader_focusable = 2131034229;
			global::Xamarin.Essentials.Resource.Id.tag_transition_group = 2131034230;
			global::Xamarin.Essentials.Resource.Id.tag_unhandled_key_event_manager = 2131034231;
			global::Xamarin.Essentials.Resource.Id.tag_unhandled_key_listeners = 2131034232;
			global::Xamarin.Essentials.Resource.Id.text = 2131034233;
			global::Xamarin.Essentials.Resource.Id.text2 = 2131034234;
			global::Xamarin.Essentials.Resource.Id.time = 2131034236;
			global::Xamarin.Essentials.Resource.Id.title = 2131034237;
			global::Xamarin.Essentials.Resource.Integer.status_bar_notification_info_maxnum = 2131099651;
			global::Xamarin.Essentials.Resource.Layout.browser_actions_context_menu_page = 2131165184;
			global::Xamarin.Essentials.Resource.Layout.browser_actions_context_menu_row = 2131165185;
			global::Xamarin.Essentials.Resource.Layout.custom_dialog = 2131165186;
			global::Xamarin.Essentials.Resource.Layout.notification_action = 2131165193;
			global::Xamarin.Essentials.Resource.Layout.notification_action_tombstone = 2131165194;
			global::Xamarin.Essentials.Resource.Layout.notification_template_custom_big = 2131165201;
			global::Xamarin.Essentials.Resource.Layout.notification_template_icon_group = 2131165202;
			global::Xamarin.Essentials.Resource.Layout.notification_template_part_chronometer = 2131165206;
			global::Xamarin.Essentials.Resource.Layout.notification_template_part_time = 2131165207;
			global::Xamarin.Essentials.Resource.String.copy_toast_msg = 2131296258;
			global::Xamarin.Essentials.Resource.String.fallback_menu_item_copy_link = 2131296299;
			global::Xamarin.Essentials.Resource.String.fallback_menu_item_open_in_browser = 2131296300;
			global::Xamarin.Essentials.Resource.String.fallback_menu_item_share_link = 2131296301;
			global::Xamarin.Essentials.Resource.String.status_bar_notification_info_overflow = 2131296302;
			global::Xamarin.Essentials.Resource.Style.TextAppearance_Compat_Notification = 2131361800;
			global::Xamarin.Essentials.Resource.Style.TextAppearance_Compat_Notification_Info = 2131361801;
			global::Xamarin.Essentials.Resource.Style.TextAppearance_Compat_Notification_Line2 = 2131361803;
			global::Xamarin.Essentials.Resource.Style.TextAppearance_Compat_Notification_Time = 2131361806;
			global::Xamarin.Essentials.Resource.Style.TextAppearance_Compat_Notification_Title = 2131361808;
			global::Xamarin.Essentials.Resource.Style.Widget_Compat_NotificationActionContainer = 2131361811;
			global::Xamarin.Essentials.Resource.Style.Widget_Compat_NotificationActionText = 2131361812;
			global::Xamarin.Essentials.Resource.Styleable.ColorStateListItem = Styleable2.ColorStateListItem;
			global::Xamarin.Essentials.Resource.Styleable.ColorStateListItem_alpha = 2;
			global::Xamarin.Essentials.Resource.Styleable.ColorStateListItem_android_alpha = 1;
			global::Xamarin.Essentials.Resource.Styleable.ColorStateListItem_android_color = 0;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily = Styleable2.FontFamily;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont = Styleable2.FontFamilyFont;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_android_font = 0;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_android_fontStyle = 2;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_android_fontVariationSettings = 4;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_android_fontWeight = 1;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_android_ttcIndex = 3;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_font = 5;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_fontStyle = 6;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_fontVariationSettings = 7;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_fontWeight = 8;
			global::Xamarin.Essentials.Resource.Styleable.FontFamilyFont_ttcIndex = 9;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderAuthority = 0;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderCerts = 1;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderFetchStrategy = 2;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderFetchTimeout = 3;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderPackage = 4;
			global::Xamarin.Essentials.Resource.Styleable.FontFamily_fontProviderQuery = 5;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor = Styleable2.GradientColor;
			global::Xamarin.Essentials.Resource.Styleable.GradientColorItem = Styleable2.GradientColorItem;
			global::Xamarin.Essentials.Resource.Styleable.GradientColorItem_android_color = 0;
			global::Xamarin.Essentials.Resource.Styleable.GradientColorItem_android_offset = 1;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_centerColor = 7;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_centerX = 3;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_centerY = 4;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_endColor = 1;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_endX = 10;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_endY = 11;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_gradientRadius = 5;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_startColor = 0;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_startX = 8;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_startY = 9;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_tileMode = 6;
			global::Xamarin.Essentials.Resource.Styleable.GradientColor_android_type = 2;
			global::Xamarin.Essentials.Resource.Xml.image_share_filepaths = 2131492865;
			global::Xamarin.Essentials.Resource.Xml.xamarin_essentials_fileprovider_file_paths = 2131492866;
		}
		
		internal class Attribute2 {
			
			static Attribute2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute2() {
			}
		}
		
		internal class Color2 {
			
			static Color2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color2() {
			}
		}
		
		internal class Dimension2 {
			
			static Dimension2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension2() {
			}
		}
		
		internal class Drawable2 {
			
			static Drawable2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable2() {
			}
		}
		
		internal class Id2 {
			
			static Id2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id2() {
			}
		}
		
		internal class Integer2 {
			
			static Integer2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer2() {
			}
		}
		
		internal class Layout2 {
			
			static Layout2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout2() {
			}
		}
		
		internal class Mipmap {
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		internal class String2 {
			
			static String2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String2() {
			}
		}
		
		internal class Style2 {
			
			static Style2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style2() {
			}
		}
		
		internal class Xml2 {
			
			static Xml2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml2() {
			}
		}
		
		internal class Styleable2 {
			
			public static int[] SingleAttribute = new int[] {
				2130772004};
			
			public static int[] ColorStateListItem = new int[] {
				16843173,
				16843551,
				2130771970};
			
			public static int[] CoordinatorLayout = new int[] {
				2130771993,
				2130772015};
			
			public static int[] CoordinatorLayoutLayout = new int[] {
				16842931,
				2130771994,
				2130771995,
				2130771996,
				2130771997,
				2130771998,
				2130771999};
			
			public static int[] SubsetAttributes = new int[] {
				2130771968,
				2130771969,
				2130771972,
				2130771973,
				2130772000,
				2130772001,
				2130772006,
				2130772007,
				2130772008,
				2130772009,
				2130772010,
				2130772019,
				2130772021};
			
			public static int[] SingleFontAttribute = new int[] {
				2130771978};
			
			public static int[] FontFamily = new int[] {
				2130771981,
				2130771982,
				2130771983,
				2130771984,
				2130771985,
				2130771986};
			
			public static int[] FontFamilyFont = new int[] {
				16844082,
				16844083,
				16844095,
				16844143,
				16844144,
				2130771980,
				2130771987,
				2130771988,
				2130771989,
				2130772020};
			
			public static int[] GradientColor = new int[] {
				16843165,
				16843166,
				16843169,
				16843170,
				16843171,
				16843172,
				16843265,
				16843275,
				16844048,
				16844049,
				16844050,
				16844051};
			
			public static int[] GradientColorItem = new int[] {
				16843173,
				16844052};
			
			public static int[] ExtendedAttributes = new int[] {
				2130771968,
				2130771969,
				2130771972,
				2130771973,
				2130771974,
				2130771979,
				2130772000,
				2130772001,
				2130772003,
				2130772005,
				2130772006,
				2130772007,
				2130772008,
				2130772009,
				2130772010,
				2130772012,
				2130772013,
				2130772018,
				2130772019,
				2130772021};
			
			public static int[] AllAttributes = new int[] {
				2130771968,
				2130771969,
				2130771971,
				2130771972,
				2130771973,
				2130771974,
				2130771976,
				2130771979,
				2130771990,
				2130771991,
				2130771992,
				2130772000,
				2130772001,
				2130772002,
				2130772003,
				2130772004,
				2130772005,
				2130772006,
				2130772007,
				2130772008,
				2130772009,
				2130772010,
				2130772011,
				2130772012,
				2130772013,
				2130772014,
				2130772016,
				2130772018,
				2130772019,
				2130772021,
				2130772022,
				2130772023,
				2130772024};
			
			public static int[] SecondarySingleAttribute = new int[] {
				2130772017};
			
			static Styleable2() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable2() {
			}
		}
	}
}
#pragma warning restore 1591
