/*
 * Writes a payment log message by running the Pay_Log_ADD stored procedure with the entity's Msg
 * as its only parameter.
 */
using System.Data;
using System.Data.SqlClient;
using ALROREN.Park.Entity;
using TordeNia.CardSystem.Function;

namespace ALROREN.Park.BLL
{
	/// <summary>
	/// 支付交易记录
	/// </summary>
	public  class Pay_Log
	{
		  /// <summary>
		  /// Returns a new object on every call; the class holds no fields, so instances share
		  /// nothing.
		  /// </summary>
		  public static Pay_Log Instance()
        {
            return new Pay_Log();
        }

        #region  成员方法

		
		#region  ExtensionMethod

        public void Add(ALROREN.Park.Entity.Pay_Log entity)
        {
            const string sqlProName = "Pay_Log_ADD";
            int count;
            SqlParameter[] parameters =
            {
                new SqlParameter("@Msg",SqlDbType.VarChar,512) 
            };
            parameters[0].Value = entity.Msg;
            DbHelperMSSQL.RunProcedure(sqlProName, parameters, out count);
        }

		#endregion  ExtensionMethod
	    #endregion  成员方法
	}
}
