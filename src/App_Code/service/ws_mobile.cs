/*
 * Exposes SOAP web methods that pass device readings, device registrations, logins and list
 * queries to SQL stored procedures. Each method builds a new TDBUtil and SqlCommand, adds named
 * parameters, and passes the command, a procedure name and a label string to fnExecuteDataSet. No
 * state is kept between calls, so the methods can be called in any order. The first group returns
 * the procedure's DataSet as is. The SettingValue methods discard it and report success, while the
 * MemberValue and ListValue methods flatten rows of the first result table into string fields.
 */
namespace SyroLin.service
{
    using System.ComponentModel;
    using System.Data;
    using System.Web.Services;
    using SyroLin.Class;
    using SyroLin.table;

    /// <summary>
    /// These attributes are SOAP metadata: the namespace and the WS-I Basic Profile 1.1 binding
    /// shape the generated WSDL, each public WebMethod below becomes its own operation, and
    /// ToolboxItem(false) keeps the class out of the designer toolbox.
    /// </summary>
    [WebService(Namespace="http://tempuri.org/")]
    [WebServiceBinding(ConformsTo=WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class ws_mobile : WebService
    {
        /// <summary>
        /// Sends a device MAC with temperature and humidity text to SP_HaccpTH_I3 and returns the
        /// resulting DataSet unchanged. SP_HaccpTH_I and SP_HaccpTH_I2 take the same arguments but
        /// return only a fixed SettingValue.
        /// </summary>
        [WebMethod]
        public DataSet SP_HaccpTH_I3(string DiviceMac, string TempData, string HumeData)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            // Size -1 maps to nvarchar(max), so the MAC has no length limit here, unlike the two
            // reading parameters below.
            sqlCommand.Parameters.Add("@DiviceMac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@DiviceMac"].Value = DiviceMac;
            // With Size 10, SqlClient sends at most 10 characters of the string. For example,
            // "23.456789012" (12 characters) goes out as "23.4567890".
            sqlCommand.Parameters.Add("@TempData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@TempData"].Value = TempData;
            sqlCommand.Parameters.Add("@HumeData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@HumeData"].Value = HumeData;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpTH_I3", "SP_HaccpTH_I3()");
        }

        /// <summary>
        /// Passes DiviceSEQ and TempBojung as text, each capped at 50 characters by the parameter
        /// size, and returns the procedure's DataSet unchanged.
        /// </summary>
        [WebMethod]
        public DataSet SP_HaccpDivce_U(string DiviceSEQ, string TempBojung)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@DiviceSEQ", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@DiviceSEQ"].Value = DiviceSEQ;
            sqlCommand.Parameters.Add("@TempBojung", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@TempBojung"].Value = TempBojung;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpDivce_U", "SP_HaccpDivce_U()");
        }

