/*
 * Exercises the ws_mobile web methods end to end by posting form fields over HTTP and parsing the
 * XML replies, with setup and some checks done directly in MariaDB through Sql. Each test object
 * draws a fresh eight-character _id and appends it to MACs, centre codes and user IDs, so tests
 * that share one database can tell their own rows apart. Centre, Device, Reading, TwoDevices and
 * User build the fixtures in that order of dependency. Rows reads DataSet replies and List reads
 * the delimited ListValue replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using MySqlConnector;

namespace Tests
{
    // Calls ws_mobile as its clients do, through nginx, Mono's ASP.NET, the SQL Server stand-in and MariaDB.
    // What no web method creates (centres, users, a device's centre and limits) goes straight into MariaDB.
    public class WsMobileTests
    {
        /// <summary>
        /// The base address ends in a slash, so a relative method name such as "SP_HaccpTH_I" is
        /// appended to ws_mobile.asmx/ instead of replacing it; two minutes allows for the whole
        /// chain behind nginx.
        /// </summary>
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/service/ws_mobile.asmx/"), Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The top-level reply fields that Value reads are in this namespace, while Rows looks up
        /// its row elements by a plain, unqualified name.
        /// </summary>
        static readonly XNamespace Ns = "http://tempuri.org/";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own suffix.
        /// </summary>
        readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Fields come in name, value pairs; an odd count throws on the missing value. The call
        /// blocks on Result, and EnsureSuccessStatusCode turns a failing web method into an
        /// HttpRequestException, which WrongValue-style tests rely on.
        /// </summary>
        static XElement Call(string method, params string[] fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < fields.Length; i += 2) form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            HttpResponseMessage response = Http.PostAsync(method, new FormUrlEncodedContent(form)).Result;
            response.EnsureSuccessStatusCode();
            return XElement.Parse(response.Content.ReadAsStringAsync().Result);
        }

        static string Value(XElement reply, string name)
        {
            // A missing element gives null from Element, so asking for a field the reply lacks
            // throws a NullReferenceException.
            return reply.Element(Ns + name).Value;
        }

        // The rows of a DataSet reply.
        static List<Dictionary<string, string>> Rows(XElement reply)
        {
            // Each row becomes a map from column name to text; a column whose value is NULL has no
            // element, so it is absent from the map rather than empty.
            return reply.Descendants("data").Select(row => row.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value)).ToList();
        }

        // The listData of a ListValue reply: rows joined by '&', fields by '#'.
        static string[][] List(XElement reply)
        {
            // A ListValue reply is only read after its SUCCESS flag is checked to be 1.
            Assert.Equal("1", Value(reply, "SUCCESS"));
            string data = Value(reply, "listData");
            // An empty listData gives no rows, where Split alone would give one row holding one
            // empty field.
            return data == "" ? new string[0][] : data.Split('&').Select(row => row.Split('#')).ToArray();
        }

        static object Sql(string sql, params object[] args)
        {
            using (MySqlConnection connection = new MySqlConnection("Server=/run/mysqld/mysqld.sock;User ID=device;Password=device;Database=device"))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                foreach (object arg in args) command.Parameters.Add(new MySqlParameter { Value = arg });
                // ExecuteScalar gives the first column of the first row, null when there is no row
                // and DBNull for an SQL NULL, which WrongPasswordIsRefused compares against.
                return command.ExecuteScalar();
            }
        }

        // A centre with no devices yet.
        string Centre(string code = null)
        {
            // The default code is unique to the test; a fixed code such as C100000002 is shared,
            // so it is reset below each time.
            code = code ?? "C" + _id;
            // INSERT IGNORE keeps an existing centre with this code instead of failing on the
            // duplicate.
            Sql("INSERT IGNORE INTO centres (CenterCd, CenterNm) VALUES (?, ?)", code, "Centre " + code);
            // Detaches devices that earlier tests left on a shared centre, so lists for it hold
            // only this test's devices.
            Sql("UPDATE HaccpDivce SET CenterCd = NULL WHERE CenterCd = ?", code);
            return code;
        }

        string Device(string name, string centre)
        {
            string mac = name + "-" + _id;
            // Registration goes through the web method, but its reply is not checked here; the
            // centre is then set in SQL, and a null centre leaves CenterCd NULL.
            Call("SP_HaccpDivce_I", "DiviceMac", mac, "DiviceNm", name);
            Sql("UPDATE HaccpDivce SET CenterCd = ? WHERE DiviceMac = ?", centre, mac);
            return mac;
        }

        static void Reading(string mac, string temp, string hume)
        {
            Assert.Equal("1", Value(Call("SP_HaccpTH_I", "DiviceMac", mac, "TempData", temp, "HumeData", hume), "SUCCESS"));
        }

        // Two devices of the centre: Fridge with readings 3.0/40 then 4.0/41, Freezer with -18.0/30.
        string[] TwoDevices(string centre)
        {
            // The expected values in several tests follow from these readings: the Fridge's latest
            // is 4.0/41, its averages 3.5/40.5, and the Freezer has one reading of -18.0/30.
            string fridge = Device("Fridge", centre), freezer = Device("Freezer", centre);
            Reading(fridge, "3.0", "40");
            Reading(fridge, "4.0", "41");
            Reading(freezer, "-18.0", "30");
            return new[] { fridge, freezer };
        }

        void User(string centre)
        {
            // The password 'pw' and image 'face.png' are what the login tests expect back.
            Sql("INSERT INTO users (UserID, AccessPW, CenterCd, UserImg) VALUES (?, 'pw', ?, 'face.png')", "u" + _id, centre);
        }

        static string Day(int days)
        {
            // Local date, so Day(-1) to Day(1) always brackets readings stored just now.
            return DateTime.Now.AddDays(days).ToString("yyyy-MM-dd");
        }

        [Fact]
        public void DeviceReadingIsStored()
        {
            string mac = "TH-" + _id;
            Reading(mac, "3.5", "40");
            Assert.Equal("1", Value(Call("SP_HaccpTH_I2", "DiviceMac", mac, "TempData", "4.5", "HumeData", "41"), "SUCCESS"));
            // SP_HaccpTH_I3 answers with the stored row itself; humidity comes back formatted with
            // one decimal, "42.0" for "42".
            Dictionary<string, string> row = Rows(Call("SP_HaccpTH_I3", "DiviceMac", mac, "TempData", "5.5", "HumeData", "42")).Single();
            Assert.Equal(new[] { mac, "5.5", "42.0" }, new[] { row["DiviceMac"], row["TempData"], row["HumeData"] });
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", row["InsertDT"]);
            // A reading that is not stored is not answered SUCCESS.
            Assert.Throws<HttpRequestException>(() => Call("SP_HaccpTH_I", "DiviceMac", mac, "TempData", "6.5", "HumeData", "dry"));
            // Only the three accepted readings are stored, in the order they were sent.
            Assert.Equal("3.5,4.5,5.5", Sql("SELECT GROUP_CONCAT(TempData ORDER BY THSEQ) FROM HaccpTH WHERE DiviceMac = ?", mac));
        }

        [Fact]
        public void DeviceRegistersAndARegisteredMacIsRenamed()
        {
            string mac = "REG-" + _id;
            Assert.Equal("1", Value(Call("SP_HaccpDivce_I", "DiviceMac", mac, "DiviceNm", "Fridge"), "SUCCESS"));
            Call("SP_HaccpDivce_I", "DiviceMac", mac, "DiviceNm", "Freezer");
            // GROUP_CONCAT over the MAC gives just "Freezer", showing the second registration
            // renamed the one row instead of adding a second.
            Assert.Equal("Freezer", Sql("SELECT GROUP_CONCAT(DiviceNm) FROM HaccpDivce WHERE DiviceMac = ?", mac));
        }

        [Fact]
        public void DeviceListHoldsEveryDevice()
        {
            string centre = Centre();
            string fridge = Device("Fridge", centre), freezer = Device("Freezer", null);
            // Filtering on the _id suffix drops devices of other tests; the order asserted next is
            // the order in which the two were registered.
            List<Dictionary<string, string>> rows = Rows(Call("SP_HaccpDivce_R")).Where(r => r["DiviceMac"].EndsWith(_id)).ToList();
            Assert.Equal(new[] { fridge, freezer }, rows.Select(r => r["DiviceMac"]));
            Assert.Equal(new[] { "Fridge", "Freezer" }, rows.Select(r => r["DiviceNm"]));
            // The Freezer has no centre, so its row lacks CenterCd and GetValueOrDefault gives
            // null.
            Assert.Equal(new[] { centre, null }, rows.Select(r => r.GetValueOrDefault("CenterCd")));
            Assert.Equal(new[] { "0.0", "0.0" }, rows.Select(r => r["TempBojung"]));
        }

        [Fact]
        public void CorrectionIsSetAndAddedToStoredTemperatures()
        {
            string mac = Device("Fridge", null);
            string seq = Sql("SELECT DiviceSEQ FROM HaccpDivce WHERE DiviceMac = ?", mac).ToString();
            Dictionary<string, string> device = Rows(Call("SP_HaccpDivce_U", "DiviceSEQ", seq, "TempBojung", "-1.5")).Single();
            Assert.Equal(new[] { seq, mac, "-1.5" }, new[] { device["DiviceSEQ"], device["DiviceMac"], device["TempBojung"] });
            // The correction is added when a reading is stored: 20.0 + (-1.5) = 18.5.
            Assert.Equal("18.5", Rows(Call("SP_HaccpTH_I3", "DiviceMac", mac, "TempData", "20.0", "HumeData", "50")).Single()["TempData"]);
        }

        [Fact]
        public void DesktopClientLogsIn()
        {
            string centre = Centre();
            User(centre);
            Dictionary<string, string> row = Rows(Call("P_CS_LoginUser", "strUserID", "u" + _id, "strAccessPW", "pw")).Single();
            Assert.Equal(new[] { "u" + _id, centre, "Centre " + centre }, new[] { row["UserID"], row["CenterCd"], row["CenterNm"] });
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            User(Centre());
            XElement member = Call("P_SP_LoginUser", "UserID", "u" + _id, "AccessPW", "PW!", "PushID", "push");
            // A failed mobile login answers SUCCESS 0, a message and an empty CenterCd, and must
            // not save the PushID.
            Assert.Equal(new[] { "0", "ID/PW를 확인하세요", "" }, new[] { Value(member, "SUCCESS"), Value(member, "MSG"), Value(member, "CenterCd") });
            Assert.Empty(Rows(Call("P_CS_LoginUser", "strUserID", "u" + _id, "strAccessPW", "PW!")));
            Assert.Equal(DBNull.Value, Sql("SELECT PushID FROM users WHERE UserID = ?", "u" + _id));
        }

        [Fact]
        public void DesktopClientListsLatestReadingOfEachDevice()
        {
            string centre = Centre();
            string[] macs = TwoDevices(centre);
            string fridge = macs[0], freezer = macs[1];
            List<Dictionary<string, string>> rows = Rows(Call("P_CS_THList", "CenterCd", centre));
            // Only the latest reading per device appears: the Fridge shows 4.0/41.0, not 3.0/40.0.
            Assert.Equal(new[] { "Fridge#" + fridge + "#4.0#41.0", "Freezer#" + freezer + "#-18.0#30.0" },
                rows.Select(r => r["DiviceNM"] + "#" + r["DiviceMac"] + "#" + r["Divicetemp"] + "#" + r["DiviceHume"]));
        }

        [Fact]
        public void DesktopClientListsOneDevicesReadingsOverDays()
        {
            string mac = Device("Fridge", null);
            Reading(mac, "3.0", "40");
            Reading(mac, "5.0", "44");
            List<Dictionary<string, string>> rows = Rows(Call("P_CS_THListSub", "DiviceMac", mac, "fromdt", Day(-1), "todt", Day(1), "strdiv", "D"));
            // With strdiv "D" the two readings of today are averaged into one row: (3.0 + 5.0) / 2
            // = 4.0 and (40 + 44) / 2 = 42.0.
            Assert.Equal(new[] { "4.0#42.0" }, rows.Select(r => r["Divicetemp"] + "#" + r["DiviceHume"]));
        }

        [Fact]
        public void ReadingsAreGroupedByDayHourOrReading()
        {
            string mac = "DIV-" + _id;
            // Readings are inserted with fixed timestamps; the 2026-01-03 one lies after todt and
            // must not appear in any grouping.
            foreach (string reading in new[] { "2026-01-01 10:05:00,2,40", "2026-01-01 10:35:00,4,50", "2026-01-01 11:00:00,6,60", "2026-01-02 09:00:00,8,70", "2026-01-03 00:00:00,99,99" })
            {
                string[] f = reading.Split(',');
                Sql("INSERT INTO HaccpTH (DiviceMac, InsertDT, TempData, HumeData) VALUES (?, ?, ?, ?)", mac, f[0], f[1], f[2]);
            }
            Func<string, IEnumerable<string>> list = div => Rows(Call("P_CS_THListSub", "DiviceMac", mac, "fromdt", "2026-01-01", "todt", "2026-01-02", "strdiv", div))
                .Select(r => r["InsertDT"] + "#" + r["Divicetemp"] + "#" + r["DiviceHume"]);
            // By day, 2026-01-01 averages 2, 4 and 6 to 4.0 and 40, 50 and 60 to 50.0; todt
            // 2026-01-02 includes its 09:00 reading.
            Assert.Equal(new[] { "2026-01-01#4.0#50.0", "2026-01-02#8.0#70.0" }, list("D"));
            // By hour, 10:05 and 10:35 fall in 10:00 and average to 3.0 and 45.0.
            Assert.Equal(new[] { "2026-01-01 10:00#3.0#45.0", "2026-01-01 11:00#6.0#60.0", "2026-01-02 09:00#8.0#70.0" }, list("H"));
            // With "M" each reading is listed on its own with its full timestamp.
            Assert.Equal(new[] { "2026-01-01 10:05:00#2.0#40.0", "2026-01-01 10:35:00#4.0#50.0", "2026-01-01 11:00:00#6.0#60.0", "2026-01-02 09:00:00#8.0#70.0" }, list("M"));
        }

        [Fact]
        public void DesktopClientTotalsEachDevice()
        {
            string centre = Centre();
            string[] macs = TwoDevices(centre);
            string fridge = macs[0], freezer = macs[1];
            List<Dictionary<string, string>> rows = Rows(Call("P_CS_TotalList", "fromdt", Day(-1), "todt", Day(1), "CenterCd", centre));
            // Fridge totals over its two readings: count 2, temperature 3.0 to 4.0 averaging 3.5,
            // humidity 40.0 to 41.0 averaging 40.5.
            Assert.Equal(new[] { "Fridge", fridge, "2", "3.0", "4.0", "3.5", "40.0", "41.0", "40.5" },
                new[] { "DiviceNm", "DiviceMac", "Cnt", "MinTemp", "MaxTemp", "AvgTemp", "MinHume", "MaxHume", "AvgHume" }.Select(c => rows[0][c]));
            Assert.Equal(new[] { freezer, "1", "-18.0" }, new[] { rows[1]["DiviceMac"], rows[1]["Cnt"], rows[1]["AvgTemp"] });
            // A window with no readings still gives a row for the device, with a count of 0.
            Assert.Equal("0", Rows(Call("P_CS_TotalList", "fromdt", Day(1), "todt", Day(2), "CenterCd", centre))[0]["Cnt"]);
        }

        [Fact]
        public void MobileLogsInAndSavesPushId()
        {
            string centre = Centre();
            User(centre);
            XElement member = Call("P_SP_LoginUser", "UserID", "u" + _id, "AccessPW", "pw", "PushID", "push-" + _id);
            Assert.Equal(new[] { "1", centre, "u" + _id, "Centre " + centre, "face.png" },
                new[] { "SUCCESS", "CenterCd", "UserID", "UserNm", "UserImage" }.Select(name => Value(member, name)));
            Assert.Equal("push-" + _id, Sql("SELECT PushID FROM users WHERE UserID = ?", "u" + _id));
        }

        [Fact]
        public void MobileListsLatestReadingOfEachDevice()
        {
            string centre = Centre();
            string[] macs = TwoDevices(centre);
            string fridge = macs[0], freezer = macs[1];
            string[][] list = List(Call("P_SP_THList_R", "CenterCd", centre));
            Assert.Equal(new[] { "Fridge#" + fridge + "#4.0#41.0#0#0", "Freezer#" + freezer + "#-18.0#30.0#0#0" },
                list.Select(f => string.Join("#", f.Take(4).Concat(f.Skip(5)))));
            Assert.All(list, f => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", f[4]));

            // A device of another centre, C100000002, with one reading.
            string other = Device("Cooler", Centre("C100000002"));
            Reading(other, "1.0", "20");
            // This variant lists the C100000002 device even though this test's centre was passed,
            // and none of this centre's own devices.
            Assert.Equal(new[] { other }, List(Call("P_SP_THList_R20191209", "CenterCd", centre)).Select(f => f[1]));
        }

        [Fact]
        public void MobileListsOneDevicesReadingsNewestFirst()
        {
            string mac = Device("Fridge", Centre("C100000002"));
            Reading(mac, "3.0", "40");
            Reading(mac, "4.0", "41");
            // Each pair is a procedure and the CenterCd passed; the second variant lists the
            // device under an unknown centre, the third only under its own.
            foreach (string[] call in new[] { new[] { "P_SP_THListSub_R", "C100000002" }, new[] { "P_SP_THListSub_R20191209", "C-none" }, new[] { "P_SP_THListSub_R20191209_2", "C100000002" } })
            {
                Assert.Equal(new[] { "Fridge#" + mac + "#4.0#41.0", "Fridge#" + mac + "#3.0#40.0" },
                    List(Call(call[0], "CenterCd", call[1], "divicemac", mac)).Select(f => string.Join("#", f.Take(4))));
            }
            Assert.Empty(List(Call("P_SP_THListSub_R20191209_2", "CenterCd", "C-none", "divicemac", mac)));
        }

        [Fact]
        public void ReadingsOutsideTheLimitsAreFlagged()
        {
            string centre = Centre();
            string fridge = Device("Fridge", centre), open = Device("Open", centre);
            Sql("UPDATE HaccpDivce SET TempMin = 0, TempMax = 5, HumeMin = 30, HumeMax = 60 WHERE DiviceMac = ?", fridge);
            // Limits 0 to 5 and 30 to 60; -0.5 and 5.5 break the temperature limits, 29 and 61 the
            // humidity limits, and the last two sit exactly on the bounds.
            foreach (string reading in new[] { "-0.5,45", "5.5,45", "3,29", "3,61", "0,30", "5,60" }) Reading(fridge, reading.Split(',')[0], reading.Split(',')[1]);
            Reading(open, "99", "99");
            // Newest first, so the two bound readings come first with no flag, then the humidity
            // breaks flagged in field 6, then the temperature breaks flagged in field 5; values on
            // a bound are not flagged.
            Assert.Equal(new[] { "0#0", "0#0", "0#1", "0#1", "1#0", "1#0" },
                List(Call("P_SP_THListSub_R", "CenterCd", centre, "divicemac", fridge)).Select(f => f[5] + "#" + f[6]));
            // A device with no limits set gets no flag even at 99/99.
            Assert.Equal(new[] { "0#0" }, List(Call("P_SP_THListSub_R", "CenterCd", centre, "divicemac", open)).Select(f => f[5] + "#" + f[6]));
        }

        [Fact]
        public void CentreC000000020IsListed()
        {
            string centre = Centre("C000000020");
            TwoDevices(centre);
            // Takes no arguments and still lists this fixed centre's devices, each row with
            // exactly four fields.
            string[][] list = List(Call("P_SP_C000000020"));
            Assert.Equal(new[] { "Fridge#4.0#41.0", "Freezer#-18.0#30.0" }, list.Select(f => string.Join("#", f.Take(3))));
            Assert.All(list, f => Assert.Equal(4, f.Length));
        }
    }
}
