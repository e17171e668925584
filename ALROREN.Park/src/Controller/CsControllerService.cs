/*
 * Looks up one controller and the IP address of the PC at its workstation by joining workstation,
 * controller and PC-set tables, matching by device ID, controller number or remark. Each lookup
 * returns null when no row matches. All three share the injected database context and map the row
 * to a ControllerModel the same way.
 */
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Park.Controller
{
    public class CsControllerService : IControllerService
    {
        /// <summary>
        /// Shared context for all three lookups; subclasses read it through Db.
        /// </summary>
        DbContext _db;
        protected DbContext Db { get { return _db; } }
        public CsControllerService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// The integer is appended straight into the SQL text, so 7 yields "where b.DeviceID=7".
        /// </summary>
        public virtual ControllerModel GetController(int deviceID)
        {
            ControllerModel controllerFullName = null;
            var list = _db.Query(@"
                select c.IpAddress,b.ControllerNo,b.DeviceID
                from park_workstation a 
                inner join Park_Controller b on a.WorkStationNo=b.WorkStationNo
                inner join Pub_PCSet c on a.PCNo=c.PCNo
                where b.DeviceID=" + deviceID);
            if (list != null && list.Any())
            {
                // Single throws if the join yields more than one row, for example when two
                // controllers share the same device ID.
                var info = list.Single();
                // FullName takes the controller number as well; no separate full-name column is
                // read.
                controllerFullName = new ControllerModel { FullName = info.ControllerNo, ControllerNo = info.ControllerNo, DeviceID = info.DeviceID, IpAddress = info.IpAddress };
            }
            return controllerFullName;
        }


        public ControllerModel GetController(string controllerNo)
        {
            ControllerModel controllerFullName = null;
            // A null number is treated as empty, and each single quote is doubled so A'1 becomes
            // the literal N'A''1'; the N prefix makes it a Unicode string.
            var list = _db.Query(string.Format(@"
                select c.IpAddress,b.ControllerNo,b.DeviceID
                from park_workstation a 
                inner join Park_Controller b on a.WorkStationNo=b.WorkStationNo
                inner join Pub_PCSet c on a.PCNo=c.PCNo
                where b.ControllerNo=N'{0}' ", (controllerNo ?? string.Empty).Replace("'", "''")));
            if (list != null && list.Any())
            {
                var info = list.Single();
                controllerFullName = new ControllerModel { FullName = info.ControllerNo, ControllerNo = info.ControllerNo, DeviceID = info.DeviceID, IpAddress = info.IpAddress };
            }
            return controllerFullName;
        }

        public ControllerModel GetControllerByRemark(string remark)
        {
            ControllerModel controllerFullName = null;
            var list = _db.Query(string.Format(@"
                select c.IpAddress,b.ControllerNo,b.DeviceID
                from park_workstation a 
                inner join Park_Controller b on a.WorkStationNo=b.WorkStationNo
                inner join Pub_PCSet c on a.PCNo=c.PCNo
                where b.Remark=N'{0}' ", (remark ?? string.Empty).Replace("'", "''")));

            if (list != null && list.Any())
            {
                // As with the other lookups, two controllers sharing a remark make Single throw.
                var info = list.Single();
                controllerFullName = new ControllerModel { FullName = info.ControllerNo, ControllerNo = info.ControllerNo, DeviceID = info.DeviceID, IpAddress = info.IpAddress };
            }
            return controllerFullName;
        }
    }
}
