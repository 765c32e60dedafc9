/*
 * Integration tests of ClassJSON against the in-memory server from stubs/BarStockApi. xUnit builds
 * one StockServer for the whole class, starting it before the first test and stopping it after the
 * last, so tokens, counts and created products carry over from one test to the next. The tests
 * that change stock therefore compare against what they read first. Call turns name/value pairs
 * into ClassJSON input and sends them.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace JaldeRo.Tests
{
    /// <summary>
    /// Starts the stock server's stand-in (stubs/BarStockApi) on a free port of this machine and
    /// points ClassJSON at it.
    /// </summary>
    public class StockServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, and after StartAsync, Urls holds the address
        /// actually bound.
        /// </summary>
        private readonly WebApplication app = BarStockApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });

        public StockServer()
        {
            app.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("JALDERO_API_URL", app.Urls.First());
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The server jobs, called through ClassJSON as MainWindow's handlers call them, with the user
    /// and products of stubs/BarStockApi/data.json.
    /// </summary>
    public class StockServerTests : IClassFixture<StockServer>
    {
        private static ClassJSON Login(string heslo)
        {
            // The stub compares the password with data.json exactly, so that file must hold the
            // ClassHash digest of "heslo".
            return Call("/api/auth/login", null, "user_id", "barman", "password", new ClassHash().GetHashCode(heslo));
        }

        /// <summary>
        /// Input comes as alternating names and values, so ("ean", "8588000000039") sets
        /// input["ean"].
        /// </summary>
        private static ClassJSON Call(string method, string token, params string[] input)
        {
            ClassJSON json = new ClassJSON();
            json.method = method;
            json.token = token;
            for (int i = 0; i < input.Length; i += 2)
            {
                json.input[input[i]] = input[i + 1];
            }
            json.Send();
            return json;
        }

        private static ClassJSON Lookup(string token, string ean)
        {
            return Call("/api/product/get-by-ean", token, "ean", ean);
        }

        private static ClassJSON Missing(string token)
        {
            return Call("/api/product/get-missing-products", token);
        }

        private static string Token()
        {
            // The stub keeps every token it issues, so each test can log in for its own token.
            return Login("heslo").SafeOutput("token");
        }

        [Fact]
        public void LoginAnswersOnlyTheRightPassword()
        {
            ClassJSON jsonLogin = Login("heslo");
            Assert.Equal("", jsonLogin.Chyba());
            Assert.NotEmpty(jsonLogin.SafeOutput("token"));
            Assert.Equal("Bar Pod Hradom", jsonLogin.SafeOutput("user_name"));
            Assert.Equal("INV-2026-12", jsonLogin.SafeOutput("inv_id"));
            Assert.Equal("Inventúra začína dnes o 22:00. Fľaše vážte bez uzáveru.", jsonLogin.SafeOutput("news_message"));
            Assert.Matches("^[0-9A-F]{6}$", jsonLogin.SafeOutput("news_color"));

            ClassJSON wrong = Login("zle");
            // The stub's error answer holds only status and message, so SafeOutput must give ""
            // for the token and Chyba must give the message.
            Assert.Empty(wrong.SafeOutput("token"));
            Assert.Equal("Nesprávne meno alebo heslo", wrong.Chyba());
        }

        [Fact]
        public void EanLookupFindsOnlyKnownProducts()
        {
            string token = Token();
            ClassJSON jsonEAN = Lookup(token, "8588000000039");
            // The stub nests the fields under product_found, and ClassJSON is expected to take
            // that key as its method and expose the inner fields.
            Assert.Equal("product_found", jsonEAN.method);
            Assert.Equal("kusove", jsonEAN.SafeOutput("selling_method"));
            Assert.Equal("Pivo 10°", jsonEAN.SafeOutput("name"));
            Assert.Equal("4.1", jsonEAN.SafeOutput("alcohol_content"));

            ClassJSON unknown = Lookup(token, "1234567890128");
            Assert.NotEqual("product_found", unknown.method);
            Assert.NotEmpty(unknown.Chyba());
        }

        [Fact]
        public void UpdateStoresTheCountAndTakesTheProductOffTheMissingList()
        {
            string token = Token();
            ClassJSON before = Missing(token);
            Assert.Contains(before.outputList, row => row["ean"] == "8588000000015" && row["name"] == "Borovička");

            // The stub ignores type here: it takes quantity_on_stock from full_pack and
            // open_weight from weight, and marks the EAN as counted.
            ClassJSON jsonRozlievany = Call("/api/product/update", token, "ean", "8588000000015", "weight", "512", "full_pack", "2", "type", "0");
            Assert.Equal("success", jsonRozlievany.SafeOutput("status"));

            ClassJSON jsonEAN = Lookup(token, "8588000000015");
            Assert.Equal("2", jsonEAN.SafeOutput("quantity_on_stock"));
            Assert.Equal("512", jsonEAN.SafeOutput("open_weight"));

            ClassJSON after = Missing(token);
            Assert.DoesNotContain(after.outputList, row => row["ean"] == "8588000000015");
            // total comes as a string, so a before total of "5" must read "4" after.
            Assert.Equal(int.Parse(before.SafeOutput("total")) - 1, int.Parse(after.SafeOutput("total")));
        }

        [Fact]
        public void CreateAddsTheProductOnce()
        {
            string token = Token();
            // Any type but "0" makes the stub store "kusove". The extra keys are stored too, but
            // no lookup returns them.
            string[] novy = { "name", "Tonic", "alcohol", "0", "ean", "8588000000053", "full_pack", "12", "type", "1", "brand", "Prameň",
                              "volume", "0", "weight_full", "0", "weight_empty", "0", "weight_tolerance", "0", "weight", "0" };
            Assert.Equal("success", Call("/api/product/create", token, novy).SafeOutput("create_product"));

            ClassJSON jsonEAN = Lookup(token, "8588000000053");
            Assert.Equal("product_found", jsonEAN.method);
            Assert.Equal("kusove", jsonEAN.SafeOutput("selling_method"));
            Assert.Equal("12", jsonEAN.SafeOutput("quantity_on_stock"));

            // The repeated EAN hits the stub's exists check, which answers with an error.
            ClassJSON again = Call("/api/product/create", token, novy);
            Assert.NotEqual("success", again.SafeOutput("create_product"));
            Assert.NotEmpty(again.Chyba());
        }

        [Fact]
        public void ResponseReplacesEarlierRowsAndKeepsMethodBeforeAPlainValue()
        {
            ClassJSON json = new ClassJSON();
            json.method = "/api/product/get-missing-products";
            // total is a JSON number here and no value is an object, so method must stay the
            // request path while total still reads "1".
            json.Deserialize("{\"total\":1,\"status\":\"success\"}");
            Assert.Equal("/api/product/get-missing-products", json.method);
            Assert.Equal("1", json.SafeOutput("total"));

            json.Deserialize("{\"products\":[{\"ean\":\"1\",\"name\":\"A\"}],\"total\":\"1\"}");
            json.Deserialize("{\"products\":[{\"ean\":\"2\",\"name\":\"B\"}],\"total\":\"1\"}");
            // A later products array must replace the earlier rows rather than add to them.
            Assert.Equal("2", Assert.Single(json.outputList)["ean"]);
        }

        [Fact]
        public void CallWithoutTokenIsRefused()
        {
            // The stub's middleware answers every path except login that lacks a known Bearer
            // token with an error body, still as HTTP 200, so the refusal shows only in the body.
            ClassJSON jsonEAN = Lookup(null, "8588000000039");
            Assert.Equal("error", jsonEAN.SafeOutput("status"));
            Assert.NotEqual("product_found", jsonEAN.method);
        }
    }
}
