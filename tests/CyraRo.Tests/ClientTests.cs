/*
 * Integration tests that run Client against a WatcherServer on loopback, with one server and one
 * seed data file shared by the whole test class. ServiceFixture writes the seed data, finds a free
 * port, starts the server and publishes its address before any test builds a Client. The tests
 * check the refusal text of a wrong login, the date, text and hidden filters of GetOrders with its
 * newest-first order, hiding an order, lookup of a tour by code, and that IdStr parses back to the
 * same order.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AlmeVo.ClientLib;
using AlmeVo.Watcher;
using AlmeVo.WatcherService;
using Xunit;

namespace CyraRo.Tests
{
    // Starts the service stand-in on a free loopback port with data written here, and points
    // Client at it through WATCHER_SERVICE_ADDRESS.
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor then overwrites with the
        /// seed data.
        /// </summary>
        public readonly string DataPath = Path.GetTempFileName();
        readonly WatcherServer _server;

        public ServiceFixture()
        {
            File.WriteAllText(DataPath, @"{
  ""Users"": { ""manager"": ""secret"" },
  ""Orders"": [
    { ""Id"": 1, ""CreateDate"": ""2026-12-01T10:00:00"", ""UserName"": ""Иван Петров"", ""Phone"": ""+7 900 111"", ""Email"": ""petrov@example.com"" },
    { ""Id"": 2, ""CreateDate"": ""2026-12-05T10:00:00"", ""UserName"": ""Анна Смирнова"", ""Phone"": ""+7 900 222"", ""Email"": ""anna@example.com"" },
    { ""Id"": 3, ""CreateDate"": ""2026-12-09T10:00:00"", ""UserName"": ""Олег Кузнецов"", ""Phone"": ""+7 900 333"", ""Email"": ""oleg@example.com"", ""IsProcessed"": true },
    { ""Id"": 4, ""CreateDate"": ""2026-12-20T10:00:00"", ""UserName"": ""Пётр Сидоров"", ""Phone"": ""+7 900 444"", ""Email"": ""petr@example.com"" },
    { ""Id"": 5, ""CreateDate"": ""2026-11-01T10:00:00"", ""UserName"": ""Скрываемый"", ""Phone"": ""+7 900 555"", ""Email"": ""hide@example.com"" }
  ],
  ""Tours"": {
    ""101"": { ""TourName"": ""Египет, Хургада"", ""Nights"": 7, ""HotelIsInStop"": 0,
      ""RequestInfo"": { ""CountryTo"": ""Египет"", ""NightsMin"": 7, ""Meals"": [ ""AI"", ""BB"" ], ""TicketsIncluded"": true } }
  }
}");
            // Binding port 0 makes the system choose a free port; the probe is stopped at once so
            // the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port + "/WatcherService.svc";
            _server = new WatcherServer(address, DataPath);
            _server.Start();
            Environment.SetEnvironmentVariable("WATCHER_SERVICE_ADDRESS", address);
        }

        public void Dispose()
        {
            _server.Dispose();
            File.Delete(DataPath);
        }
    }

    public class ClientTests : IClassFixture<ServiceFixture>
    {
        static readonly DateTime From = new DateTime(2026, 12, 1);
        static readonly DateTime To = new DateTime(2026, 12, 10);

        /// <summary>
        /// Taking the fixture makes xUnit build it, and so start the server, before the first test
        /// runs.
        /// </summary>
        public ClientTests(ServiceFixture fixture)
        {
        }

        [Fact]
        public void LogIn_WrongPassword_RefusedWithServiceText()
        {
            // Succeeds first with the right password, so the failure below is tied to the wrong
            // password alone.
            using (new Client("manager", "secret"))
            {
            }
            var ex = Assert.Throws<FaultException>(() => new Client("manager", "wrong"));
            Assert.Equal("Неверное имя пользователя или пароль.", ex.Message);
        }

        [Fact]
        public void GetOrders_DateRangeFilterAndHidden()
        {
            using (Client client = new Client("manager", "secret"))
            {
                // Orders 1 and 2 fall inside the range, 3 does too but is processed, 4 lies after
                // To and 5 before From; newest first puts 2 before 1.
                Assert.Equal(new[] { 2, 1 }, client.GetOrders(From, To, "", false).Select(o => o.Id));
                Assert.Equal(new[] { 3, 2, 1 }, client.GetOrders(From, To, "", true).Select(o => o.Id));
                // With no upper bound and no filter, 2 and 4 are late enough, 3 is processed, and
                // 1 and 5 are too early.
                Assert.Equal(new[] { 4, 2 }, client.GetOrders(new DateTime(2026, 12, 2), null, null, false).Select(o => o.Id));
                // The filter is expected to match name, phone or email ignoring case, so the
                // upper-case text still finds order 2 by its email.
                Assert.Equal(new[] { 2 }, client.GetOrders(null, To, "ANNA@", false).Select(o => o.Id));
                Assert.Equal(new[] { 3 }, client.GetOrders(null, To, "кузнецов", true).Select(o => o.Id));
            }
        }

        [Fact]
        public void HideOrder_FoundOnlyWithHiddenShown()
        {
            using (Client client = new Client("manager", "secret"))
            {
                // Order 5 is older than every range the other tests use and matches none of their
                // filters, so hiding it in the shared data file leaves their results the same in
                // any test order.
                client.HideOrder(5);
                Assert.Empty(client.GetOrders(null, null, "hide@", false));
                Assert.True(client.GetOrders(null, null, "hide@", true).GetById(5).IsProcessed);
                Assert.Throws<FaultException>(() => client.HideOrder(99));
            }
        }

        [Fact]
        public void GetTourDescriptionByCode_KnownAndUnknown()
        {
            using (Client client = new Client("manager", "secret"))
            {
                TourDescription tour = client.GetTourDescriptionByCode(101);
                Assert.Equal("Египет, Хургада", tour.TourName);
                Assert.Equal(new[] { "AI", "BB" }, tour.RequestInfo.Meals);
                Assert.Null(tour.RequestInfo.NightsMax);
                Assert.Throws<FaultException>(() => client.GetTourDescriptionByCode(999));
            }
        }

        // Jobs 5 and 6: the grid shows IdStr, and its handlers parse it back after TrimStart('0')
        // to find the order with GetById.
        [Fact]
        public void IdStr_ParsedBackAsTheGridDoes_FindsTheOrder()
        {
            using (Client client = new Client("manager", "secret"))
            {
                OrderCollection orders = client.GetOrders(From, To, "", true);
                foreach (Order order in orders)
                {
                    Assert.Equal(5, order.IdStr.Length);
                    // int.Parse would read "00003" as 3 even without the trim.
                    Assert.Same(order, orders.GetById(int.Parse(order.IdStr.TrimStart(new[] { '0' }))));
                }
            }
        }
    }
}
