/*
 * Runs the app end to end: each test writes partner data as JSON to a temp file, starts the
 * ordering server from ServerApp on a free loopback port and runs the app's launcher activity on
 * the text-mode device with a script of commands. Run returns the screens the device printed, the
 * launch screen first and then one after each script line, and the tests check their text, the
 * engine's state and the server's order list. Data describes one partner that is open 09:00 to
 * 21:00 every day, has a pickup and a delivery process, and whose clock reads noon. Dispose stops
 * the server that Run started.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Android.App;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using Frontend;
using Microsoft.AspNetCore.Builder;
using OrderingServer;
using TorriDor.Modules.DigitalOrdering;
using Xunit;

namespace Tests
{
    // The app on the stand-in device and the server stand-in. The partner's clock is at noon.
    public class AppTests : IDisposable
    {
        /// <summary>
        /// Six lines that reach checkout at screen [6]. The first tap opens the first category. The
        /// cart bar is still disabled, so tapping it leaves that screen. The checkbox label has no
        /// "#n", so it is the only one shown; ticking it puts Pepperoni at 10.00 in the cart. Then
        /// the gift is added and the bar is tapped twice, to the cart and on to checkout.
        /// </summary>
        private const string ToCheckout = "tap syvetor_module_card_root#1\ntap delivery_cart_bar\ntap delivery_order_item_checkbox\ngift\ntap delivery_cart_bar\ntap delivery_cart_bar\n";
        /// <summary>
        /// Picks the second interval entry instead of "as soon as possible" and opens the time
        /// picker dialog that the device's time command sets.
        /// </summary>
        private const string Later = "select digital_ordering_checkout_interval_chooser 1\ntap digital_ordering_checkout_time_spinner_input\n";
        private WebApplication _server;

        public void Dispose() => _server?.DisposeAsync().AsTask().Wait();

        private static string Data(bool delivery = true, bool pickup = true, int minimalSum = 5, int points = 100)
        {
            var days = string.Join(",", Enum.GetNames<DayOfWeek>().Select(day => $$"""{"day":"{{day}}","from":"09:00:00","to":"21:00:00"}"""));
            var zone = $$""" "workingDays":[{{days}}],"tips":[0,5,10],"defaultTip":5,"tax":10,"minimalOrderSum":{{minimalSum}},"timePickerInterval":30,"defaultExecutionTime":15,"paymentTypes":["Cash","Card"]""";
            // utcOffsetMinutes is the minutes left until 12:00 UTC, rounded up, so UTC plus the
            // offset reads from 12:00 to just before 12:01. At 18:30 UTC it is 720 − 1110 = −390,
            // which again gives 12:00. The flags drop the delivery feature, switch the saved
            // choice from pickup at outlet 10 to delivery to district 20, and set the minimum sum
            // and the points held.
            return $$"""
                {"profile":{"points":{{points}},"features":[{{(delivery ? "\"delivery\"" : "")}}],"utcOffsetMinutes":{{(int) Math.Ceiling(720 - DateTime.UtcNow.TimeOfDay.TotalMinutes)}},
                  "choice":{{(pickup ? "{\"processId\":1,\"outletId\":10}" : "{\"processId\":2,\"address\":\"5 Oak Road\",\"districtId\":20}")}} },
                 "menu":{"header":"Our menu","icon":"Instruments","categories":[{"id":1,"name":"Pizza","items":[
                   {"id":101,"name":"Margherita","price":8,"tax":0,"priceVisible":true,"image":"m.png"},
                   {"id":102,"name":"Pepperoni","description":"Salami","price":10,"tax":0,"priceVisible":true}]},
                   {"id":2,"name":"Drinks","items":[{"id":201,"description":"Still","price":1,"tax":0,"priceVisible":false}]}]},
                 "processes":[{"id":1,"type":"TakeOut","outlets":[{"id":10,"name":"Central","address":"1 Main St",{{zone}} }]},
                   {"id":2,"type":"Delivery","districts":[{"id":20,{{zone}},"minimalOrderSumForZeroFee":50,"feePercent":10,"feeFix":2}]}],
                 "form":{"fields":[{"id":1,"title":"Phone","required":true}]} }
                """;
        }

        // The printed screens, [0] the first; a "gift" line puts a gift of 30 points in the cart.
        private string[] Run(string script, string data = null)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data ?? Data());
            // Binding port 0 lets the system pick a free port. The listener is stopped at once so
            // that the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            BackendSettings.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            // GetTempFileName gives a new path each run, so each run also gets its own storage
            // folder.
            BackendSettings.StorageFolder = file + ".d";
            _server = ServerApp.Create(file, BackendSettings.ServerAddress);
            _server.StartAsync().Wait();
            var output = new StringWriter();
            Device.Run(typeof(AppFrontend).Assembly, new Script(script), output);
            // The output starts with "== ", so the split leaves an empty part before the first
            // screen, which [1..] drops. s[k] is then the screen after the k-th script line.
            return output.ToString().Split("== ")[1..];
        }

        private static void Has(string screen, params string[] texts) => Assert.All(texts, text => Assert.Contains(text, screen));

        [Fact]
        public void CategoryRowsAndItemScreenChangeTheCart()
        {
            // Ticking Pepperoni gives a count of 1. 99 pluses stop at 99, not 100. Tapping the row
            // clears the item and tapping it again restores it; a minus at 1 removes it, and the
            // text button opens the cart. In Drinks, the unnamed item shows its description with
            // no price after it. On the item screen, the add button turns into a counter until two
            // minuses take the count back down.
            var s = Run("tap syvetor_module_card_root#1\ntap delivery_order_item_checkbox\n" + string.Concat(Enumerable.Repeat("tap delivery_order_item_plus_btn\n", 99))
                + "tap delivery_order_item_minus_btn\ntap syvetor_module_card_root#2\ntap syvetor_module_card_root#2\ntap delivery_order_item_minus_btn\n"
                + "tap module_button_text_button_root\nback\nback\ntap syvetor_module_card_root#2\nback\ntap syvetor_module_card_root#1\ntap syvetor_module_card_root#1\n"
                + "tap delivery_item_add_button\ntap delivery_order_item_plus_btn\ntap delivery_order_item_minus_btn\ntap delivery_order_item_minus_btn\n");
            Has(s[0], "header \"Our menu\"", "title#2 \"Drinks\"");
            Has(s[1], "description#2 \"Salami\"\nTextView syvetor_module_card_price#2 \"10.00\"");
            Has(s[2], "count_label \"1\"", "[checked]");
            Has(s[101], "count_label \"99\"");
            Has(s[102], "count_label \"98\"");
            Assert.DoesNotContain("[checked]", s[103]);
            Has(s[104], "count_label \"1\"");
            Assert.DoesNotContain("count_label", s[105]);
            Assert.StartsWith("CartActivity", s[106]);
            Has(s[109], "\"Still\"\nLinearLayout");
            Has(s[112], "ItemActivity", "add_button \"Add to cart\"");
            Assert.DoesNotContain("add_button", s[113]);
            Has(s[114], "count_label \"2\"");
            Has(s[116], "add_button");
        }

        [Fact]
        public void WithoutDeliveryItemsAreSimpleCardsAndTheCartBarIsHidden()
        {
            var s = Run("tap syvetor_module_card_root#1", Data(delivery: false));
            Assert.DoesNotContain("delivery_cart_bar", s[0] + s[1]);
            Assert.DoesNotContain("checkbox", s[1]);
        }

        [Fact]
        public void PickupCheckoutMovesTheTipChecksTheTimeAndPaysCash()
        {
            // Tips start at 5%. Two pluses stop at 10%; three minuses go through 5% and stop at
            // 0%. On a 10.00 subtotal with 1.00 tax, that gives totals of 11.50, 12.00 and 11.00.
            // 23:30 is after the 21:00 closing, while 20:00 is kept in the time field.
            var s = Run(ToCheckout + "tap checkout_tip_plus\ntap checkout_tip_plus\ntap checkout_tip_minus\ntap checkout_tip_minus\ntap checkout_tip_minus\n"
                + Later + "time 23:30\nok\ntap digital_ordering_checkout_time_spinner_input\ntime 20:00\n"
                + "tap digital_ordering_checkout_time_spinner_input\ntime 23:30\nok\ntype form_field_answer 555\ntap checkout_pay\n");
            Has(s[0], "icon \"8\" [disabled]\nTextView delivery_cart_bar_price \"0.00\" [disabled]");
            Assert.StartsWith("CategoryActivity", s[2]);
            Has(s[3], "delivery_cart_bar_price \"10.00\"\n");
            Has(s[5], "TextView \"1 x Pepperoni  10.00\"");
            // Subtotal 10.00, tax 10% = 1.00 and the default 5% tip = 0.50 make 11.50. The ASAP
            // entry is taken from the partner's noon clock, and pickup has no second address line.
            Has(s[6], "address \"Central\\n1 Main St\"", "\"As soon as possible (12:", "\"Subtotal: 10.00\"\nTextView \"Tax: 1.00\"\nTextView \"Tip: 0.50\"\nTextView \"Total: 11.50\"");
            Assert.DoesNotContain("address2", s[6]);
            Has(s[8], "\"Tip: 1.00\"\nTextView \"Total: 12.00\"", "checkout_tip \"10%\"");
            Has(s[11], "\"Tip: 0.00\"\nTextView \"Total: 11.00\"");
            Has(s[13], "date_spinner", "-- dialog time picker 12:");
            // Setting 23:30 brings up a message that ends with the closing time instead of taking
            // the time.
            Has(s[14], "and 21:00.\" button \"OK\"");
            Has(s[17], "time_spinner_input \"20:00\"");
            Has(s[22], "-- dialog \"Order POS-1: Accepted\\nThank you! Your order is accepted.\"", "delivery_cart_bar_price \"0.00\" [disabled]");
            // Paying in cash takes the 30-point gift from the 100 points held, which leaves 70.
            Assert.Equal(70, Engine.Instance.Model.GetPointsAmount());
        }

        [Fact]
        public void TheTimerRefreshesTheAsapTime()
        {
            var s = Run(ToCheckout + "wait 61\n");
            // The ASAP label is the quoted selected item, taken between "interval_chooser " and
            // the " {" that opens the item list. After 61 seconds at least one minute has passed,
            // so the refreshed label must differ.
            var asap = s[6].Split("interval_chooser ")[1].Split(" {")[0];
            Has(s[7], "interval_chooser \"As soon as possible (12:");
            Assert.DoesNotContain(asap, s[7]);
        }

        [Fact]
        public void DeliveryCheckoutListsTheChosenDatesSlotsAndKeepsTheSlot()
        {
            var s = Run(ToCheckout + "select digital_ordering_checkout_date_spinner 1\nselect digital_ordering_checkout_time_spinner 3\n"
                + "type form_field_answer 555\ntap checkout_pay\n", Data(pickup: false));
            // The fee is 2 fixed plus 10% of the 10.00 subtotal, 3.00 in all, because 10.00 is
            // below the 50 that removes the fee. The total is 11.50 + 3.00 = 14.50.
            Has(s[6], "address \"5 Oak Road\"", "address2 \"\" hint", "\"Delivery fee: 3.00\"", "\"Total: 14.50\"");
            // With date index 1, the time slots begin at the 09:00 opening.
            Has(s[7], "time_spinner \"09:00 - 09:30\"");
            Has(s[10], "POS-1");
            var order = LpBackend.Instance.DOEngine.CurrentOrder;
            // Slot index 3, with 30-minute slots from 09:00, is 10:30–11:00. That is 10.5 hours
            // after the next day's midnight, and the order still holds it after paying.
            Assert.Equal(LpDateTime.PartnerNow.Date.AddDays(1).AddHours(10.5), order.OrderTimeFrom);
            Assert.Equal(order.OrderTimeFrom.AddMinutes(30), order.OrderTimeTo);
        }

        /// <summary>
        /// Five refusals. The server refuses card payment after /checkout has created the order. A
        /// minimum of 50 is above the 10.00 subtotal. 10 points can't cover the 30-point gift. The
        /// required phone is empty. And 10:00 picked for tomorrow turns into 10:00 today, already
        /// past at noon, once the date goes back to index 0.
        /// </summary>
        [Theory]
        [InlineData(5, 100, "555", "select checkout_payment_type 1\n", "Card payment is not available: the order is unpaid.")]
        [InlineData(50, 100, "555", "", "The minimum order is 50.00.")]
        [InlineData(5, 10, "555", "", "You don't have enough points for this order.")]
        [InlineData(5, 100, "", "", "Please fill in all required fields.")]
        [InlineData(5, 100, "555", "select digital_ordering_checkout_interval_chooser 1\nselect digital_ordering_checkout_date_spinner 1\ntap digital_ordering_checkout_time_spinner_input\ntime 10:00\nselect digital_ordering_checkout_date_spinner 0\n", "and 21:00.")]
        public void RefusalsSayWhyAndPayNothing(int minimalSum, int points, string phone, string choice, string message)
        {
            // With an empty phone the line ends in a space. Trim removes it, so Execute sees no
            // third part and sets the field to an empty text. Only the last screen is checked:
            // still checkout, with exactly one dialog ending in the reason.
            var s = Run(ToCheckout + choice + "type form_field_answer " + phone + "\ntap checkout_pay\n", Data(minimalSum: minimalSum, points: points))[^1];
            Assert.StartsWith("DigitalOrderingCheckoutActivity", s);
            Assert.EndsWith(message + "\" button \"OK\"\n", s);
            Assert.Single(s.Split("-- dialog").Skip(1));
            // A card refusal comes from /pay, so the order from /checkout is listed but has no POS
            // id. For every other refusal, no order may be created at all, so "orderId" must not
            // appear.
            Assert.DoesNotContain(message.StartsWith("Card") ? "POS-" : "orderId", new HttpClient().GetStringAsync(BackendSettings.ServerAddress + "/orders").Result);
        }

        /// <summary>
        /// Reading a "gift" line adds a 30-point gift position to the engine's current order. The
        /// device then gets an empty command, so that line still prints a screen.
        /// </summary>
        private sealed class Script : StringReader
        {
            public Script(string script) : base(script)
            {
            }

            public override string ReadLine()
            {
                var line = base.ReadLine();
                // The device reads a line only after printing the previous screen, so the gift is
                // already in the cart when the empty command's screen is printed.
                if (line == "gift")
                {
                    LpBackend.Instance.DOEngine.CurrentOrder.AddCartEntity(new DOCartPosition(new DOGiftPosition { Id = 900, Name = "Gift", Price = 30 }, 1));
                }
                return line == "gift" ? "" : line;
            }
        }
    }
}
