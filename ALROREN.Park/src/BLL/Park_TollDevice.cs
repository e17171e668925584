/*
 * Looks up one toll device by its address through the Pay_Park_TollDevice_Get stored procedure and
 * maps the first returned row into a device entity.
 */
using System.Data;
using System.Data.SqlClient;
using ALROREN.Center.Comm.Data;
using ALROREN.Park.Entity;
using TordeNia.CardSystem.Function;

namespace ALROREN.Park.BLL
{
	/// <summary>
	/// Summary description for Park_TollDevice.
	/// </summary>
	public class Park_TollDevice
	{
		public static Park_TollDevice Instance() { return new Park_TollDevice(); }
        public Park_TollDevice()
		{}

        public ALROREN.Park.Entity.Park_TollDevice Get(int Address)
		{
            // Returned unchanged when the procedure yields no row, so callers get a default entity
            // rather than null.
            ALROREN.Park.Entity.Park_TollDevice ret = new ALROREN.Park.Entity.Park_TollDevice();
			SqlParameter[] parameters = {
					new SqlParameter("@Address", SqlDbType.SmallInt,2)			};
			parameters[0].Value = Address;

            IDataReader dr = DbHelperMSSQL.RunProcedure("Pay_Park_TollDevice_Get", parameters);
			try
			{
				if (dr.Read()) 
				{
					ret = ALROREN.Park.Entity.EntityBase<ALROREN.Park.Entity.Park_TollDevice>.GetInfo(dr);
				}
			}
			finally
			{
				// Disposing in finally closes the reader even if mapping throws.
				if (dr != null) dr.Dispose();
			}
			return ret;
		}
	}
}
