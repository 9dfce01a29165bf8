/*
 * Holds the app's English user-facing texts as constants, plus builders for texts that take
 * values. The time builders format through TimeToStringCurrentFormat, so they follow
 * LpDateTime.IsAmPm.
 */
using System;

namespace BackendLibrary.Utils.i18n
{
    public static class I18N
    {
        public const string CHECKOUT = "Checkout";
        public const string ADD_TO_CART = "Add to cart";
        public const string GO_TO_CART = "Go to cart";
        public const string YOUR_CART = "Your cart";
        public const string PAY = "Pay";
        public const string OK = "OK";
        public const string PAYMENT_TYPE = "Payment";
        public const string TIP = "Tip";
        public const string PLEASE_WAIT = "Please wait...";
        public const string DISCOUNT = "Discount";
        public const string DO_SUBTOTAL = "Subtotal";
        public const string DO_DELIVERY_FEE = "Delivery fee";
        public const string DO_TAX = "Tax";
        public const string DO_TIP = "Tip";
        public const string DO_TOTAL = "Total";
        public const string DO_ADDRESS_DETAILS = "Apartment, floor, entrance";
        public const string CHECKOUT_DELIVERY_TIME = "Delivery time";
        public const string CHECKOUT_PICKUP_TIME = "Pickup time";
        public const string ORDERING_TIME_LATER = "Later";
        public const string ORDERING_NOT_ENOUGH_POINTS = "You don't have enough points for this order.";
        public const string SORRY_FUNCTION_UNAVAILABLE = "Sorry, this function is unavailable now. Please try again later.";
        public const string PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO = "Please fill in all required fields.";
        public const string DO_CANNOT_CREATE_ORDER_INTEGRATION_ERROR = "Your order was paid but could not be confirmed. Please contact the restaurant.";

        public static string ORDERING_TIME_ASAP(DateTime time)
        {
            // At 14:05 this gives "As soon as possible (14:05)", or "(2:05 PM)" in 12-hour mode.
            return "As soon as possible (" + time.TimeToStringCurrentFormat() + ")";
        }

        public static string DO_CANNOT_SELECT_DATE_TIME(TimeSpan from, TimeSpan to)
        {
            // Spans of 9:00 and 21:30 give "Please choose a time between 09:00 and 21:30." in
            // 24-hour mode.
            return "Please choose a time between " + from.TimeToStringCurrentFormat() + " and " + to.TimeToStringCurrentFormat() + ".";
        }

        public static string DELIVERY_UNAVAILABLE_MINIMAL_ORDER(string minimalSum)
        {
            // The sum arrives as ready-made text, so "15.00" gives "The minimum order is 15.00."
            return "The minimum order is " + minimalSum + ".";
        }

        public static string ORDER_STATUS(string posId, string status)
        {
            // AppFrontend.ShowDOStatusScreen puts this first in its popup: PosId "A7" with status
            // "Ready" gives "Order A7: Ready".
            return "Order " + posId + ": " + status;
        }
    }
}
