/*
 * Runs a payment for whatever object is set as ObjectForPayment, and formats money for display.
 * ObjectForPayment must be set before Pay is called; LpBackend sets it to the current order. Pay
 * runs the object's pre-payment tasks, then posts the order id and SelectedPaymentType to the
 * server's pay endpoint. On success it runs the post-payment tasks if the object asks for them.
 * CheckoutField rows hold the titled amounts of the checkout breakdown, and their Value can be
 * changed in place.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BackendLibrary.Backend.Network;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.EngineFolder
{
    public interface IObjectForPayment
    {
        int OrderId { get; }
        List<CheckoutField> CheckoutStructure { get; }
        int DefaultTip { get; }
        void TipPercentDecreaseClick(ref string text);
        void TipPercentIncreaseClick(ref string text);
        List<PaymentMethod.Types> GetPaymentMethodsTypes();
        Task<bool> ExecuteTasksBeforePayment();
        bool NeedToExecuteTasksAfterPayment();
        Task<bool> ExecuteTasksAfterPayment();
    }

    public class PaymentModule
    {
        public static PaymentModule Instance { get; } = new PaymentModule();

        public IObjectForPayment ObjectForPayment { get; set; }
        public PaymentMethod.Types SelectedPaymentType { get; set; }

        public static string FormatAmount(decimal amount)
        {
            // Always two decimals with a dot, whatever the device culture: 3.5m gives "3.50" and
            // 1234.567m gives "1234.57", with no digit grouping.
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public async Task Pay()
        {
            // Read once, so a change to ObjectForPayment during the awaits cannot switch objects
            // partway through the payment.
            var objectForPayment = ObjectForPayment;
            // A false result stops the payment before any request is sent.
            if (!await objectForPayment.ExecuteTasksBeforePayment())
                return;

            var response = await ServerApi.Post<PayResponse>("pay", new { objectForPayment.OrderId, PaymentType = SelectedPaymentType });
            // A null response means the request failed, because ServerApi returns default on any
            // error. When the server sent a message, that message is shown instead of the generic
            // text.
            if (response == null || !response.Success)
            {
                // The indicator is hidden only on this failure path; Pay does not hide it after a
                // success.
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                LpBackend.Instance.Frontend.ShowPopup(response?.Message ?? I18N.SORRY_FUNCTION_UNAVAILABLE);
                return;
            }

            // The result of ExecuteTasksAfterPayment is not checked.
            if (objectForPayment.NeedToExecuteTasksAfterPayment())
                await objectForPayment.ExecuteTasksAfterPayment();
        }
    }

    public class PaymentMethod
    {
        public enum Types
        {
            Cash,
            Card
        }
    }

    public abstract class BasePaymentModel
    {
        protected BasePaymentModel(decimal amount)
        {
            Amount = amount;
        }

        public decimal Amount { get; }
    }

    public class CheckoutField
    {
        public enum CheckoutFieldTypes
        {
            Subtotal,
            Discount,
            DeliveryFee,
            Tax,
            Tip,
            Total
        }

        public CheckoutField(CheckoutFieldTypes type, string title, decimal value)
        {
            Type = type;
            Title = title;
            Value = value;
        }

        public CheckoutFieldTypes Type { get; }
        public string Title { get; }
        /// <summary>
        /// The setter is private, but SetValue still lets checkout code change the amount after the
        /// row is created.
        /// </summary>
        public decimal Value { get; private set; }

        public void SetValue(decimal value)
        {
            Value = value;
        }
    }
}