        /// <summary>
        /// Adds no parameters, so the procedure is called with an empty parameter collection and
        /// its DataSet is returned as is.
        /// </summary>
        [WebMethod]
        public DataSet SP_HaccpDivce_R()
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            return tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpDivce_R", "SP_HaccpDivce_R()");
        }

        /// <summary>
        /// Returns the raw login DataSet, so the caller must check the rows itself. P_SP_LoginUser
        /// maps a similar result into a MemberValue.
        /// </summary>
        [WebMethod]
        public DataSet P_CS_LoginUser(string strUserID, string strAccessPW)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@UserID", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@UserID"].Value = strUserID;
            sqlCommand.Parameters.Add("@AccessPW", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@AccessPW"].Value = strAccessPW;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "P_CS_LoginUser", "P_CS_LoginUser()");
        }

        /// <summary>
        /// Returns the DataSet for one CenterCd. P_SP_THList_R runs a different procedure with the
        /// same parameter and turns the rows into a string.
        /// </summary>
        [WebMethod]
        public DataSet P_CS_THList(string CenterCd)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@CenterCd"].Value = CenterCd;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "P_CS_THList", "P_CS_THList()");
        }

        /// <summary>
        /// fromdt and todt are passed as plain strings of up to 50 characters with no parsing here.
        /// Any date format checking is left to the stored procedure.
        /// </summary>
        [WebMethod]
        public DataSet P_CS_THListSub(string DiviceMac, string fromdt, string todt, string strdiv)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@DiviceMac", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@DiviceMac"].Value = DiviceMac;
            sqlCommand.Parameters.Add("@fromdt", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@fromdt"].Value = fromdt;
            sqlCommand.Parameters.Add("@todt", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@todt"].Value = todt;
            sqlCommand.Parameters.Add("@strdiv", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@strdiv"].Value = strdiv;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "P_CS_THListSub", "P_CS_THListSub()");
        }

        /// <summary>
        /// Takes the date range first and CenterCd last in the signature; the parameters are
        /// matched by name, not by position.
        /// </summary>
        [WebMethod]
        public DataSet P_CS_TotalList(string fromdt, string todt, string CenterCd)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@fromdt", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@fromdt"].Value = fromdt;
            sqlCommand.Parameters.Add("@todt", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@todt"].Value = todt;
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@CenterCd"].Value = CenterCd;
            return tDBUtil.fnExecuteDataSet(sqlCommand, "P_CS_TotalList", "P_CS_TotalList()");
        }

        /// <summary>
        /// Registers a device MAC and name, both sent as nvarchar(max), through SP_HaccpDivce_I.
        /// </summary>
        [WebMethod]
        public SettingValue SP_HaccpDivce_I(string DiviceMac, string DiviceNm)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@DiviceMac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@DiviceMac"].Value = DiviceMac;
            sqlCommand.Parameters.Add("@DiviceNm", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@DiviceNm"].Value = DiviceNm;
            // The returned DataSet is not read, so nothing the procedure selects reaches the
            // client.
            tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpDivce_I", "SP_HaccpDivce_I()");
            // SUCCESS "1" with an empty MSG is returned whenever fnExecuteDataSet returns,
            // whatever the procedure did.
            SettingValue value = new SettingValue
            {
                SUCCESS = "1",
                MSG = ""
            };
            return value;
        }

        /// <summary>
        /// Posts one reading through SP_HaccpTH_I and replies with the fixed success value instead
        /// of the DataSet that SP_HaccpTH_I3 returns.
        /// </summary>
        [WebMethod]
        public SettingValue SP_HaccpTH_I(string DiviceMac, string TempData, string HumeData)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@DiviceMac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@DiviceMac"].Value = DiviceMac;
            sqlCommand.Parameters.Add("@TempData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@TempData"].Value = TempData;
            sqlCommand.Parameters.Add("@HumeData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@HumeData"].Value = HumeData;
            tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpTH_I", "SP_HaccpTH_I()");
            SettingValue value = new SettingValue
            {
                SUCCESS = "1",
                MSG = ""
            };
            return value;
        }

        /// <summary>
        /// Uses the same procedure name and label as SP_HaccpTH_I, so apart from the operation name
        /// it does exactly the same thing.
        /// </summary>
        [WebMethod]
        public SettingValue SP_HaccpTH_I2(string DiviceMac, string TempData, string HumeData)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@DiviceMac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@DiviceMac"].Value = DiviceMac;
            sqlCommand.Parameters.Add("@TempData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@TempData"].Value = TempData;
            sqlCommand.Parameters.Add("@HumeData", SqlDbType.NVarChar, 10);
            sqlCommand.Parameters["@HumeData"].Value = HumeData;
            tDBUtil.fnExecuteDataSet(sqlCommand, "SP_HaccpTH_I", "SP_HaccpTH_I()");
            SettingValue value = new SettingValue
            {
                SUCCESS = "1",
                MSG = ""
            };
            return value;
        }

        /// <summary>
        /// Logs a user in with ID, password and a PushID (sent as nvarchar(max)) and maps the first
        /// result row into a MemberValue.
        /// </summary>
        [WebMethod]
        public MemberValue P_SP_LoginUser(string UserID, string AccessPW, string PushID)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@UserID", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@UserID"].Value = UserID;
            sqlCommand.Parameters.Add("@AccessPW", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@AccessPW"].Value = AccessPW;
            sqlCommand.Parameters.Add("@PushID", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@PushID"].Value = PushID;
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_LoginUser", "P_SP_LoginUser()");
            MemberValue value = new MemberValue();
            // Any row counts as a successful login. Only row 0 is read, and any further rows are
            // ignored.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                value.SUCCESS = "1";
                value.MSG = "";
                // Each named column must exist in the first table; DataRow's string indexer throws
                // for an unknown column name. A DBNull value turns into "" through ToString.
                value.CenterCd = dataSet.Tables[0].Rows[0]["CenterCd"].ToString();
                value.UserID = dataSet.Tables[0].Rows[0]["UserID"].ToString();
                // Authority is always blank, whatever the procedure returns.
                value.Authority = "";
                // UserNm is filled from the CenterNm column, not from a user-name column.
                value.UserNm = dataSet.Tables[0].Rows[0]["CenterNm"].ToString();
                value.UserImage = dataSet.Tables[0].Rows[0]["UserImg"].ToString();
            }
            else
            {
                // With no rows, only SUCCESS and MSG are set. CenterCd, UserID and the other
                // fields keep whatever defaults MemberValue gives them.
                value.SUCCESS = "0";
                value.MSG = "ID/PW를 확인하세요";
            }
            return value;
        }

        /// <summary>
        /// Runs the same procedure as P_SP_THList_R and builds the same string format, but the
        /// CenterCd argument is not used.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_THList_R20191209(string CenterCd)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            // The caller's CenterCd is ignored; every call sends this fixed code instead.
            sqlCommand.Parameters["@CenterCd"].Value = "C100000002";
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_THList_R", "P_SP_THList_R()");
            ListValue value = new ListValue();
            string str = "";
            // Rows become one string: the seven fields of a row are joined by '#', and rows are
            // joined by '&'. For example, two rows give
            // "N1#M1#t1#h1#d1#s1#s2&N2#M2#t2#h2#d2#s3#s4".
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    // The first row is written without a separator, so the string never starts
                    // with '&' or ends with one.
                    if (i == 0)
                    {
                        // The field order is name, MAC, temperature, humidity, InsertDT,
                        // TempStats, HumeStats. Clients that split on '#' depend on this order.
                        // InsertDT is formatted by ToString using the server's current culture.
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                    else
                    {
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                }
            }
            // SUCCESS is "1" even when no rows came back. In that case listData is the empty
            // string.
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }

        /// <summary>
        /// Calls P_SP_THListSub_R for one MAC, but like P_SP_THList_R20191209 it sends the fixed
        /// center code instead of the caller's CenterCd.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_THListSub_R20191209(string CenterCd, string divicemac)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            // The fixed code replaces the CenterCd argument, so only divicemac varies between
            // calls.
            sqlCommand.Parameters["@CenterCd"].Value = "C100000002";
            sqlCommand.Parameters.Add("@divicemac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@divicemac"].Value = divicemac;
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_THListSub_R", "P_SP_THListSub_R()");
            ListValue value = new ListValue();
            string str = "";
            // This uses the same seven-field '#' and '&' format as P_SP_THList_R20191209, with the
            // first row written without a leading '&'.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                    else
                    {
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                }
            }
            // An empty result still reports SUCCESS "1" with an empty listData.
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }

        /// <summary>
        /// Matches P_SP_THListSub_R line for line: it passes the caller's CenterCd and divicemac
        /// through and returns the same string format.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_THListSub_R20191209_2(string CenterCd, string divicemac)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@CenterCd"].Value = CenterCd;
            sqlCommand.Parameters.Add("@divicemac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@divicemac"].Value = divicemac;
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_THListSub_R", "P_SP_THListSub_R()");
            ListValue value = new ListValue();
            string str = "";
            // Only the first result table is read; any further tables the procedure returns are
            // ignored.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                    else
                    {
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                }
            }
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }

        /// <summary>
        /// Lists rows for the given CenterCd as a single string in the same seven-field '#' and
        /// '&amp;' format used by the other list methods.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_THList_R(string CenterCd)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@CenterCd"].Value = CenterCd;
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_THList_R", "P_SP_THList_R()");
            ListValue value = new ListValue();
            string str = "";
            // If the first table has no rows, the loop is skipped and listData stays "".
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                    else
                    {
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                }
            }
            // The SUCCESS flag does not depend on the row count; clients must check listData to
            // tell an empty list from data.
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }

        /// <summary>
        /// Takes no arguments and returns a shorter four-field row format built from the
        /// P_SP_C000000020 result.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_C000000020()
        {
            TDBUtil tDBUtil = new TDBUtil();
            // The command is created inline with no parameters, since the procedure is called
            // without arguments.
            DataSet dataSet = tDBUtil.fnExecuteDataSet(new System.Data.SqlClient.SqlCommand(), "P_SP_C000000020", "P_SP_C000000020()");
            ListValue value = new ListValue();
            string str = "";
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        // Each row has four fields: name, temperature, humidity and InsertDT. MAC
                        // and the two status columns are left out, so a client parsing the
                        // seven-field format would read this string wrongly.
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString());
                    }
                    else
                    {
                        // Later rows are added after '&', as in the other list methods. For
                        // example, two rows give "N1#t1#h1#d1&N2#t2#h2#d2".
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString());
                    }
                }
            }
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }

        /// <summary>
        /// Lists the rows for one device MAC under the given CenterCd, using the caller's values
        /// for both parameters.
        /// </summary>
        [WebMethod]
        public ListValue P_SP_THListSub_R(string CenterCd, string divicemac)
        {
            TDBUtil tDBUtil = new TDBUtil();
            System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand();
            sqlCommand.Parameters.Add("@CenterCd", SqlDbType.NVarChar, 50);
            sqlCommand.Parameters["@CenterCd"].Value = CenterCd;
            // divicemac is sent as nvarchar(max), while CenterCd is capped at 50 characters.
            sqlCommand.Parameters.Add("@divicemac", SqlDbType.NVarChar, -1);
            sqlCommand.Parameters["@divicemac"].Value = divicemac;
            DataSet dataSet = tDBUtil.fnExecuteDataSet(sqlCommand, "P_SP_THListSub_R", "P_SP_THListSub_R()");
            ListValue value = new ListValue();
            string str = "";
            // Rows are flattened into the seven-field format; DBNull columns become empty fields,
            // so each row still has six '#' separators.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        str = string.Concat(dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                    else
                    {
                        str = string.Concat(str, "&", dataSet.Tables[0].Rows[i]["DiviceNM"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceMac"].ToString(), "#", dataSet.Tables[0].Rows[i]["Divicetemp"].ToString(), "#", dataSet.Tables[0].Rows[i]["DiviceHume"].ToString(), "#", dataSet.Tables[0].Rows[i]["InsertDT"].ToString(), "#", dataSet.Tables[0].Rows[i]["TempStats"].ToString(), "#", dataSet.Tables[0].Rows[i]["HumeStats"].ToString());
                    }
                }
            }
            // The reply is always marked successful. An exception thrown inside the method is not
            // caught here, so it goes back to the caller as a SOAP fault instead of a SUCCESS
            // value.
            value.SUCCESS = "1";
            value.MSG = "";
            value.listData = str;
            return value;
        }
    }
}
