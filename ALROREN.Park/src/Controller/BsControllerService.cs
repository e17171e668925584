/*
 * Looks up one controller by device ID. It joins workstation, controller and PC tables so that the
 * IP address comes from the PC its workstation sits on. The base service's lookup is replaced with
 * this query.
 */
using TordeNia.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALROREN.Park.Controller
{
    public class BsControllerService : CsControllerService
    {
        public BsControllerService(DbContext db) : base(db)
        {
        }

        public override ControllerModel GetController(int deviceID)
        {
            // The int deviceID is appended straight into the where clause.
            var sql = @"
                select c.IpAddress,b.ControllerNo,b.FullName,b.DeviceID,b.Remark
                from park_workstation a 
                inner join Park_Controller b on a.WorkStationNo=b.WorkStationNo
                inner join Pub_PCSet c on a.PCNo=c.PCNo
                where b.DeviceID=" + deviceID;
            IEnumerable<dynamic> list = Db.Query(sql);
            // No matching row returns null. Single throws when more than one row matches the
            // device.
            if (list != null && list.Any())
            {
                var item = list.Single();
                return new ControllerModel()
                {
                    FullName = item.FullName,
                    ControllerNo = item.ControllerNo,
                    DeviceID = item.DeviceID,
                    IpAddress = item.IpAddress,
                    Remark = item.Remark
                };
            }
            return null;
        }
    }   
}
