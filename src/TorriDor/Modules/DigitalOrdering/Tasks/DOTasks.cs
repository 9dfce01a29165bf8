/*
 * CheckoutTask posts the current order and records the id the server returns. UpdateOrdersTask
 * polls the order list until the server reports a POS id for a given order. Both return success as
 * a bool. A missing response shows a popup at checkout, and while polling it only counts as a
 * failed try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BackendLibrary;
using BackendLibrary.Backend.Network;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Utils.i18n;

namespace TorriDor.Modules.DigitalOrdering.Tasks
{
    /// <summary>
    /// Creates the current order on the server and keeps its id; the order is listed as created
    /// until it is paid.
    /// </summary>
    public class CheckoutTask
    {
        public async Task<bool> Execute()
        {
            var order = LpBackend.Instance.DOEngine.CurrentOrder;
            // Dates go as yyyy-MM-dd and times as HH:mm. Points are cast to a whole number, so
            // 12.9 is sent as 12. Each cart line carries its id, name, count and unit price.
            var response = await ServerApi.Post<CheckoutResponse>("checkout", new
            {
                order.ProcessId,
                order.OutletId,
                DistrictId = order.SelectedRegionId,
                order.Address,
                order.Address2,
                Date = order.OrderDate.ToString("yyyy-MM-dd"),
                TimeFrom = order.OrderTimeFrom.ToString("HH:mm"),
                TimeTo = order.OrderTimeTo.ToString("HH:mm"),
                Asap = order.CompleteOrderType == DOOrder.CompleteOrderTypes.Asap,
                TipPercent = order.SelectedTipPercent,
                FilledFormId = order.FilledFormToken,
                Points = (int) order.GetPointsSummary(),
                Total = order.GetPaymentAmount(),
                Items = order.GetCartItemsList().Select(arg => new { arg.Id, arg.Position.Name, arg.Count, arg.Position.Price })
            });
            // A null response means failure: the user sees a popup and the order keeps no id.
            if (response == null)
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.SORRY_FUNCTION_UNAVAILABLE);
                return false;
            }

            order.OrderId = response.OrderId;
            // The new order joins the engine's list with the status the server returned.
            LpBackend.Instance.DOEngine.Orders.Add(new DOPaidOrder { OrderId = response.OrderId, Status = response.Status });
            return true;
        }
    }

    /// <summary>
    /// Reloads the user's orders until the given order has its POS id, trying attempts times
    /// with delaySeconds between tries.
    /// </summary>
    public class UpdateOrdersTask
    {
        public async Task<bool> Execute(int attempts, int delaySeconds, int orderId)
        {
            for (var i = 0; i < attempts; i++)
            {
                // The wait happens only between tries, so 3 attempts with 5 seconds poll at about
                // 0, 5 and 10 seconds.
                if (i > 0)
                    await Task.Delay(TimeSpan.FromSeconds(delaySeconds));

                var orders = await ServerApi.Get<List<DOPaidOrder>>("orders");
                if (orders == null)
                    continue;

                // Each reply that arrives replaces the whole list, so the last one is kept even if
                // the order never gets its POS id.
                LpBackend.Instance.DOEngine.Orders = orders;
                if (orders.Any(arg => arg.OrderId == orderId && !string.IsNullOrEmpty(arg.PosId)))
                    return true;
            }

            // Zero or negative attempts reach this point without any request.
            return false;
        }
    }
}
