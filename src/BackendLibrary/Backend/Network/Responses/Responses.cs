/*
 * JSON bodies of the server's replies, read through ServerApi with web defaults (camelCase names,
 * case-insensitive matching) and enums written as strings. SyncResponse carries the whole state
 * that SyncTask installs, and PayResponse.Success and Message decide PaymentModule.Pay's failure
 * popup.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Forms;
using TorriDor.Modules.DigitalOrdering;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SyncResponse
    {
        public Model Profile { get; set; }
        public Menu Menu { get; set; }
        public List<DOProcess> Processes { get; set; }
        public Form Form { get; set; }
        public List<DOPaidOrder> Orders { get; set; }
    }

    public class SubmitFormResponse
    {
        public bool Success { get; set; }
        public long FilledFormId { get; set; }
        public string ResultText { get; set; }
    }

    public class CheckoutResponse
    {
        public int OrderId { get; set; }
        public string Status { get; set; }
    }

    public class PayResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
