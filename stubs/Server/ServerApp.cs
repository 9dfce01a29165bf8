// Stand-in for the ordering server (the real one can't be had here).
using System.Text.Json.Nodes;

namespace OrderingServer
{
    public static class ServerApp
    {
        public static WebApplication Create(string dataFile, string url)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            var orders = new List<JsonObject>();
            var filledForms = new List<JsonArray>();
            var gate = new Lock();

            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            JsonArray OrderList() => new JsonArray(orders.Select(o => (JsonNode)new JsonObject
            {
                ["orderId"] = (int)o["orderId"],
                ["status"] = (string)o["status"],
                ["posId"] = (string)o["posId"],
                ["successMessage"] = (string)o["successMessage"],
            }).ToArray());

            app.MapGet("/sync", () =>
            {
                lock (gate)
                {
                    return new JsonObject
                    {
                        ["profile"] = data["profile"]?.DeepClone(),
                        ["menu"] = data["menu"]?.DeepClone(),
                        ["processes"] = data["processes"]?.DeepClone(),
                        ["form"] = data["form"]?.DeepClone(),
                        ["orders"] = OrderList(),
                    };
                }
            });

            app.MapGet("/orders", () =>
            {
                lock (gate)
                {
                    return OrderList();
                }
            });

            app.MapPost("/checkout", (JsonObject order) =>
            {
                lock (gate)
                {
                    int id = orders.Count + 1;
                    order["orderId"] = id;
                    order["status"] = "Created";
                    orders.Add(order);
                    return new JsonObject { ["orderId"] = id, ["status"] = "Created" };
                }
            });

            app.MapPost("/form", (JsonObject form) =>
            {
                var answers = form["fields"]?.AsArray() ?? new JsonArray();
                lock (gate)
                {
                    var missing = (data["form"]?["fields"]?.AsArray() ?? new JsonArray())
                        .Where(f => (bool?)f["required"] == true)
                        .Where(f => !answers.Any(a => (int?)a?["id"] == (int?)f["id"]
                            && !string.IsNullOrWhiteSpace((string)a["answer"])))
                        .Select(f => (string)f["title"])
                        .ToList();
                    if (missing.Count > 0)
                    {
                        return new JsonObject { ["success"] = false, ["resultText"] = "Please fill in: " + string.Join(", ", missing) };
                    }
                    filledForms.Add(answers);
                    return new JsonObject { ["success"] = true, ["filledFormId"] = filledForms.Count };
                }
            });

            app.MapPost("/pay", (JsonObject payment) =>
            {
                int? id = (int?)payment["orderId"];
                lock (gate)
                {
                    var order = orders.FirstOrDefault(o => (int)o["orderId"] == id);
                    string failure = order == null ? "Order not found."
                        : (string)order["status"] != "Created" ? "The order is already paid."
                        : (string)payment["paymentType"] != "Cash" ? "Card payment is not available: the order is unpaid."
                        : null;
                    if (failure != null)
                    {
                        return new JsonObject { ["success"] = false, ["message"] = failure };
                    }
                    order["status"] = "Accepted";
                    order["posId"] = "POS-" + id;
                    order["successMessage"] = "Thank you! Your order is accepted.";
                    var profile = data["profile"];
                    profile["points"] = ((decimal?)profile["points"] ?? 0) - ((decimal?)order["points"] ?? 0);
                    return new JsonObject { ["success"] = true };
                }
            });

            return app;
        }
    }
}
