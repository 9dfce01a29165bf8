/*
 * OnCreate builds the screen in a fixed order. The subclass reads its parameters and fills the
 * pre-payment container. The tip row, payment type spinner, pay button and checkout lines are then
 * wired to PaymentModule's current payable. The post-payment container is filled last. The tip
 * buttons let the payable rewrite the tip label and then redraw every line.
 */
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using Frontend.Activities;
using Frontend.Helpers;

namespace Frontend.Modules.PaymentProcessing
{
    /// <summary>
    /// Checkout for PaymentModule's object being paid: the screen's own views before the payment
    /// section, then the lines to pay, the tip, the payment type and the pay button, then the
    /// screen's views after it.
    /// </summary>
    public abstract class BaseCheckoutActivity : BaseActivity
    {
        /// <summary>
        /// Lets the payable rewrite the tip label's text in place through the ref argument.
        /// </summary>
        private delegate void TipChange(ref string text);

        private LinearLayout _lines;
        private TextView _tip;

        public abstract ApplicationScreenType ScreenType { get; }

        /// <summary>
        /// Read again at each use, so the screen follows whatever object PaymentModule holds at
        /// that moment.
        /// </summary>
        private static IObjectForPayment Payable => PaymentModule.Instance.ObjectForPayment;

        protected abstract void InitiateParams();

        public abstract void SetupPrePaymentViews(ViewGroup container);

        public abstract void SetupPostPaymentViews(ViewGroup container);

        public abstract void Pay();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.checkout);
            // Runs before any view is set up, so the subclass's parameters are ready for
            // SetupPrePaymentViews.
            InitiateParams();
            SetupPrePaymentViews(FindViewById<ViewGroup>(Resource.Id.checkout_pre_payment_container));
            _lines = FindViewById<LinearLayout>(Resource.Id.checkout_lines);
            _tip = FindViewById<TextView>(Resource.Id.checkout_tip);
            // The label starts at the default percent; a default of 15 shows "15%".
            _tip.Text = Payable.DefaultTip + "%";
            // The tip row is hidden when no checkout field is of the Tip type; its buttons are
            // still wired below.
            if (Payable.CheckoutStructure.All(field => field.Type != CheckoutField.CheckoutFieldTypes.Tip))
            {
                FindViewById(Resource.Id.checkout_tip_layout).Visibility = ViewStates.Gone;
            }
            FindViewById(Resource.Id.checkout_tip_minus).Click += (sender, args) => ChangeTip(Payable.TipPercentDecreaseClick);
            FindViewById(Resource.Id.checkout_tip_plus).Click += (sender, args) => ChangeTip(Payable.TipPercentIncreaseClick);
            var types = Payable.GetPaymentMethodsTypes();
            var typeSpinner = FindViewById<Spinner>(Resource.Id.checkout_payment_type);
            typeSpinner.Adapter = new LeftPaddingSpinnerAdapter(this, types.Select(type => type.ToString()).ToList());
            // The spinner position indexes the same list the labels were built from, so position 2
            // selects types[2].
            typeSpinner.ItemSelected += (sender, args) => PaymentModule.Instance.SelectedPaymentType = types[args.Position];
            FindViewById(Resource.Id.checkout_pay).Click += (sender, args) => Pay();
            ShowLines();
            SetupPostPaymentViews(FindViewById<ViewGroup>(Resource.Id.checkout_post_payment_container));
        }

        private void ChangeTip(TipChange change)
        {
            // The label text is copied, changed by the payable, written back, and the lines are
            // redrawn, since the tip amount may have changed.
            string text = _tip.Text;
            change(ref text);
            _tip.Text = text;
            ShowLines();
        }

        private void ShowLines()
        {
            // Earlier rows are cleared first, so a redraw after a tip change does not duplicate
            // them.
            _lines.RemoveAllViews();
            foreach (var field in Payable.CheckoutStructure)
            {
                // Each field becomes a "Title: amount" row, with the amount formatted by
                // PaymentModule.
                _lines.AddView(new TextView(this) { Text = field.Title + ": " + PaymentModule.FormatAmount(field.Value) });
            }
        }
    }
}
