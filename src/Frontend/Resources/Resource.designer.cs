namespace Frontend
{
	public partial class Resource
	{
		public partial class Color
		{
			public const int dark_gray = 0x7f010000;
		}
		public partial class Id
		{
			public const int checkout_lines = 0x7f020000;
			public const int checkout_pay = 0x7f020001;
			public const int checkout_payment_type = 0x7f020002;
			public const int checkout_post_payment_container = 0x7f020003;
			public const int checkout_pre_payment_container = 0x7f020004;
			public const int checkout_tip = 0x7f020005;
			public const int checkout_tip_layout = 0x7f020006;
			public const int checkout_tip_minus = 0x7f020007;
			public const int checkout_tip_plus = 0x7f020008;
			public const int delivery_cart_bar = 0x7f020009;
			public const int delivery_cart_bar_checkout_label = 0x7f02000a;
			public const int delivery_cart_bar_from_excp_icon = 0x7f02000b;
			public const int delivery_cart_bar_price = 0x7f02000c;
			public const int delivery_cart_lines = 0x7f02000d;
			public const int delivery_item_add_button = 0x7f02000e;
			public const int delivery_list = 0x7f02000f;
			public const int delivery_order_item_checkbox = 0x7f020010;
			public const int delivery_order_item_count_buttons_layout = 0x7f020011;
			public const int delivery_order_item_count_label = 0x7f020012;
			public const int delivery_order_item_minus_btn = 0x7f020013;
			public const int delivery_order_item_plus_btn = 0x7f020014;
			public const int digital_ordering_checkout_address = 0x7f020015;
			public const int digital_ordering_checkout_address2 = 0x7f020016;
			public const int digital_ordering_checkout_address2_layout = 0x7f020017;
			public const int digital_ordering_checkout_date_spinner = 0x7f020018;
			public const int digital_ordering_checkout_interval_chooser = 0x7f020019;
			public const int digital_ordering_checkout_pickers_container = 0x7f02001a;
			public const int digital_ordering_checkout_time_header = 0x7f02001b;
			public const int digital_ordering_checkout_time_spinner = 0x7f02001c;
			public const int digital_ordering_checkout_time_spinner_input = 0x7f02001d;
			public const int form_field_answer = 0x7f02001e;
			public const int menu_category_footer_show_all_button = 0x7f02001f;
			public const int menu_category_header_header = 0x7f020020;
			public const int module_button_text_button_root = 0x7f020021;
			public const int module_button_text_button_text = 0x7f020022;
			public const int syvetor_module_card_description = 0x7f020023;
			public const int syvetor_module_card_image = 0x7f020024;
			public const int syvetor_module_card_price = 0x7f020025;
			public const int syvetor_module_card_root = 0x7f020026;
			public const int syvetor_module_card_title = 0x7f020027;
			public const int tag_checkbox = 0x7f020028;
			public const int tag_key = 0x7f020029;
			public const int tag_label = 0x7f02002a;
			public const int tag_layout = 0x7f02002b;
		}
		public partial class Layout
		{
			public const int card = 0x7f030000;
			public const int card_button_text = 0x7f030001;
			public const int card_delivery_text = 0x7f030002;
			public const int card_section_header = 0x7f030003;
			public const int checkout = 0x7f030004;
			public const int delivery_cart = 0x7f030005;
			public const int delivery_cart_bar = 0x7f030006;
			public const int delivery_item = 0x7f030007;
			public const int delivery_list = 0x7f030008;
			public const int digital_ordering_checkout_pre_payment_content = 0x7f030009;
			public const int form_field = 0x7f03000a;
		}
	}
}
