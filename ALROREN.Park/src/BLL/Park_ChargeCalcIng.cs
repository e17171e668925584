/*
 * Asks the database whether a charge-calculation entry already exists for a card at a workstation.
 * It runs the stored procedure Park_ChargeCalcIng_Exists and reads back its count output. Instance
 * returns a new object on each call, so no state is shared.
 */
using System;
using ALROREN.Park.Entity;
using System.Data;
using System.Data.SqlClient;
using TordeNia.CardSystem.Function;
namespace ALROREN.Park.BLL
{
    public class Park_ChargeCalcIng
    {
        public static Park_ChargeCalcIng Instance()
        {
            return new Park_ChargeCalcIng();
        }

        public bool IsExists(string CardID, string WorkstationNo)
        {
            int iResult = 0;
            SqlParameter[] sp =
            {
                new SqlParameter("@TotalCount",SqlDbType.Int,4),
                new SqlParameter("@CardID",SqlDbType.VarChar,20),
                new SqlParameter("@WorkstationNo",SqlDbType.VarChar,20)
            };
            // @TotalCount is an output parameter, read only after RunProcedure returns; any count
            // above zero, e.g. 1 or 3, yields true.
            sp[0].Direction = ParameterDirection.Output;
            sp[1].Value = CardID;
            sp[2].Value = WorkstationNo;
            DbHelperMSSQL.RunProcedure("Park_ChargeCalcIng_Exists", sp, out iResult);
            var TotalCount = Convert.ToInt32(sp[0].Value.ToString());
            if (TotalCount > 0)
            {
                return true;
            }
            else
                return false;
        }

    }
}
