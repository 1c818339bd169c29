/*
 * Exposes an ASMX SOAP service whose web methods each pack their arguments into SqlParameters, run
 * one stored procedure against the database named by the BILET connection string, and return what
 * the procedure writes to its output parameters: an int code, a two-field RefundImportOutput, or a
 * DataSet. Each database call builds its own ClassDAL from myConnString, sends the parameter array
 * through ExecSProcRets or GetDataSet, reads outputs back by parameter name, and disposes the
 * ClassDAL in a finally block. An output that comes back as DBNull leaves the preset 0 in the
 * result. A second path keeps a currency rate table filled: KurKontrol reads a stored rate and,
 * only when that read yields 0, fetches a selling rate from a remote XML feed and writes it back.
 * The only state kept between calls is the static NumberFormatInfo that GetKurSatis replaces on
 * each call.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Globalization;
using System.Xml;
using System.Configuration;

namespace WSMelnoroTicketImport
{
    /// <summary>
    /// Summary description for WSMelnoroTicketImport
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class MelnoroTicketImport : System.Web.Services.WebService
    {
        /// <summary>
        /// Fallback returned by myConnString when the BILET entry is missing or empty. Being
        /// private in a non-partial class and set only by its initialiser, it always holds the
        /// empty string, which is then what each new ClassDAL receives.
        /// </summary>
        private string _myConnString = "";

        /// <summary>
        /// Evaluated afresh every time it is read; no value is cached in this class. Every method
        /// passes it straight into a new ClassDAL, so each call resolves the connection string on
        /// its own.
        /// </summary>
        public string myConnString
        {
            get
            {
                // The BILET entry is looked up three times. ToString on a ConnectionStringSettings
                // yields its ConnectionString, so the configured value is returned only when the
                // entry exists and its connection string is non-empty; a missing entry and an
                // entry with an empty string both fall through to _myConnString.
                if (ConfigurationManager.ConnectionStrings["BILET"] != null && !string.IsNullOrEmpty(ConfigurationManager.ConnectionStrings["BILET"].ToString()))
                    return ConfigurationManager.ConnectionStrings["BILET"].ToString();
                else
                    return _myConnString;
            }
        }

        /// <summary>
        /// Ensures a rate for the given date and currency code is stored. It reads the stored rate
        /// first and fetches from the remote feed only when that read yields 0. A fetched value is
        /// written only when it is positive, so a failed fetch (which GetKurSatis reports as 0)
        /// writes nothing, and a later call with the same arguments tries the feed again. It is
        /// public but not a [WebMethod], so SOAP clients cannot reach it, and it returns nothing.
        /// </summary>
        public void KurKontrol(DateTime Tarih, string ParaBirimi)
        {
            // GetDBKur gives 0 both when SP_GetCariKur leaves @Tutar as DBNull and when it writes
            // an actual 0, so both cases lead to a fetch. Exceptions from the database call are
            // not caught here and propagate to the caller.
            double ret = GetDBKur(Tarih, ParaBirimi);

            // An exact == test on a double is dependable here because the no-rate case comes from
            // the literal 0 that GetDBKur starts with, not from arithmetic.
            if (ret == 0)
            {
                // GetKurSatis catches its own failures and returns 0 for them, so this line does
                // not throw for a network or XML problem.
                ret = GetKurSatis(Tarih, ParaBirimi);

                // Example: if the feed yields 30.5 the value 30.5 is stored; if the download,
                // lookup or parse fails the result is 0 and the write is skipped; a negative value
                // would also be skipped.
                if (ret > 0)
                {
                    SetDBKur(Tarih, ParaBirimi, ret);
                }
            }
        }

        private double GetDBKur(DateTime Tarih, string ParaBirimi)
        {
            // Starts at 0 so that a DBNull output returns 0, the value KurKontrol treats as "no
            // stored rate".
            double ret = 0;
            // A fresh ClassDAL for this one call. The finally block disposes it whether or not the
            // procedure call throws; an exception still propagates to KurKontrol after the
            // dispose.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // @Tarih and @ParaBirimi are inputs and @Tutar is the only output; the 0 given to
                // @Tutar is just a placeholder for the value the procedure fills in.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@Tarih", SqlDbType.DateTime, 0, ParameterDirection.Input,Tarih),
                    objDAL.SetParameter("@ParaBirimi", SqlDbType.VarChar, 3, ParameterDirection.Input,ParaBirimi),
                    objDAL.SetParameter("@Tutar", SqlDbType.Money, 0, ParameterDirection.Output,0)
                };

                // The returned collection is where output values are read after the call. Outputs
                // are looked up by name below, so renaming a parameter in the array above means
                // renaming it in the indexer too.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("SP_GetCariKur", Paramlar);

                if (oParams1["@Tutar"].Value != System.DBNull.Value)
                {
                    ret = Convert.ToDouble(oParams1["@Tutar"].Value);
                }
            }
            finally
            {
                objDAL.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Writes a rate through SP_SetCariKur, passing date, currency code and amount, all as
        /// inputs. Nothing is read back and the returned collection is unused. In this class it is
        /// called only from KurKontrol, and only with a positive rate.
        /// </summary>
        private void SetDBKur(DateTime Tarih, string ParaBirimi, double Tutar)
        {
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Uses the same parameter names and types as the read in GetDBKur, but here @Tutar
                // is an input carrying the rate as SQL money.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@Tarih", SqlDbType.DateTime, 0, ParameterDirection.Input,Tarih),
                    objDAL.SetParameter("@ParaBirimi", SqlDbType.VarChar, 3, ParameterDirection.Input,ParaBirimi),
                    objDAL.SetParameter("@Tutar", SqlDbType.Money, 0, ParameterDirection.Input,Tutar)
                };

                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("SP_SetCariKur", Paramlar);
            }
            finally
            {
                // Disposed on every path, including when ExecSProcRets throws; that exception then
                // propagates to KurKontrol.
                objDAL.Dispose();
            }
        }

        /// <summary>
        /// Static, so one instance is shared by every object of this class. GetKurSatis replaces it
        /// with a fresh clone at the start of each call and uses it only for that call's parse; it
        /// starts as null until the first call.
        /// </summary>
        private static NumberFormatInfo ni = null;
        /// <summary>
        /// Downloads the published rate list for a date, finds the Currency element whose Kod
        /// attribute equals ParaBirimi, and parses the text of its ForexSelling child as a double.
        /// Any exception inside the try, whether from the download, XML load, a missing node or a
        /// badly formed number, is caught and the method then returns 0. Callers therefore test for
        /// a positive result rather than catching errors. It is public but not a [WebMethod], so it
        /// is not part of the SOAP contract.
        /// </summary>
        public double GetKurSatis(DateTime Tarih, string ParaBirimi)
        {
            // 0 is also the value returned after any caught exception, since no assignment below
            // completes in that case.
            double Sonuc = 0;

            try
            {
                // InstalledUICulture is the culture the operating system was installed with, not
                // that of the current request or thread, so the parse below does not change with
                // per-request culture settings.
                CultureInfo ci = CultureInfo.InstalledUICulture;
                // The number format is cloned so that changing its separator below touches only
                // this copy and leaves the culture's own format object unchanged.
                ni = (NumberFormatInfo)ci.NumberFormat.Clone();
                // Forces "." as the decimal separator. Example: feed text 30.1234 parses as thirty
                // point one two three four even on a system whose culture uses a comma as the
                // decimal separator. The group separator is left as the culture defines it.
                ni.NumberDecimalSeparator = ".";

                // Chooses between the dated file and the today file by calendar day. The format
                // holds year, abbreviated month name and day but no time, so a Tarih from this
                // morning and DateTime.Now this afternoon give the same string and take the today
                // branch. Both sides are formatted with the same current culture, so the month
                // names match. DateTime.Now is the server's local clock.
                if (Tarih.ToString("yyyyMMMdd") != DateTime.Now.ToString("yyyyMMMdd"))
                {

                    // The dated location is built from two formats of the same Tarih: a six-digit
                    // folder of four year digits then two month digits, and an eight-digit file
                    // name of day, month and year followed by .xml. Both use zero-padded two-digit
                    // day and month, so single-digit months and days still give fixed-length
                    // segments.
                    XmlTextReader reader = new XmlTextReader("http://www.tcmb.gov.tr/kurlar/" + Tarih.ToString("yyyyMM") + "/" + Tarih.ToString("ddMMyyyy") + ".xml");
                    // With XmlResolver set to null the reader does not fetch external resources,
                    // such as a DTD, that the downloaded document might reference.
                    reader.XmlResolver = null;

                    XmlDocument doc = new XmlDocument();
                    // Load reads the whole response into the DOM, after which the reader is no
                    // longer needed and is closed on the next line.
                    doc.Load(reader);
                    reader.Close();

                    // Selects the ForexSelling child of the Currency element whose Kod attribute
                    // equals ParaBirimi. For example, a ParaBirimi of USD gives the filter [@Kod
                    // ='USD']. XPath string comparison is case-sensitive, so the code must match
                    // the attribute text exactly.
                    XmlNodeList nodes = doc.SelectNodes("/Tarih_Date/Currency[@Kod ='" + ParaBirimi + "']/ForexSelling");

                    // Only the first match is used. If no Currency matches, Item(0) returns null
                    // and reading InnerXml throws; an empty or non-numeric ForexSelling makes
                    // Parse throw. Either way the catch leaves Sonuc at 0.
                    Sonuc = double.Parse(nodes.Item(0).InnerXml.ToString(), ni);
                }
                else
                {
                    // For the current day a fixed today file is read instead of the dated path.
                    // Apart from this location, the steps mirror the dated branch: resolver off,
                    // full load, same XPath, same parse.
                    XmlTextReader reader = new XmlTextReader("http://www.tcmb.gov.tr/kurlar/today.xml");
                    reader.XmlResolver = null;

                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    reader.Close();

                    XmlNodeList nodes = doc.SelectNodes("/Tarih_Date/Currency[@Kod ='" + ParaBirimi + "']/ForexSelling");

                    // Parsed with the same cloned format as the dated branch, so the "." rule
                    // applies to both.
                    Sonuc = double.Parse(nodes.Item(0).InnerXml.ToString(), ni);
                }
            }
            catch
            {
            }

            // 0 here means no rate was obtained. A feed value that genuinely parsed to 0 would
            // look the same and, in KurKontrol, would also not be stored.
            return Sonuc;
        }

        /// <summary>
        /// Sends a subset of the ticket fields to Sp_Log_Ticket_Import and reads nothing back. It
        /// is not a [WebMethod], so SOAP clients cannot reach it. Compared with TicketImport it
        /// carries no flight_line, passenger ids, rate, vq_price, other service or reserve prices,
        /// installment, reservation, analysis or payment fields.
        /// </summary>
        public void LogTicketImport(
                     string UserName,
                     string Password,
                     string Users,
                     string ticket_number,
                     string form_no,
                     string airline_code,
                     string customer_code,
                     String passenger_name,
                     DateTime sales_date,
                     String destination1,
                     String destination2,
                     String destination3,
                     String destination4,
                     String destination5,
                     String class1,
                     String class2,
                     String class3,
                     String class4,
                     String type,
                     DateTime flight_date,
                     String flight_airline_code,
                     String flight_number,
                     DateTime flight_return_date,
                     String flight_return_airline_code,
                     String flight_return_number,
                     DateTime due_date,
                     String pnr_no,
                     double commission,
                     String currency,
                     double total_price,
                     double ticket_price,
                     double pta_ticket,
                     double tax_price,
                     double service_price,
                     double discounts_price,
                     String sales_type,
                     String pos_code,
                     String cc_number
                                     )
        {
            // One ClassDAL for this single procedure call, disposed in the finally block below.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // pta_ticket is sent under the name @pta_price. Stored procedure parameters are
                // matched by the name given here, not by the C# argument name, so the string is
                // what must agree with the procedure. Commission goes as Float while the price
                // fields go as Money.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@users", SqlDbType.NVarChar, 50, ParameterDirection.Input,Users),
                    objDAL.SetParameter("@ticket_number", SqlDbType.NVarChar, 10, ParameterDirection.Input,ticket_number),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,form_no),
                    objDAL.SetParameter("@airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,airline_code),
                    objDAL.SetParameter("@customer_code", SqlDbType.VarChar, 50, ParameterDirection.Input,customer_code),
                    objDAL.SetParameter("@passenger_name", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_name),
                    objDAL.SetParameter("@sales_date", SqlDbType.DateTime, 0, ParameterDirection.Input,sales_date),
                    objDAL.SetParameter("@destination1", SqlDbType.VarChar, 3, ParameterDirection.Input,destination1),
                    objDAL.SetParameter("@destination2", SqlDbType.VarChar, 3, ParameterDirection.Input,destination2),
                    objDAL.SetParameter("@destination3", SqlDbType.VarChar, 3, ParameterDirection.Input,destination3),
                    objDAL.SetParameter("@destination4", SqlDbType.VarChar, 3, ParameterDirection.Input,destination4),
                    objDAL.SetParameter("@destination5", SqlDbType.VarChar, 3, ParameterDirection.Input,destination5),
                    objDAL.SetParameter("@class1", SqlDbType.VarChar, 1, ParameterDirection.Input,class1),
                    objDAL.SetParameter("@class2", SqlDbType.VarChar, 1, ParameterDirection.Input,class2),
                    objDAL.SetParameter("@class3", SqlDbType.VarChar, 1, ParameterDirection.Input,class3),
                    objDAL.SetParameter("@class4", SqlDbType.VarChar, 1, ParameterDirection.Input,class4),
                    objDAL.SetParameter("@type", SqlDbType.VarChar, 3, ParameterDirection.Input,type),
                    objDAL.SetParameter("@flight_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_date),
                    objDAL.SetParameter("@flight_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_airline_code),
                    objDAL.SetParameter("@flight_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_number),
                    objDAL.SetParameter("@flight_return_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_return_date),
                    objDAL.SetParameter("@flight_return_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_return_airline_code),
                    objDAL.SetParameter("@flight_return_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_return_number),
                    objDAL.SetParameter("@due_date", SqlDbType.DateTime, 0, ParameterDirection.Input,due_date),
                    objDAL.SetParameter("@pnr_no", SqlDbType.VarChar, 15, ParameterDirection.Input,pnr_no),
                    objDAL.SetParameter("@commission", SqlDbType.Float, 0, ParameterDirection.Input,commission),
                    objDAL.SetParameter("@currency", SqlDbType.VarChar, 3, ParameterDirection.Input,currency),
                    objDAL.SetParameter("@total_price", SqlDbType.Money, 0, ParameterDirection.Input,total_price),
                    objDAL.SetParameter("@ticket_price", SqlDbType.Money, 0, ParameterDirection.Input,ticket_price),
                    objDAL.SetParameter("@pta_price", SqlDbType.Money, 0, ParameterDirection.Input,pta_ticket),
                    objDAL.SetParameter("@tax_price", SqlDbType.Money, 0, ParameterDirection.Input,tax_price),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,service_price),
                    objDAL.SetParameter("@discounts_price", SqlDbType.Money, 0, ParameterDirection.Input,discounts_price),
                    objDAL.SetParameter("@sales_type", SqlDbType.VarChar, 2, ParameterDirection.Input,sales_type),
                    objDAL.SetParameter("@pos_code", SqlDbType.VarChar, 4, ParameterDirection.Input,pos_code),
                    objDAL.SetParameter("@cc_number", SqlDbType.VarChar, 16, ParameterDirection.Input,cc_number)
                };

                // No output parameter is declared, so the returned collection holds nothing to
                // read. A failure surfaces as an exception after the ClassDAL is disposed.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Log_Ticket_Import", Paramlar);
            }
            finally
            {
                objDAL.Dispose();
            }
        }

        [WebMethod]
        public int TicketUpdate(
            string UserName,
            string Password,
            string Users,
            string ticket_number,
            string form_no,
            string airline_code,
            string flight_line,
            string customer_code,
            String passenger_name,
            String passenger_id,
            String passenger_id2,
            DateTime sales_date,
            String destination1,
            String destination2,
            String destination3,
            String destination4,
            String destination5,
            String class1,
            String class2,
            String class3,
            String class4,
            String type,
            DateTime flight_date,
            String flight_airline_code,
            String flight_number,
            DateTime flight_return_date,
            String flight_return_airline_code,
            String flight_return_number,
            DateTime due_date,
            String pnr_no,
            double commission,
            String currency,
            double rate,
            double total_price,
            double ticket_price,
            double pta_ticket,
            double tax_price,
            double vq_price,
            double service_price,
            double other_service_price,
            double reserve_price,
            double discounts_price,
            String sales_type,
            String pos_code,
            int installmentnumber,
            int slipnumber,
            String cc_number,
            String rez_id,
            String sip_id,
            String campaign_code,
            String salesuser,
            String classtype,
            String analysiscode,
            double analysisprice,
            String analysiscode2,
            double analysisprice2,
            String salescenter,
            string direction,
            int companycode,
            string service_pos_code,
            double service_pos_price,

            string ex_airline_code,
            string ex_ticket_number,
            string billconfirm,
            string reference,
            string reservation_person,
            int ea_sendtype,
            int ea_salestype,
            int ea_webaddresses,
            int ea_paymenttype,
            int ea_paymentexplain,
            int ea_paymenttool,
            DateTime ea_paymentdate,
            int crs,
            string departmentcode,
            string sectioncode,
            int templeteid,
            int profiledataid,
            int connection,
            double penalty_price
            )
        {
            // Keeps 0 unless the procedure sets @Return, so a caller cannot tell a DBNull output
            // from an explicit 0.
            int Tutar = 0;

            // A new ClassDAL per request; nothing is shared with other web method calls.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Each entry gives a Sp_Ticket_Update parameter name, SQL type, size, direction
                // and value. Fixed-size types such as DateTime, Money, Int and Float are given
                // size 0, while strings carry a width, for example 10 for @ticket_number, 3 for
                // each destination and 1 for each class letter. passenger_id and passenger_id2 are
                // sent as @passenger_Id and @passenger_Id2, and pta_ticket as @pta_price.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@users", SqlDbType.NVarChar, 50, ParameterDirection.Input,Users),
                    objDAL.SetParameter("@ticket_number", SqlDbType.NVarChar, 10, ParameterDirection.Input,ticket_number),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,form_no),
                    objDAL.SetParameter("@airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,airline_code),
                    objDAL.SetParameter("@flight_line", SqlDbType.VarChar, 1, ParameterDirection.Input,flight_line),
                    objDAL.SetParameter("@customer_code", SqlDbType.VarChar, 50, ParameterDirection.Input,customer_code),
                    objDAL.SetParameter("@passenger_name", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_name),
                    objDAL.SetParameter("@passenger_Id", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_id),
                    objDAL.SetParameter("@passenger_Id2", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_id2),
                    objDAL.SetParameter("@sales_date", SqlDbType.DateTime, 0, ParameterDirection.Input,sales_date),
                    objDAL.SetParameter("@destination1", SqlDbType.VarChar, 3, ParameterDirection.Input,destination1),
                    objDAL.SetParameter("@destination2", SqlDbType.VarChar, 3, ParameterDirection.Input,destination2),
                    objDAL.SetParameter("@destination3", SqlDbType.VarChar, 3, ParameterDirection.Input,destination3),
                    objDAL.SetParameter("@destination4", SqlDbType.VarChar, 3, ParameterDirection.Input,destination4),
                    objDAL.SetParameter("@destination5", SqlDbType.VarChar, 3, ParameterDirection.Input,destination5),
                    objDAL.SetParameter("@class1", SqlDbType.VarChar, 1, ParameterDirection.Input,class1),
                    objDAL.SetParameter("@class2", SqlDbType.VarChar, 1, ParameterDirection.Input,class2),
                    objDAL.SetParameter("@class3", SqlDbType.VarChar, 1, ParameterDirection.Input,class3),
                    objDAL.SetParameter("@class4", SqlDbType.VarChar, 1, ParameterDirection.Input,class4),
                    objDAL.SetParameter("@type", SqlDbType.VarChar, 3, ParameterDirection.Input,type),
                    objDAL.SetParameter("@flight_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_date),
                    objDAL.SetParameter("@flight_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_airline_code),
                    objDAL.SetParameter("@flight_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_number),
                    objDAL.SetParameter("@flight_return_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_return_date),
                    objDAL.SetParameter("@flight_return_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_return_airline_code),
                    objDAL.SetParameter("@flight_return_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_return_number),
                    objDAL.SetParameter("@due_date", SqlDbType.DateTime, 0, ParameterDirection.Input,due_date),
                    objDAL.SetParameter("@pnr_no", SqlDbType.VarChar, 15, ParameterDirection.Input,pnr_no),
                    objDAL.SetParameter("@commission", SqlDbType.Float, 0, ParameterDirection.Input,commission),
                    objDAL.SetParameter("@currency", SqlDbType.VarChar, 3, ParameterDirection.Input,currency),
                    objDAL.SetParameter("@rate", SqlDbType.Money, 0, ParameterDirection.Input,rate),
                    objDAL.SetParameter("@total_price", SqlDbType.Money, 0, ParameterDirection.Input,total_price),
                    objDAL.SetParameter("@ticket_price", SqlDbType.Money, 0, ParameterDirection.Input,ticket_price),
                    objDAL.SetParameter("@pta_price", SqlDbType.Money, 0, ParameterDirection.Input,pta_ticket),
                    objDAL.SetParameter("@tax_price", SqlDbType.Money, 0, ParameterDirection.Input,tax_price),
                    objDAL.SetParameter("@vq_price", SqlDbType.Money, 0, ParameterDirection.Input,vq_price),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,service_price),
                    objDAL.SetParameter("@other_service_price", SqlDbType.Money, 0, ParameterDirection.Input,other_service_price),
                    objDAL.SetParameter("@reserve_price", SqlDbType.Money, 0, ParameterDirection.Input,reserve_price),
                    objDAL.SetParameter("@discounts_price", SqlDbType.Money, 0, ParameterDirection.Input,discounts_price),
                    objDAL.SetParameter("@sales_type", SqlDbType.VarChar, 2, ParameterDirection.Input,sales_type),
                    objDAL.SetParameter("@pos_code", SqlDbType.VarChar, 4, ParameterDirection.Input,pos_code),
                    objDAL.SetParameter("@installmentnumber", SqlDbType.Int, 0, ParameterDirection.Input,installmentnumber),
                    objDAL.SetParameter("@slipnumber", SqlDbType.Int, 0, ParameterDirection.Input,slipnumber),
                    objDAL.SetParameter("@service_pos_code", SqlDbType.VarChar, 4, ParameterDirection.Input,service_pos_code),
                    objDAL.SetParameter("@service_pos_price", SqlDbType.Money, 0, ParameterDirection.Input,service_pos_price),
                    objDAL.SetParameter("@cc_number", SqlDbType.VarChar, 16, ParameterDirection.Input,cc_number),
                    objDAL.SetParameter("@rez_id", SqlDbType.VarChar, 50, ParameterDirection.Input,rez_id),
                    objDAL.SetParameter("@sip_id", SqlDbType.VarChar, 50, ParameterDirection.Input,sip_id),
                    objDAL.SetParameter("@campaign_code", SqlDbType.VarChar, 25, ParameterDirection.Input,campaign_code),
                    objDAL.SetParameter("@salesuser", SqlDbType.VarChar, 3, ParameterDirection.Input,salesuser),
                    objDAL.SetParameter("@classtype", SqlDbType.VarChar, 3, ParameterDirection.Input,classtype),
                    objDAL.SetParameter("@analysiscode", SqlDbType.VarChar, 3, ParameterDirection.Input,analysiscode),
                    objDAL.SetParameter("@analysisprice", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice),
                    objDAL.SetParameter("@analysiscode2", SqlDbType.VarChar, 3, ParameterDirection.Input,analysiscode2),
                    objDAL.SetParameter("@analysisprice2", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice2),
                    objDAL.SetParameter("@salescenter", SqlDbType.VarChar, 50, ParameterDirection.Input,salescenter),
                    objDAL.SetParameter("@direction", SqlDbType.VarChar, 1, ParameterDirection.Input,direction),
                    objDAL.SetParameter("@companycode", SqlDbType.VarChar, 2, ParameterDirection.Input,companycode),

                    objDAL.SetParameter("@ex_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,ex_airline_code),
                    objDAL.SetParameter("@ex_ticket_number", SqlDbType.VarChar, 10, ParameterDirection.Input,ex_ticket_number),
                    objDAL.SetParameter("@billconfirm", SqlDbType.VarChar, 1, ParameterDirection.Input,billconfirm),
                    objDAL.SetParameter("@reference", SqlDbType.VarChar, 50, ParameterDirection.Input,reference),
                    objDAL.SetParameter("@reservation_person", SqlDbType.VarChar, 50, ParameterDirection.Input,reservation_person),
                    objDAL.SetParameter("@ea_sendtype", SqlDbType.Int, 0, ParameterDirection.Input,ea_sendtype),
                    objDAL.SetParameter("@ea_salestype", SqlDbType.Int, 0, ParameterDirection.Input,ea_salestype),
                    objDAL.SetParameter("@ea_webaddresses", SqlDbType.Int, 0, ParameterDirection.Input,ea_webaddresses),
                    objDAL.SetParameter("@ea_paymenttype", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttype),
                    objDAL.SetParameter("@ea_paymentexplain", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymentexplain),
                    objDAL.SetParameter("@ea_paymenttool", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttool),
                    objDAL.SetParameter("@ea_paymentdate", SqlDbType.DateTime, 0, ParameterDirection.Input,ea_paymentdate),

                    objDAL.SetParameter("@crs", SqlDbType.Int, 0, ParameterDirection.Input,crs),
                    objDAL.SetParameter("@departmentcode", SqlDbType.VarChar, 10, ParameterDirection.Input,departmentcode),
                    objDAL.SetParameter("@sectioncode", SqlDbType.VarChar, 50, ParameterDirection.Input,sectioncode),
                    objDAL.SetParameter("@templeteid", SqlDbType.Int, 0, ParameterDirection.Input,templeteid),
                    objDAL.SetParameter("@profiledataid", SqlDbType.Int, 0, ParameterDirection.Input,profiledataid),
                    objDAL.SetParameter("@connection", SqlDbType.Int, 0, ParameterDirection.Input,connection),
                    objDAL.SetParameter("@penalty_price", SqlDbType.Money, 0, ParameterDirection.Input,penalty_price),

                    objDAL.SetParameter("@Return", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // The parameter collection returned here is where @Return is read from once the
                // procedure has run.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Update", Paramlar);

                // The indexer uses the same "@Return" spelling as the declaration above.
                if (oParams1["@Return"].Value != System.DBNull.Value)
                {
                    // Convert.ToInt32 turns the Int output into the method's result.
                    Tutar = Convert.ToInt32(oParams1["@Return"].Value);
                }
            }
            finally
            {
                // Runs whether the call succeeds or throws; on a throw the exception reaches the
                // SOAP runtime after this dispose.
                objDAL.Dispose();
            }

            // Either the procedure's @Return value or 0.
            return Tutar;
        }

        [WebMethod]
        public int TicketImport(
            string UserName,
            string Password,
            string Users,
            string ticket_number,
            string form_no,
            string airline_code,
            string flight_line,
            string customer_code,
            String passenger_name,
            String passenger_id,
            String passenger_id2,
            DateTime sales_date,
            String destination1,
            String destination2,
            String destination3,
            String destination4,
            String destination5,
            String class1,
            String class2,
            String class3,
            String class4,
            String type,
            DateTime flight_date,
            String flight_airline_code,
            String flight_number,
            DateTime flight_return_date,
            String flight_return_airline_code,
            String flight_return_number,
            DateTime due_date,
            String pnr_no,
            double commission,
            String currency,
            double rate,
            double total_price,
            double ticket_price,
            double pta_ticket,
            double tax_price,
            double vq_price,
            double service_price,
            double other_service_price,
            double reserve_price,
            double discounts_price,
            String sales_type,
            String pos_code,
            int installmentnumber,
            int slipnumber,
            String cc_number,
            String rez_id,
            String sip_id,
            String campaign_code,
            String salesuser,
            String classtype,
            String analysiscode,
            double analysisprice,
            String analysiscode2,
            double analysisprice2,
            String salescenter,
            string direction,
            int companycode,
            string service_pos_code,
            double service_pos_price,

            string ex_airline_code,
            string ex_ticket_number,
            string billconfirm,
            string reference,
            string reservation_person,
            int ea_sendtype,
            int ea_salestype,
            int ea_webaddresses,
            int ea_paymenttype,
            int ea_paymentexplain,
            int ea_paymenttool,
            DateTime ea_paymentdate,
            string agentcode,
            double buyingprice,
            string receiptnumber,
            int autobill,
            string reservation_person_recipient,
            string pincode,
            string ticket_explanation1,
            string ticket_explanation2,
            string ticket_explanation3,
            string ticket_explanation4,
            string ticket_explanation5,
            string ticket_explanation6,
            string ticket_explanation7,
            int crs,
            string departmentcode,
            string sectioncode,
            int templeteid,
            int profiledataid,
            int connection,
            double penalty_price
            )
        {
            // Stays 0 unless the procedure writes a non-null @Return.
            int Tutar = 0;

            // Created per request and disposed in the finally block below.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Same names, types and widths as TicketUpdate for the shared fields. The added
                // entries are agentcode at width 5, buyingprice sent as @buying_price (Money),
                // receiptnumber at 50, autobill as Int, reservation_person_recipient at 50,
                // pincode at 15 and the seven explanation lines at 50 each. @Return remains the
                // only output.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@users", SqlDbType.NVarChar, 50, ParameterDirection.Input,Users),
                    objDAL.SetParameter("@ticket_number", SqlDbType.NVarChar, 10, ParameterDirection.Input,ticket_number),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,form_no),
                    objDAL.SetParameter("@airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,airline_code),
                    objDAL.SetParameter("@flight_line", SqlDbType.VarChar, 1, ParameterDirection.Input,flight_line),
                    objDAL.SetParameter("@customer_code", SqlDbType.VarChar, 50, ParameterDirection.Input,customer_code),
                    objDAL.SetParameter("@passenger_name", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_name),
                    objDAL.SetParameter("@passenger_Id", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_id),
                    objDAL.SetParameter("@passenger_Id2", SqlDbType.VarChar, 100, ParameterDirection.Input,passenger_id2),
                    objDAL.SetParameter("@sales_date", SqlDbType.DateTime, 0, ParameterDirection.Input,sales_date),
                    objDAL.SetParameter("@destination1", SqlDbType.VarChar, 3, ParameterDirection.Input,destination1),
                    objDAL.SetParameter("@destination2", SqlDbType.VarChar, 3, ParameterDirection.Input,destination2),
                    objDAL.SetParameter("@destination3", SqlDbType.VarChar, 3, ParameterDirection.Input,destination3),
                    objDAL.SetParameter("@destination4", SqlDbType.VarChar, 3, ParameterDirection.Input,destination4),
                    objDAL.SetParameter("@destination5", SqlDbType.VarChar, 3, ParameterDirection.Input,destination5),
                    objDAL.SetParameter("@class1", SqlDbType.VarChar, 1, ParameterDirection.Input,class1),
                    objDAL.SetParameter("@class2", SqlDbType.VarChar, 1, ParameterDirection.Input,class2),
                    objDAL.SetParameter("@class3", SqlDbType.VarChar, 1, ParameterDirection.Input,class3),
                    objDAL.SetParameter("@class4", SqlDbType.VarChar, 1, ParameterDirection.Input,class4),
                    objDAL.SetParameter("@type", SqlDbType.VarChar, 3, ParameterDirection.Input,type),
                    objDAL.SetParameter("@flight_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_date),
                    objDAL.SetParameter("@flight_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_airline_code),
                    objDAL.SetParameter("@flight_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_number),
                    objDAL.SetParameter("@flight_return_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_return_date),
                    objDAL.SetParameter("@flight_return_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,flight_return_airline_code),
                    objDAL.SetParameter("@flight_return_number", SqlDbType.VarChar, 4, ParameterDirection.Input,flight_return_number),
                    objDAL.SetParameter("@due_date", SqlDbType.DateTime, 0, ParameterDirection.Input,due_date),
                    objDAL.SetParameter("@pnr_no", SqlDbType.VarChar, 15, ParameterDirection.Input,pnr_no),
                    objDAL.SetParameter("@commission", SqlDbType.Float, 0, ParameterDirection.Input,commission),
                    objDAL.SetParameter("@currency", SqlDbType.VarChar, 3, ParameterDirection.Input,currency),
                    objDAL.SetParameter("@rate", SqlDbType.Money, 0, ParameterDirection.Input,rate),
                    objDAL.SetParameter("@total_price", SqlDbType.Money, 0, ParameterDirection.Input,total_price),
                    objDAL.SetParameter("@ticket_price", SqlDbType.Money, 0, ParameterDirection.Input,ticket_price),
                    objDAL.SetParameter("@pta_price", SqlDbType.Money, 0, ParameterDirection.Input,pta_ticket),
                    objDAL.SetParameter("@tax_price", SqlDbType.Money, 0, ParameterDirection.Input,tax_price),
                    objDAL.SetParameter("@vq_price", SqlDbType.Money, 0, ParameterDirection.Input,vq_price),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,service_price),
                    objDAL.SetParameter("@other_service_price", SqlDbType.Money, 0, ParameterDirection.Input,other_service_price),
                    objDAL.SetParameter("@reserve_price", SqlDbType.Money, 0, ParameterDirection.Input,reserve_price),
                    objDAL.SetParameter("@discounts_price", SqlDbType.Money, 0, ParameterDirection.Input,discounts_price),
                    objDAL.SetParameter("@sales_type", SqlDbType.VarChar, 2, ParameterDirection.Input,sales_type),
                    objDAL.SetParameter("@pos_code", SqlDbType.VarChar, 4, ParameterDirection.Input,pos_code),
                    objDAL.SetParameter("@installmentnumber", SqlDbType.Int, 0, ParameterDirection.Input,installmentnumber),
                    objDAL.SetParameter("@slipnumber", SqlDbType.Int, 0, ParameterDirection.Input,slipnumber),
                    objDAL.SetParameter("@service_pos_code", SqlDbType.VarChar, 4, ParameterDirection.Input,service_pos_code),
                    objDAL.SetParameter("@service_pos_price", SqlDbType.Money, 0, ParameterDirection.Input,service_pos_price),
                    objDAL.SetParameter("@cc_number", SqlDbType.VarChar, 16, ParameterDirection.Input,cc_number),
                    objDAL.SetParameter("@rez_id", SqlDbType.VarChar, 50, ParameterDirection.Input,rez_id),
                    objDAL.SetParameter("@sip_id", SqlDbType.VarChar, 50, ParameterDirection.Input,sip_id),
                    objDAL.SetParameter("@campaign_code", SqlDbType.VarChar, 25, ParameterDirection.Input,campaign_code),
                    objDAL.SetParameter("@salesuser", SqlDbType.VarChar, 3, ParameterDirection.Input,salesuser),
                    objDAL.SetParameter("@classtype", SqlDbType.VarChar, 3, ParameterDirection.Input,classtype),
                    objDAL.SetParameter("@analysiscode", SqlDbType.VarChar, 3, ParameterDirection.Input,analysiscode),
                    objDAL.SetParameter("@analysisprice", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice),
                    objDAL.SetParameter("@analysiscode2", SqlDbType.VarChar, 3, ParameterDirection.Input,analysiscode2),
                    objDAL.SetParameter("@analysisprice2", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice2),
                    objDAL.SetParameter("@salescenter", SqlDbType.VarChar, 50, ParameterDirection.Input,salescenter),
                    objDAL.SetParameter("@direction", SqlDbType.VarChar, 1, ParameterDirection.Input,direction),
                    objDAL.SetParameter("@companycode", SqlDbType.VarChar, 2, ParameterDirection.Input,companycode),

                    objDAL.SetParameter("@ex_airline_code", SqlDbType.VarChar, 3, ParameterDirection.Input,ex_airline_code),
                    objDAL.SetParameter("@ex_ticket_number", SqlDbType.VarChar, 10, ParameterDirection.Input,ex_ticket_number),
                    objDAL.SetParameter("@billconfirm", SqlDbType.VarChar, 1, ParameterDirection.Input,billconfirm),
                    objDAL.SetParameter("@reference", SqlDbType.VarChar, 50, ParameterDirection.Input,reference),
                    objDAL.SetParameter("@reservation_person", SqlDbType.VarChar, 50, ParameterDirection.Input,reservation_person),
                    objDAL.SetParameter("@ea_sendtype", SqlDbType.Int, 0, ParameterDirection.Input,ea_sendtype),
                    objDAL.SetParameter("@ea_salestype", SqlDbType.Int, 0, ParameterDirection.Input,ea_salestype),
                    objDAL.SetParameter("@ea_webaddresses", SqlDbType.Int, 0, ParameterDirection.Input,ea_webaddresses),
                    objDAL.SetParameter("@ea_paymenttype", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttype),
                    objDAL.SetParameter("@ea_paymentexplain", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymentexplain),
                    objDAL.SetParameter("@ea_paymenttool", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttool),
                    objDAL.SetParameter("@ea_paymentdate", SqlDbType.DateTime, 0, ParameterDirection.Input,ea_paymentdate),
                    objDAL.SetParameter("@agentcode", SqlDbType.VarChar, 5, ParameterDirection.Input,agentcode),
                    objDAL.SetParameter("@buying_price", SqlDbType.Money, 0, ParameterDirection.Input,buyingprice),
                    objDAL.SetParameter("@receiptnumber", SqlDbType.VarChar, 50, ParameterDirection.Input,receiptnumber),
                    objDAL.SetParameter("@autobill", SqlDbType.Int, 0, ParameterDirection.Input,autobill),
                    objDAL.SetParameter("@reservation_person_recipient", SqlDbType.VarChar, 50, ParameterDirection.Input,reservation_person_recipient),
                    objDAL.SetParameter("@pincode", SqlDbType.VarChar, 15, ParameterDirection.Input,pincode),

                    objDAL.SetParameter("@ticket_explanation1", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation1),
                    objDAL.SetParameter("@ticket_explanation2", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation2),
                    objDAL.SetParameter("@ticket_explanation3", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation3),
                    objDAL.SetParameter("@ticket_explanation4", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation4),
                    objDAL.SetParameter("@ticket_explanation5", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation5),
                    objDAL.SetParameter("@ticket_explanation6", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation6),
                    objDAL.SetParameter("@ticket_explanation7", SqlDbType.VarChar, 50, ParameterDirection.Input,ticket_explanation7),
                     objDAL.SetParameter("@crs", SqlDbType.Int, 0, ParameterDirection.Input,crs),
                    objDAL.SetParameter("@departmentcode", SqlDbType.VarChar, 10, ParameterDirection.Input,departmentcode),
                    objDAL.SetParameter("@sectioncode", SqlDbType.VarChar, 50, ParameterDirection.Input,sectioncode),
                    objDAL.SetParameter("@templeteid", SqlDbType.Int, 0, ParameterDirection.Input,templeteid),
                    objDAL.SetParameter("@profiledataid", SqlDbType.Int, 0, ParameterDirection.Input,profiledataid),
                    objDAL.SetParameter("@connection", SqlDbType.Int, 0, ParameterDirection.Input,connection),
                    objDAL.SetParameter("@penalty_price", SqlDbType.Money, 0, ParameterDirection.Input,penalty_price),
                    objDAL.SetParameter("@Return", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // Differs from TicketUpdate only in the procedure name and the extra parameters;
                // the output handling below is identical.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Import", Paramlar);

                if (oParams1["@Return"].Value != System.DBNull.Value)
                {
                    // Convert.ToInt32 of the Int output becomes the result sent to the SOAP
                    // caller.
                    Tutar = Convert.ToInt32(oParams1["@Return"].Value);
                }
            }
            finally
            {
                // Disposed on every path, including when the procedure call throws.
                objDAL.Dispose();
            }

            // Either the value written to @Return or the initial 0.
            return Tutar;
        }

        [WebMethod]
        public int FlightImport(int companycode,
                                string ticketnumber,
                                string airline_code,
                                int number,
                                string destination_departure,
                                string destination_arrival,
                                DateTime flight_date,
                                string flight_airlinecode,
                                string flight_number,
                                string flight_time,
                                string flight_class,
                                string transfer,
                                DateTime arrival_date,
                                string arrival_time,
                                string fare_bases,
                                int last_flight)
        {
            // Stays 0 unless @return comes back non-null.
            int Tutar = 0;
            // One ClassDAL per call, disposed in the finally block.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Strings here are declared NVarChar, unlike the VarChar used by the ticket
                // methods, and @ticketnumber is 15 wide rather than 10. Dates and times are split:
                // the DateTime values carry the date while flight_time and arrival_time carry the
                // clock time as text.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@airline_code", SqlDbType.NVarChar, 3, ParameterDirection.Input,airline_code),
                    objDAL.SetParameter("@number", SqlDbType.Int, 0, ParameterDirection.Input,number),
                    objDAL.SetParameter("@destination_departure", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination_departure),
                    objDAL.SetParameter("@destination_arrival", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination_arrival),
                    objDAL.SetParameter("@flight_date", SqlDbType.DateTime, 0, ParameterDirection.Input,flight_date),
                    objDAL.SetParameter("@flight_airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,flight_airlinecode),
                    objDAL.SetParameter("@flight_number", SqlDbType.NVarChar, 4, ParameterDirection.Input,flight_number),
                    objDAL.SetParameter("@flight_time", SqlDbType.NVarChar, 5, ParameterDirection.Input,flight_time),
                    objDAL.SetParameter("@flight_class", SqlDbType.NVarChar, 1, ParameterDirection.Input,flight_class),
                    objDAL.SetParameter("@transfer", SqlDbType.Int, 0, ParameterDirection.Input,transfer),
                    objDAL.SetParameter("@arrival_date", SqlDbType.DateTime, 0, ParameterDirection.Input,arrival_date),
                    objDAL.SetParameter("@arrival_time", SqlDbType.NVarChar, 5, ParameterDirection.Input,arrival_time),
                    objDAL.SetParameter("@fare_bases", SqlDbType.NVarChar, 15, ParameterDirection.Input,fare_bases),
                    objDAL.SetParameter("@last_flight ", SqlDbType.Int, 0, ParameterDirection.Input,last_flight),
                    objDAL.SetParameter("@return", SqlDbType.BigInt, 0, ParameterDirection.Output,0)
                };

                // The collection returned is read for @return below.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("SP_FlightImport", Paramlar);

                // The lookup uses the lowercase "@return" that this method declares.
                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed whether or not SP_FlightImport throws.
                objDAL.Dispose();
            }
            return Tutar;
        }

        [WebMethod]
        public int VoidImport(int companycode, string ticketnumber, string airlinecode, DateTime voiddate)
        {
            // Stays 0 unless the procedure writes @return.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Four inputs and one output; the ticket number is NVarChar of width 15 and the
                // airline code NVarChar of width 3.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,airlinecode),
                    objDAL.SetParameter("@voiddate", SqlDbType.DateTime, 0, ParameterDirection.Input,voiddate),
                    objDAL.SetParameter("@return", SqlDbType.BigInt, 0, ParameterDirection.Output,0)
                };

                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Void_Import", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    // Convert.ToInt32 narrows the BigInt; a value outside the int range throws
                    // OverflowException.
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed on every path, including a throw from Sp_Void_Import.
                objDAL.Dispose();
            }

            return Tutar;
        }

        [WebMethod]
        public int TicketDelete(int companycode, string ticketnumber, String airlinecode)
        {
            // Stays 0 unless the procedure writes @return.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // The same three identifying inputs as VoidImport, without a date, plus the BigInt
                // output.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,airlinecode),
                    objDAL.SetParameter("@return", SqlDbType.BigInt, 0, ParameterDirection.Output,0)
                };

                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Delete", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    // Same narrowing as the other BigInt results; out-of-range values throw
                    // OverflowException.
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed whether or not Sp_Ticket_Delete throws.
                objDAL.Dispose();
            }

            return Tutar;
        }

        [WebMethod]
        public int TicketUpdateSpec(int companycode, string ticketnumber, string formno, string customercode, double service_price, string salescenter,
                                    int ea_sendtype, int ea_salestype, int ea_webaddresses, int ea_paymenttype, int ea_paymentexplain, int ea_paymenttool,
                                    DateTime ea_paymentdate, string analysiscode, double analysisprice)
        {
            // Stays 0 unless @return is written.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Uses the @ticket_number and @form_no spellings of the full ticket methods, but
                // as NVarChar with @ticket_number 15 wide. @analysiscode is 5 wide here, against 3
                // in TicketImport and TicketUpdate.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticket_number", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@customer_code", SqlDbType.NVarChar, 50, ParameterDirection.Input,customercode),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,service_price),
                    objDAL.SetParameter("@salescenter", SqlDbType.NVarChar, 50, ParameterDirection.Input,salescenter),

                    objDAL.SetParameter("@ea_sendtype", SqlDbType.Int, 0, ParameterDirection.Input,ea_sendtype),
                    objDAL.SetParameter("@ea_salestype", SqlDbType.Int, 0, ParameterDirection.Input,ea_salestype),
                    objDAL.SetParameter("@ea_webaddresses", SqlDbType.Int, 0, ParameterDirection.Input,ea_webaddresses),
                    objDAL.SetParameter("@ea_paymenttype", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttype),
                    objDAL.SetParameter("@ea_paymentexplain", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymentexplain),
                    objDAL.SetParameter("@ea_paymenttool", SqlDbType.Int, 0, ParameterDirection.Input,ea_paymenttool),
                    objDAL.SetParameter("@ea_paymentdate", SqlDbType.DateTime, 0, ParameterDirection.Input,ea_paymentdate),

                    objDAL.SetParameter("@analysiscode", SqlDbType.NVarChar, 5, ParameterDirection.Input,analysiscode),
                    objDAL.SetParameter("@analysisprice", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice),

                    objDAL.SetParameter("@return", SqlDbType.BigInt, 0, ParameterDirection.Output,0)
                };

                // Executes the procedure; @return is then read from the returned collection.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Update_Spec", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed on every path.
                objDAL.Dispose();
            }

            return Tutar;
        }

        [WebMethod]
        public int TicketUpdateMini(int companycode, string ticketnumber, string formno, string customercode, double service_price, double reserve_price, double discount_price, string rez_id)
        {
            // Stays 0 unless the procedure writes @return.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // The discount goes as @discount_price here, whereas the full ticket methods use
                // @discounts_price; rez_id is NVarChar 40 here against VarChar 50 in those
                // methods. Each string must match what Sp_Ticket_Update_Mini declares.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticket_number", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@customer_code", SqlDbType.NVarChar, 50, ParameterDirection.Input,customercode),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,service_price),
                    objDAL.SetParameter("@reserve_price", SqlDbType.Money, 0, ParameterDirection.Input,reserve_price),
                    objDAL.SetParameter("@discount_price", SqlDbType.Money, 0, ParameterDirection.Input,discount_price),
                    objDAL.SetParameter("@rez_id", SqlDbType.NVarChar, 40, ParameterDirection.Input,rez_id),
                    objDAL.SetParameter("@return", SqlDbType.BigInt, 0, ParameterDirection.Output,0)
                };

                // Executes the procedure; @return is read from the returned collection below.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Update_Mini", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed whether or not the procedure throws.
                objDAL.Dispose();
            }

            return Tutar;
        }

        [WebMethod]
        public DataSet TicketUpdateControl(int sirketkodu, DateTime tarih1, DateTime tarih2)
        {
            // Left unassigned until GetDataSet returns. If that call throws, the exception leaves
            // the method after the dispose, so the return below is only reached with a value.
            DataSet ds;
            // One ClassDAL per call, disposed in the finally block.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // All three parameters are inputs; this call uses GetDataSet rather than
                // ExecSProcRets because the result is a row set, not output parameters.
                SqlParameter[] Paramlar =
                    {
                        objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,sirketkodu),
                        objDAL.SetParameter("@startdate", SqlDbType.DateTime, 0, ParameterDirection.Input,tarih1),
                        objDAL.SetParameter("@enddate", SqlDbType.DateTime, 0, ParameterDirection.Input,tarih2)
                    };

                // The DataSet is returned as GetDataSet produced it.
                ds = objDAL.GetDataSet("sp_TicketUpdate_Control", Paramlar);
            }
            finally
            {
                // Disposed after the DataSet has been obtained or after a throw.
                objDAL.Dispose();
            }

            return ds;
        }

        [WebMethod]
        public RefundImportOutput RefundImport(int companycode, string ticketnumber, string formno, string flightline, string airlinecode, string customercode, DateTime refunddate, DateTime refundduedate, DateTime refundbilldate, string refundbillnumber, string destination1, string destination2, string destination3,
                                               string destination4, string destination5, string recieptnumber, string paymentstatus, string servicebillnumber, double totalprice, double ticketprice, double vqprice, double taxprice, double serviceprice, double refundserviceprice, double otherserviceprice, double reserveprice,
                                               double discountprice, double debitprice, string analysiscode, double analysisprice, string refunduser, double kaprice, double hyprice)
        {
            // A fresh result object per call; it is only ever filled from the procedure's outputs.
            RefundImportOutput result = new RefundImportOutput();
            result.Return = 0;
            // Both fields are set to 0 explicitly, which is also an int's default, so a DBNull
            // output for either leaves 0 in the SOAP response.
            result.RecordNumber = 0;
            // One ClassDAL per call, disposed in the finally block.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Strings are NVarChar throughout, with recieptnumber sent as @receiptnumber,
                // paymentstatus limited to 1 character, and analysiscode and refunduser limited to
                // 5 each. @return and @recordnumber are the only two outputs.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@formno", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@flightline", SqlDbType.NVarChar, 1, ParameterDirection.Input,flightline),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,airlinecode),
                    objDAL.SetParameter("@customercode", SqlDbType.NVarChar, 50, ParameterDirection.Input,customercode),
                    objDAL.SetParameter("@refunddate", SqlDbType.DateTime, 0, ParameterDirection.Input,refunddate),
                    objDAL.SetParameter("@refund_duedate", SqlDbType.DateTime, 0, ParameterDirection.Input,refundduedate),
                    objDAL.SetParameter("@refund_bill_date", SqlDbType.DateTime, 0, ParameterDirection.Input,refundbilldate),
                    objDAL.SetParameter("@refund_bill_number", SqlDbType.NVarChar, 50, ParameterDirection.Input,refundbillnumber),
                    objDAL.SetParameter("@destination1", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination1),
                    objDAL.SetParameter("@destination2", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination2),
                    objDAL.SetParameter("@destination3", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination3),
                    objDAL.SetParameter("@destination4", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination4),
                    objDAL.SetParameter("@destination5", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination5),
                    objDAL.SetParameter("@receiptnumber", SqlDbType.NVarChar, 50, ParameterDirection.Input,recieptnumber),
                    objDAL.SetParameter("@payment_status", SqlDbType.NVarChar, 1, ParameterDirection.Input,paymentstatus),
                    objDAL.SetParameter("@service_bill_number", SqlDbType.NVarChar, 50, ParameterDirection.Input,servicebillnumber),
                    objDAL.SetParameter("@total_price", SqlDbType.Money, 0, ParameterDirection.Input,totalprice),
                    objDAL.SetParameter("@ticket_price", SqlDbType.Money, 0, ParameterDirection.Input,ticketprice),
                    objDAL.SetParameter("@vq_price", SqlDbType.Money, 0, ParameterDirection.Input,vqprice),
                    objDAL.SetParameter("@tax_price", SqlDbType.Money, 0, ParameterDirection.Input,taxprice),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,serviceprice),
                    objDAL.SetParameter("@refund_service_price", SqlDbType.Money, 0, ParameterDirection.Input,refundserviceprice),
                    objDAL.SetParameter("@other_service_price", SqlDbType.Money, 0, ParameterDirection.Input,otherserviceprice),
                    objDAL.SetParameter("@reserve_price", SqlDbType.Money, 0, ParameterDirection.Input,reserveprice),
                    objDAL.SetParameter("@discount_price", SqlDbType.Money, 0, ParameterDirection.Input,discountprice),
                    objDAL.SetParameter("@debit_price", SqlDbType.Money, 0, ParameterDirection.Input,debitprice),
                    objDAL.SetParameter("@analysiscode", SqlDbType.NVarChar, 5, ParameterDirection.Input,analysiscode),
                    objDAL.SetParameter("@analysis_price", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice),
                    objDAL.SetParameter("@refund_user", SqlDbType.NVarChar, 5, ParameterDirection.Input,refunduser),
                    objDAL.SetParameter("@ka_price", SqlDbType.Money, 0, ParameterDirection.Input,kaprice),
                    objDAL.SetParameter("@hy_price", SqlDbType.Money, 0, ParameterDirection.Input,hyprice),
                    objDAL.SetParameter("@return", SqlDbType.Int, 0, ParameterDirection.Output,0),
                    objDAL.SetParameter("@recordnumber", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // The returned collection holds both outputs after the call.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Refund_Import", Paramlar);

                // Each output is checked for DBNull separately.
                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    result.Return = Convert.ToInt32(oParams1["@return"].Value);
                }

                // Read independently of @return, so RecordNumber can be filled while Return stays
                // 0, and the other way round.
                if (oParams1["@recordnumber"].Value != System.DBNull.Value)
                {
                    result.RecordNumber = Convert.ToInt32(oParams1["@recordnumber"].Value);
                }
            }
            finally
            {
                // Disposed whether or not Sp_Refund_Import throws.
                objDAL.Dispose();
            }

            // Carries the two values, each either written by the procedure or left at 0.
            return result;
        }

        [WebMethod]
        public int RefundDelete(int SirketKodu, string BiletNo, int IadeSiraNo, int FormNo)
        {
            // Stays 0 unless the procedure writes @return.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,SirketKodu),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,BiletNo),
                    objDAL.SetParameter("@recordnumber", SqlDbType.Int, 3, ParameterDirection.Input,IadeSiraNo),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,FormNo),
                    objDAL.SetParameter("@return", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // Executes the procedure; @return is read from the returned collection below.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Refund_Delete", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    // The Int output converts to int directly.
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed on every path.
                objDAL.Dispose();
            }

            return Tutar;
        }

        /// <summary>
        /// SOAP operation that changes a refund through Sp_Refund_Update. It takes the same fields
        /// as RefundImport plus exrecordnumber, placed after airlinecode, and returns both outputs
        /// in a RefundImportOutput, each 0 when DBNull.
        /// </summary>
        [WebMethod]
        public RefundImportOutput RefundUpdate(int companycode, string ticketnumber, string formno, string flightline, string airlinecode, int exrecordnumber, string customercode, DateTime refunddate, DateTime refundduedate,
                                            DateTime refundbilldate, string refundbillnumber, string destination1, string destination2, string destination3, string destination4, string destination5, string recieptnumber, string paymentstatus,
                                            string servicebillnumber, double totalprice, double ticketprice, double vqprice, double taxprice, double serviceprice, double refundserviceprice, double otherserviceprice, double reserveprice, double discountprice, double debitprice,
                                            string analysiscode, double analysisprice, string refunduser, double kaprice, double hyprice)
        {
            // A fresh result per call; both fields start at 0.
            RefundImportOutput result = new RefundImportOutput();
            result.Return = 0;
            result.RecordNumber = 0;
            // One ClassDAL per call, disposed in the finally block.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Identical to the RefundImport array except for the added @exrecordnumber input.
                // @recordnumber remains an output, so the record number is reported back rather
                // than sent in.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@formno", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@flightline", SqlDbType.NVarChar, 1, ParameterDirection.Input,flightline),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,airlinecode),
                    objDAL.SetParameter("@exrecordnumber", SqlDbType.Int, 3, ParameterDirection.Input,exrecordnumber),
                    objDAL.SetParameter("@customercode", SqlDbType.NVarChar, 50, ParameterDirection.Input,customercode),
                    objDAL.SetParameter("@refunddate", SqlDbType.DateTime, 0, ParameterDirection.Input,refunddate),
                    objDAL.SetParameter("@refund_duedate", SqlDbType.DateTime, 0, ParameterDirection.Input,refundduedate),
                    objDAL.SetParameter("@refund_bill_date", SqlDbType.DateTime, 0, ParameterDirection.Input,refundbilldate),
                    objDAL.SetParameter("@refund_bill_number", SqlDbType.NVarChar, 50, ParameterDirection.Input,refundbillnumber),
                    objDAL.SetParameter("@destination1", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination1),
                    objDAL.SetParameter("@destination2", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination2),
                    objDAL.SetParameter("@destination3", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination3),
                    objDAL.SetParameter("@destination4", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination4),
                    objDAL.SetParameter("@destination5", SqlDbType.NVarChar, 3, ParameterDirection.Input,destination5),
                    objDAL.SetParameter("@receiptnumber", SqlDbType.NVarChar, 50, ParameterDirection.Input,recieptnumber),
                    objDAL.SetParameter("@payment_status", SqlDbType.NVarChar, 1, ParameterDirection.Input,paymentstatus),
                    objDAL.SetParameter("@service_bill_number", SqlDbType.NVarChar, 50, ParameterDirection.Input,servicebillnumber),
                    objDAL.SetParameter("@total_price", SqlDbType.Money, 0, ParameterDirection.Input,totalprice),
                    objDAL.SetParameter("@ticket_price", SqlDbType.Money, 0, ParameterDirection.Input,ticketprice),
                    objDAL.SetParameter("@vq_price", SqlDbType.Money, 0, ParameterDirection.Input,vqprice),
                    objDAL.SetParameter("@tax_price", SqlDbType.Money, 0, ParameterDirection.Input,taxprice),
                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,serviceprice),
                    objDAL.SetParameter("@refund_service_price", SqlDbType.Money, 0, ParameterDirection.Input,refundserviceprice),
                    objDAL.SetParameter("@other_service_price", SqlDbType.Money, 0, ParameterDirection.Input,otherserviceprice),
                    objDAL.SetParameter("@reserve_price", SqlDbType.Money, 0, ParameterDirection.Input,reserveprice),
                    objDAL.SetParameter("@discount_price", SqlDbType.Money, 0, ParameterDirection.Input,discountprice),
                    objDAL.SetParameter("@debit_price", SqlDbType.Money, 0, ParameterDirection.Input,debitprice),
                    objDAL.SetParameter("@analysiscode", SqlDbType.NVarChar, 5, ParameterDirection.Input,analysiscode),
                    objDAL.SetParameter("@analysis_price", SqlDbType.Money, 0, ParameterDirection.Input,analysisprice),
                    objDAL.SetParameter("@refund_user", SqlDbType.NVarChar, 5, ParameterDirection.Input,refunduser),
                    objDAL.SetParameter("@ka_price", SqlDbType.Money, 0, ParameterDirection.Input,kaprice),
                    objDAL.SetParameter("@hy_price", SqlDbType.Money, 0, ParameterDirection.Input,hyprice),
                    objDAL.SetParameter("@return", SqlDbType.Int, 0, ParameterDirection.Output,0),
                    objDAL.SetParameter("@recordnumber", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // The returned collection holds @return and @recordnumber after the call.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Refund_Update", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    result.Return = Convert.ToInt32(oParams1["@return"].Value);
                }

                // Checked separately from @return, as in RefundImport.
                if (oParams1["@recordnumber"].Value != System.DBNull.Value)
                {
                    result.RecordNumber = Convert.ToInt32(oParams1["@recordnumber"].Value);
                }
            }
            finally
            {
                // Disposed whether or not Sp_Refund_Update throws.
                objDAL.Dispose();
            }

            return result;
        }

        /// <summary>
        /// SOAP operation that updates only the service-related amounts of a refund through
        /// Sp_Refund_ServicePrice_Update: service price, refund service price, service bill number
        /// and refund user. The refund is identified by company code, ticket number, form number,
        /// airline code and exrecordnumber, and both outputs are returned in a RefundImportOutput.
        /// </summary>
        [WebMethod]
        public RefundImportOutput RefundServicePriceUpdate(int companycode, string ticketnumber, string formno, string airlinecode, int exrecordnumber,
                                                           double serviceprice, double refundserviceprice, string servicebillnumber, string refunduser)
        {
            // A fresh result per call with both fields at 0.
            RefundImportOutput result = new RefundImportOutput();
            result.Return = 0;
            result.RecordNumber = 0;
            // One ClassDAL per call, disposed in the finally block.
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // @refund_user is NVarChar 50 here, against 5 in RefundImport and RefundUpdate, so
                // the same user value is declared with different widths depending on the method.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@formno", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@airlinecode", SqlDbType.NVarChar, 3, ParameterDirection.Input,airlinecode),
                    objDAL.SetParameter("@exrecordnumber", SqlDbType.Int, 3, ParameterDirection.Input,exrecordnumber),

                    objDAL.SetParameter("@service_price", SqlDbType.Money, 0, ParameterDirection.Input,serviceprice),
                    objDAL.SetParameter("@refund_service_price", SqlDbType.Money, 0, ParameterDirection.Input,refundserviceprice),
                    objDAL.SetParameter("@service_bill_number", SqlDbType.NVarChar, 50, ParameterDirection.Input,servicebillnumber),
                    objDAL.SetParameter("@refund_user", SqlDbType.NVarChar, 50, ParameterDirection.Input,refunduser),

                    objDAL.SetParameter("@return", SqlDbType.Int, 0, ParameterDirection.Output,0),
                    objDAL.SetParameter("@recordnumber", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                // The returned collection holds both outputs after execution.
                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Refund_ServicePrice_Update", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    result.Return = Convert.ToInt32(oParams1["@return"].Value);
                }

                // Checked separately from @return.
                if (oParams1["@recordnumber"].Value != System.DBNull.Value)
                {
                    result.RecordNumber = Convert.ToInt32(oParams1["@recordnumber"].Value);
                }
            }
            finally
            {
                // Disposed on every path.
                objDAL.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Return type shared by RefundImport, RefundUpdate and RefundServicePriceUpdate. As a
        /// public nested class with public get/set properties and an implicit parameterless
        /// constructor, the ASMX XML serializer can write both properties into the SOAP response.
        /// </summary>
        public class RefundImportOutput
        {
            public int Return { get; set; }
            public int RecordNumber { get; set; }
        }

        [WebMethod]
        public int TicketUpdateOpen(int companycode, string ticketnumber, string formno, DateTime opendate)
        {
            // Stays 0 unless the procedure writes @return.
            int Tutar = 0;
            ClassDAL objDAL = new ClassDAL(myConnString);

            try
            {
                // Ticket number is NVarChar 15 and the form number NVarChar 3, as in the partial
                // ticket updates; opendate is the only DateTime input.
                SqlParameter[] Paramlar =
                {
                    objDAL.SetParameter("@companycode", SqlDbType.Int, 0, ParameterDirection.Input,companycode),
                    objDAL.SetParameter("@ticketnumber", SqlDbType.NVarChar, 15, ParameterDirection.Input,ticketnumber),
                    objDAL.SetParameter("@form_no", SqlDbType.NVarChar, 3, ParameterDirection.Input,formno),
                    objDAL.SetParameter("@opendate", SqlDbType.DateTime, 0, ParameterDirection.Input,opendate),
                    objDAL.SetParameter("@return", SqlDbType.Int, 0, ParameterDirection.Output,0)
                };

                SqlParameterCollection oParams1 = objDAL.ExecSProcRets("Sp_Ticket_Update_Open", Paramlar);

                if (oParams1["@return"].Value != System.DBNull.Value)
                {
                    // The Int output converts to int directly.
                    Tutar = Convert.ToInt32(oParams1["@return"].Value);
                }
            }
            finally
            {
                // Disposed whether or not Sp_Ticket_Update_Open throws.
                objDAL.Dispose();
            }

            return Tutar;
        }
    }
}
