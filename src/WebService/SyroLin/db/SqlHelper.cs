/*
 * Repeats TDBUtil's stored-procedure and row-cursor logic with a longer command timeout and a
 * different failure path. It also defines ConnectionManager, which reads the "device" connection
 * string once and which every SqlHelper copies when it is created. Callers run a procedure through
 * fnExecuteDataSet, then read columns from the row chosen by the move methods.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;


namespace SyroLin.db
{
    public class SqlHelper
    {
        // 클래스를 사용하기 위해서는 메소드를 포함하고 있는 DB Manager class를 하나 생성합니다.
        protected ConnectionManager t_objDBManager = null;
        protected string _strConnetionString = ConnectionManager.ConnectionString;
        protected DataTable _objDataTable = null;
        protected DataRow _objDataRow = null;
        /// <summary>
        /// Stays -1 until a move succeeds; fnPrevRow and fnNextRow step from this value.
        /// </summary>
        protected int _nCurrentRowIndex = -1;
        protected int _dataIndex = 0;

        public SqlHelper()
        {
        }

        public SqlHelper(DataTable table)
        {
            _objDataTable = table;

            // On an empty table no row becomes current, so reads return "" or null.
            fnFirstRow();
        }

        public DataSet fnExecuteDataSet(SqlCommand pSqlCommand, string strSPNm, string strFnNm)
        {
            SqlConnection objSqlConn = null;
            DataSet objDataSet = null;

            try
            {
                objSqlConn = new SqlConnection(_strConnetionString);
                // Only the parameters come from the caller; the connection and command settings
                // are overwritten here.
                pSqlCommand.Connection = objSqlConn;
                pSqlCommand.CommandType = CommandType.StoredProcedure;
                pSqlCommand.CommandText = strSPNm;
                // In seconds, this allows close to three hours.
                pSqlCommand.CommandTimeout = 10000;

                SqlDataAdapter daCursor = new SqlDataAdapter(pSqlCommand);


                // 일단 데이터베이스를 열어봅니다. 
                objSqlConn.Open();

                //dataset을 구축,
                objDataSet = new System.Data.DataSet();

                //Adapter에서 데이터셋을 채움
                daCursor.Fill(objDataSet, "data");

            }
            catch (Exception ex)
            {
                // The failure is rethrown as a plain Exception carrying the same message and the
                // original's inner exception, so a caller's catch for SqlException no longer
                // matches and the stack trace starts here.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally // 모든 루틴이 끝난 뒤 데이터베이스 닫아 줍니다. 
            {
                if (null != objSqlConn)
                {
                    if (ConnectionState.Closed != objSqlConn.State) objSqlConn.Close();

                    objSqlConn = null;
                }
            }

            // Only the first result set, which Fill names "data", feeds the cursor; it is null
            // when the procedure produced none, and every move then returns false.
            _objDataTable = objDataSet.Tables["data"];
            // Reset so that an empty result cannot leave the previous query's row readable.
            _objDataRow = null;
            fnFirstRow();

            return objDataSet;
        }

        public string fnGetField(string strName)
        {
            try
            {
                if (null == _objDataRow) return "";
                // A NULL column and a missing row both read as "", while an unknown column name
                // returns null.
                return _objDataRow[strName].ToString();
            }
            catch (System.Data.SqlClient.SqlException e1)
            {
                return null;
            }
            catch (System.Exception e2)
            {
                return null;
            }
        }

        public byte[] fnGetFieldBytes(string strName)
        {
            try
            {
                if (null == _objDataRow) return null;
                // The cast fails for DBNull or non-binary values, and the method then returns
                // null.
                return (byte[])_objDataRow[strName];
            }
            catch (System.Data.SqlClient.SqlException e1)
            {
                return null;
            }
            catch (System.Exception e2)
            {
                return null;
            }
        }

        public int fnGetCount()
        {
            if (null == _objDataTable) return 0;
            else return _objDataTable.Rows.Count;
        }

        public bool fnFirstRow()
        {
            return fnMoveRow(0);
        }

        public bool fnEndRow()
        {
            Boolean bResult = false;

            // For an empty table Count - 1 is -1, which fnMoveRow rejects.
            if (null == _objDataTable) return bResult;
            else return fnMoveRow(_objDataTable.Rows.Count - 1);
        }

        public bool fnPrevRow()
        {
            return fnMoveRow(_nCurrentRowIndex - 1);
        }

        public bool fnNextRow()
        {
            return fnMoveRow(_nCurrentRowIndex + 1);
        }

        /// <summary>
        /// With 2 rows at row 0, fnMoveRowOrr(2) clears the row so fnGetField returns "", whereas
        /// fnMoveRow(2) would keep row 0.
        /// </summary>
        public bool fnMoveRowOrr(int nIndex)
        {
            Boolean bResult = false;

            if (0 > nIndex) return bResult;

            if (null == _objDataTable) return bResult;
            if (nIndex >= _objDataTable.Rows.Count)
            {
                _objDataRow = null;
                return false;
            }

            return fnMoveRow(nIndex);
        }

        public bool fnMoveRow(int nIndex)
        {
            Boolean bResult = false;

            if (0 > nIndex) return bResult;

            if (null == _objDataTable) return bResult;
            try
            {
                // Out-of-range indexes are rejected before the indexer runs; on every path the
                // result is false unless the row was set.
                if (nIndex >= _objDataTable.Rows.Count) return bResult;

                _nCurrentRowIndex = nIndex;
                _objDataRow = _objDataTable.Rows[_nCurrentRowIndex];

                bResult = true;
            }
            catch (System.Data.SqlClient.SqlException e1)
            {
            }
            catch (System.Exception e2)
            {
            }

            return bResult;
        }
    }

    public class ConnectionManager
    {
        static private string _strConnectionString;
        static public string ConnectionString { get { return _strConnectionString; } }

        static ConnectionManager()
        {
            // Runs once, on first use of the type. If there is no "device" entry, the lookup
            // returns null, this line throws, and every later access to ConnectionManager fails
            // with TypeInitializationException.
            _strConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["device"].ConnectionString;
        }
    }
}
