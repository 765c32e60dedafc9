// Stand-in for the bar's stock server, which can't be had: a small working replacement of the
// calls that the program's MainWindow makes through ClassJSON. Its state lives in memory, loaded
// from data.json beside it. Every answer is HTTP 200 with compact JSON whose values are all
// strings, as ClassJSON's parser needs.
using System.Text.Json;

namespace BarStockApi
{
    public record Data(Dictionary<string, string> user, List<Dictionary<string, string>> products);

    public static class Program
    {
        static readonly string[] ProductFields = { "name", "brand", "packaging_type", "selling_method", "open_weight", "quantity_on_stock", "alcohol_content" };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            Data data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            HashSet<string> tokens = new HashSet<string>();
            HashSet<string> counted = new HashSet<string>();

            Dictionary<string, string> Error(string message) => new Dictionary<string, string> { { "status", "error" }, { "message", message } };
            Dictionary<string, string> Find(string ean) => data.products.FirstOrDefault(p => p["ean"] == ean);

            app.Use(async (context, next) =>
            {
                string auth = context.Request.Headers.Authorization.ToString();
                bool known;
                lock (data) known = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
                if (known || context.Request.Path == "/api/auth/login")
                    await next();
                else
                    await context.Response.WriteAsJsonAsync(Error("Neplatné prihlásenie"));
            });

            app.MapPost("/api/auth/login", (Dictionary<string, string> body) =>
            {
                lock (data)
                {
                    if (body.GetValueOrDefault("user_id") != data.user["user_id"] || body.GetValueOrDefault("password") != data.user["password"])
                        return Error("Nesprávne meno alebo heslo");
                    string token = Guid.NewGuid().ToString("N");
                    tokens.Add(token);
                    return new Dictionary<string, string> {
                        { "token", token }, { "user_name", data.user["user_name"] }, { "inv_id", data.user["inv_id"] },
                        { "news_message", data.user["news_message"] }, { "news_color", data.user["news_color"] } };
                }
            });

            app.MapPost("/api/product/get-by-ean", (Dictionary<string, string> body) =>
            {
                lock (data)
                {
                    Dictionary<string, string> product = Find(body.GetValueOrDefault("ean"));
                    if (product == null)
                        return (object)Error("Produkt s týmto EAN neexistuje");
                    return new { product_found = ProductFields.ToDictionary(f => f, f => product.GetValueOrDefault(f, "")) };
                }
            });

            app.MapPost("/api/product/update", (Dictionary<string, string> body) =>
            {
                lock (data)
                {
                    Dictionary<string, string> product = Find(body.GetValueOrDefault("ean"));
                    if (product == null)
                        return Error("Produkt s týmto EAN neexistuje");
                    product["quantity_on_stock"] = body.GetValueOrDefault("full_pack", "0");
                    if (body.TryGetValue("weight", out string weight))
                        product["open_weight"] = weight;
                    counted.Add(product["ean"]);
                    return new Dictionary<string, string> { { "status", "success" } };
                }
            });

            app.MapPost("/api/product/create", (Dictionary<string, string> body) =>
            {
                lock (data)
                {
                    string ean = body.GetValueOrDefault("ean", "");
                    if (Find(ean) != null)
                        return Error("Produkt s týmto EAN už existuje");
                    Dictionary<string, string> product = new Dictionary<string, string>(body);
                    product["selling_method"] = body.GetValueOrDefault("type") == "0" ? "rozlievane" : "kusove";
                    product["open_weight"] = body.GetValueOrDefault("weight", "0");
                    product["quantity_on_stock"] = body.GetValueOrDefault("full_pack", "0");
                    product["alcohol_content"] = body.GetValueOrDefault("alcohol", "0");
                    data.products.Add(product);
                    counted.Add(ean);
                    return new Dictionary<string, string> { { "create_product", "success" } };
                }
            });

            app.MapGet("/api/product/get-missing-products", () =>
            {
                lock (data)
                {
                    var missing = data.products.Where(p => !counted.Contains(p["ean"])).Select(p => new Dictionary<string, string> { { "ean", p["ean"] }, { "name", p["name"] } }).ToList();
                    return new { products = missing, total = missing.Count.ToString() };
                }
            });

            return app;
        }
    }
}
