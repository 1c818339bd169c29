/*
 * Runs the ticket import service against the SQL Server and rate server stubs, which the static
 * constructor starts once on the ports App.config points to. Each test calls a service method,
 * either directly or through Call, which fills unnamed parameters by reflection. It then reads the
 * rows the database stub has recorded (Tickets, Flights, Refunds, Log, Rates) to check what was
 * written. Every test works on its own ticket number, so rows left by one test never match another
 * test's lookups. The rate tests also read the rate server's Requests count to tell a fresh fetch
 * from a stored rate.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using Stubs;
using Xunit;

namespace WSMelnoroTicketImport.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Static, so every test sees the same recorded rows; nothing in this class clears them
        /// between tests.
        /// </summary>
        static readonly SqlServerStandIn Db = new SqlServerStandIn();
        static readonly KurServer Kur = new KurServer();
        static readonly DateTime Day = new DateTime(2026, 11, 20);

        // The stand-ins listen where App.config points the service
        static ServiceTests()
        {
            Db.Start(int.Parse(new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["BILET"].ConnectionString).DataSource.Split(',')[1]));
            // Asks the default proxy which proxy it would use for the rate host and listens on
            // that proxy's port, so the service's ordinary requests to that host reach the stub.
            // With no proxy configured, GetProxy returns the destination itself, whose port is 80.
            Kur.Start(WebRequest.DefaultWebProxy.GetProxy(new Uri("http://www.tcmb.gov.tr/")).Port);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh service; only the
        /// static stubs are shared.
        /// </summary>
        readonly MelnoroTicketImport service = new MelnoroTicketImport();

        // Calls a method of the service, each parameter by name, and a plain value of its type where the test names none
        object Call(string method, params object[] named)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();

            // named holds alternating name and value pairs, so ("companycode", 7, "ticket_number",
            // "X") becomes {companycode: 7, ticket_number: "X"}. A repeated name keeps the later
            // value, and an odd count throws on the last name.
            for (int i = 0; i < named.Length; i += 2)
                values[(string)named[i]] = named[i + 1];

            // GetMethod looks up by name alone, so an overloaded name throws
            // AmbiguousMatchException and an unknown name yields null, which fails at Invoke.
            System.Reflection.MethodInfo m = typeof(MelnoroTicketImport).GetMethod(method);

            // Each parameter the test does not name gets "0" if it is a string, the test's Day if
            // it is a DateTime, and otherwise the type's default value, such as 0 for numbers.
            return m.Invoke(service, m.GetParameters().Select(p => values.ContainsKey(p.Name) ? values[p.Name]
                : p.ParameterType == typeof(string) ? "0" : p.ParameterType == typeof(DateTime) ? Day : Activator.CreateInstance(p.ParameterType)).ToArray());
        }

        /// <summary>
        /// Returns the service's result, which these tests expect to be 1 when a row was added and
        /// 0 when it was not.
        /// </summary>
        int Import(string ticket, int company = 7)
        {
            return (int)Call("TicketImport", "companycode", company, "ticket_number", ticket, "sales_date", Day, "passenger_name", "ŞAHİN/AYŞE");
        }

        /// <summary>
        /// SingleOrDefault gives null when the ticket is absent and throws if two rows share the
        /// number, so every lookup also checks that a ticket is stored only once.
        /// </summary>
        static Dictionary<string, Field> Ticket(string ticket)
        {
            return Db.Tickets.SingleOrDefault(t => (string)t["ticketnumber"].Value == ticket);
        }

        static IEnumerable<Dictionary<string, Field>> Refunds(string ticket)
        {
            // The query is lazy, so it reflects the rows that exist when the assertion enumerates
            // it, not when it is built.
            return Db.Refunds.Where(r => (string)r["ticketnumber"].Value == ticket);
        }

        static object Rate(DateTime day, string currency)
        {
            // Compares only the date part, so a rate stored with a time of day still matches;
            // returns null when no row exists.
            return Db.Rates.Where(r => (string)r["parabirimi"].Value == currency && ((DateTime)r["tarih"].Value).Date == day.Date)
                .Select(r => r["tutar"].Value).SingleOrDefault();
        }

        [Fact]
        public void TicketImportAddsTheTicketOnce()
        {
            Assert.Equal(1, Import("1000000001"));
            Assert.Equal("ŞAHİN/AYŞE", Ticket("1000000001")["passengername"].Value);

            // Importing the same number a second time answers 0 and adds no row.
            Assert.Equal(0, Import("1000000001"));
            Assert.Single(Db.Tickets.Where(t => (string)t["ticketnumber"].Value == "1000000001"));
        }

        [Fact]
        public void TicketUpdateWritesTheTicket()
        {
            Import("1000000002");

            // Only the ticket number, price and PNR are named; every other TicketUpdate parameter
            // takes Call's default. The double 150.25 is expected back as decimal 150.25m.
            Assert.Equal(1, Call("TicketUpdate", "companycode", 7, "ticket_number", "1000000002", "total_price", 150.25, "pnr_no", "ABC123"));
            Assert.Equal(150.25m, Ticket("1000000002")["totalprice"].Value);
            Assert.Equal("ABC123", Ticket("1000000002")["pnrno"].Value);
        }

        [Fact]
        public void TicketUpdateSpecWritesTheTicket()
        {
            Import("1000000003");

            Assert.Equal(1, service.TicketUpdateSpec(7, "1000000003", "1", "C042", 12.5, "IST", 1, 2, 3, 4, 5, 6, Day, "AN1", 3.75));
            Assert.Equal("C042", Ticket("1000000003")["customercode"].Value);
            Assert.Equal(3.75m, Ticket("1000000003")["analysisprice"].Value);
        }

        [Fact]
        public void TicketUpdateMiniWritesTheTicket()
        {
            Import("1000000004");

            Assert.Equal(1, service.TicketUpdateMini(7, "1000000004", "1", "C042", 10, 20.5, 5, "REZ-9"));
            Assert.Equal(20.5m, Ticket("1000000004")["reserveprice"].Value);
            Assert.Equal("REZ-9", Ticket("1000000004")["rezid"].Value);
        }

        [Fact]
        public void TicketUpdateOpenWritesTheOpenDate()
        {
            Import("1000000005");

            Assert.Equal(1, service.TicketUpdateOpen(7, "1000000005", "1", new DateTime(2026, 12, 1, 14, 30, 0)));
            Assert.Equal(new DateTime(2026, 12, 1, 14, 30, 0), Ticket("1000000005")["opendate"].Value);
        }

        [Fact]
        public void VoidImportWritesTheVoidDate()
        {
            Import("1000000006");

            Assert.Equal(1, service.VoidImport(7, "1000000006", "TK", new DateTime(2026, 11, 21)));
            Assert.Equal(new DateTime(2026, 11, 21), Ticket("1000000006")["voiddate"].Value);
        }

        [Fact]
        public void FlightImportStoresEachSegmentOnce()
        {
            Import("1000000007");

            // The first two calls both use segment 1, and the row kept has flight number "2", so a
            // repeated segment number replaces the earlier row. Segment 2 then adds a second row.
            Assert.Equal(1, Call("FlightImport", "companycode", 7, "ticketnumber", "1000000007", "number", 1, "flight_number", "1"));
            Assert.Equal(1, Call("FlightImport", "companycode", 7, "ticketnumber", "1000000007", "number", 1, "flight_number", "2"));
            Assert.Equal(1, Call("FlightImport", "companycode", 7, "ticketnumber", "1000000007", "number", 2, "last_flight", 1, "fare_bases", "YOWTR"));

            List<Dictionary<string, Field>> flights = Db.Flights.FindAll(f => (string)f["ticketnumber"].Value == "1000000007");
            Assert.Equal(new[] { 1, 2 }, flights.Select(f => (int)f["number"].Value).OrderBy(n => n));
            Assert.Equal("2", flights.Single(f => (int)f["number"].Value == 1)["flightnumber"].Value);
            Assert.Equal(1, flights.Single(f => (int)f["number"].Value == 2)["lastflight"].Value);
            Assert.Equal("YOWTR", flights.Single(f => (int)f["number"].Value == 2)["farebases"].Value);
        }

        [Fact]
        public void TicketDeleteRemovesTheTicketAndItsFlights()
        {
            Import("1000000008");
            // A flight is added first, so the test can also check that deleting the ticket removes
            // its flights.
            Call("FlightImport", "companycode", 7, "ticketnumber", "1000000008", "number", 1);

            Assert.Equal(1, service.TicketDelete(7, "1000000008", "TK"));
            Assert.Null(Ticket("1000000008"));
            Assert.DoesNotContain(Db.Flights, f => (string)f["ticketnumber"].Value == "1000000008");
        }

        [Fact]
        public void TicketUpdateControlListsTheCompanysTicketsOfTheDays()
        {
            // There are three tickets: company 8 on Day, company 8 five days later, and company 9
            // on Day. Only the first falls in company 8's window from Day to Day+1, which shows
            // the query filters by both company and date.
            Import("1000000009", 8);
            Call("TicketImport", "companycode", 8, "ticket_number", "1000000010", "sales_date", Day.AddDays(5));
            Import("1000000011", 9);

            DataTable table = service.TicketUpdateControl(8, Day, Day.AddDays(1)).Tables[0];

            Assert.Equal(new[] { "1000000009" }, table.Rows.Cast<DataRow>().Select(r => (string)r["ticket_number"]));
            Assert.Equal("ŞAHİN/AYŞE", table.Rows[0]["passenger_name"]);
            Assert.Equal(Day, table.Rows[0]["sales_date"]);
            // A window with no tickets yields a table with no rows, not a missing table.
            Assert.Empty(service.TicketUpdateControl(8, Day.AddDays(10), Day.AddDays(11)).Tables[0].Rows);
        }

        [Fact]
        public void RefundImportNumbersTheTicketsRefunds()
        {
            Import("1000000012");

            MelnoroTicketImport.RefundImportOutput first = (MelnoroTicketImport.RefundImportOutput)Call("RefundImport", "companycode", 7, "ticketnumber", "1000000012", "totalprice", 80.0);
            MelnoroTicketImport.RefundImportOutput second = (MelnoroTicketImport.RefundImportOutput)Call("RefundImport", "companycode", 7, "ticketnumber", "1000000012");

            // Each refund of a ticket gets the next record number, 1 and then 2, while Return
            // stays 1.
            Assert.Equal(new[] { 1, 1 }, new[] { first.Return, first.RecordNumber });
            Assert.Equal(new[] { 1, 2 }, new[] { second.Return, second.RecordNumber });
            Assert.Equal(80m, Refunds("1000000012").Single(r => (int)r["recordnumber"].Value == 1)["totalprice"].Value);
        }

        [Fact]
        public void RefundUpdateWritesTheRefund()
        {
            Import("1000000013");
            Call("RefundImport", "companycode", 7, "ticketnumber", "1000000013");

            MelnoroTicketImport.RefundImportOutput result = (MelnoroTicketImport.RefundImportOutput)Call("RefundUpdate", "companycode", 7, "ticketnumber", "1000000013", "exrecordnumber", 1, "totalprice", 99.5);

            // RefundUpdate gets exrecordnumber 1, rewrites that record in place and keeps its
            // number, so the ticket still has a single refund.
            Assert.Equal(new[] { 1, 1 }, new[] { result.Return, result.RecordNumber });
            Assert.Equal(99.5m, Refunds("1000000013").Single()["totalprice"].Value);
        }

        [Fact]
        public void RefundServicePriceUpdateWritesTheRefund()
        {
            Import("1000000014");
            Call("RefundImport", "companycode", 7, "ticketnumber", "1000000014");
            Call("RefundImport", "companycode", 7, "ticketnumber", "1000000014");

            MelnoroTicketImport.RefundImportOutput result = service.RefundServicePriceUpdate(7, "1000000014", "1", "TK", 2, 15, 7.5, "SB-1", "ali");

            Assert.Equal(new[] { 1, 2 }, new[] { result.Return, result.RecordNumber });
            Assert.Equal(7.5m, Refunds("1000000014").Single(r => (int)r["recordnumber"].Value == 2)["refundserviceprice"].Value);
            // Only record 2 was updated, so record 1 keeps a service price of 0.
            Assert.Equal(0m, Refunds("1000000014").Single(r => (int)r["recordnumber"].Value == 1)["refundserviceprice"].Value);
        }

        [Fact]
        public void RefundDeleteRemovesTheRefund()
        {
            Import("1000000015");
            Call("RefundImport", "companycode", 7, "ticketnumber", "1000000015");
            Call("RefundImport", "companycode", 7, "ticketnumber", "1000000015");

            Assert.Equal(1, service.RefundDelete(7, "1000000015", 1, 0));
            // Deleting record 1 leaves record 2 with its number unchanged; the remaining refunds
            // are not renumbered.
            Assert.Equal(new[] { 2 }, Refunds("1000000015").Select(r => (int)r["recordnumber"].Value));
        }

        [Fact]
        public void LogTicketImportAppendsToTheLog()
        {
            Call("LogTicketImport", "ticket_number", "1000000016", "Users", "melnoro", "total_price", 42.0);

            Dictionary<string, Field> row = Db.Log.Single(l => (string)l["ticketnumber"].Value == "1000000016");
            Assert.Equal("melnoro", row["users"].Value);
            Assert.Equal(42m, row["totalprice"].Value);
        }

        [Fact]
        public void CallsOnATicketThatIsNotThereAnswerZero()
        {
            // Every write or delete on a ticket that was never imported answers 0. For refunds, 0
            // shows as Return from RefundImport and as RecordNumber from RefundUpdate.
            Assert.Equal(0, Call("TicketUpdate", "companycode", 7, "ticket_number", "1999999999"));
            Assert.Equal(0, service.VoidImport(7, "1999999999", "TK", Day));
            Assert.Equal(0, service.TicketDelete(7, "1999999999", "TK"));
            Assert.Equal(0, Call("FlightImport", "companycode", 7, "ticketnumber", "1999999999", "number", 1));
            Assert.Equal(0, ((MelnoroTicketImport.RefundImportOutput)Call("RefundImport", "companycode", 7, "ticketnumber", "1999999999")).Return);
            Assert.Equal(0, ((MelnoroTicketImport.RefundImportOutput)Call("RefundUpdate", "companycode", 7, "ticketnumber", "1999999999", "exrecordnumber", 1)).RecordNumber);
            Assert.Equal(0, service.RefundDelete(7, "1999999999", 1, 0));
        }

        [Fact]
        public void KurKontrolStoresAPastDaysRateOnceFromItsFile()
        {
            DateTime day = new DateTime(2026, 11, 27);

            // The first call fetches the day's rate from the rate server and stores it.
            service.KurKontrol(day, "USD");
            Assert.Equal(42.127m, Rate(day, "USD"));

            // If the second call makes no request, the stored rate was reused; Assert.Single then
            // shows it was not stored twice.
            int requests = Kur.Requests;
            service.KurKontrol(day, "USD");
            Assert.Equal(requests, Kur.Requests);
            Assert.Single(Db.Rates.Where(r => (string)r["parabirimi"].Value == "USD" && ((DateTime)r["tarih"].Value).Date == day));
        }

        [Fact]
        public void KurKontrolStoresTodaysRate()
        {
            // Uses the current date, so the expected value depends on the rate file the server
            // returns for today.
            service.KurKontrol(DateTime.Now, "EUR");

            Assert.Equal(49.3102m, Rate(DateTime.Now, "EUR"));
        }

        [Fact]
        public void KurKontrolStoresNothingWhereTheRateServerHasNoRate()
        {
            // One case asks for a currency and the other for a day; neither gets a stored rate,
            // and GetKurSatis answers 0 where no rate exists.
            service.KurKontrol(new DateTime(2026, 11, 30), "XYZ");
            service.KurKontrol(new DateTime(2026, 11, 29), "USD");

            Assert.Null(Rate(new DateTime(2026, 11, 30), "XYZ"));
            Assert.Null(Rate(new DateTime(2026, 11, 29), "USD"));
            Assert.Equal(0, service.GetKurSatis(new DateTime(2026, 11, 29), "USD"));
        }
    }
}
