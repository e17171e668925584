/*
 * Reads Pub_UptownStruct nodes by AutoID, presents a node as a room whose parent is its cell, and
 * deletes a node together with every node below it. GetRoomInfo reuses GetUptownStructInfo, so any
 * existing node is returned as a room; its kind is not checked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Room
{
    /// <summary>
    /// 小区结构服务
    /// </summary>
    public class RoomService : IRoomService
    {
        private readonly DbContext _db;

        public RoomService(DbContext db)
        {
            _db = db;
        }

        public UptownStructModel GetUptownStructInfo(int id)
        {
            DataTable dt = _db.QueryTable("select AutoID,ParentID,CID,FullName from Pub_UptownStruct where AutoID=@AutoID", new SqlParameter("@AutoID", id));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            var model = new UptownStructModel();
            model.AutoID = Convert.ToInt32(row["AutoID"]);
            model.ParentID = DBNull.Value == row["ParentID"] ? 0 : Convert.ToInt32(row["ParentID"]);
            model.CID = DBNull.Value == row["CID"] ? 0 : Convert.ToInt32(row["CID"]);
            model.FullName = DBNull.Value == row["FullName"] ? null : Convert.ToString(row["FullName"]);
            return model;
        }

        public RoomModel GetRoomInfo(int roomId)
        {
            UptownStructModel node = GetUptownStructInfo(roomId);
            if (node == null)
                return null;
            // ParentID becomes CellID, so a NULL parent yields CellID 0.
            return new RoomModel { RoomID = node.AutoID, RoomName = node.FullName, CellID = node.ParentID };
        }

        public int DeleteUptownStructAndChildren(int id)
        {
            // 逐层收集下级节点，再一次删除
            var ids = new List<int>();
            // Breadth-first walk: e.g. id 5 with children 8 and 9, and 9 with child 12, collects
            // 5, then 8 and 9, then 12, one query per level, and finally issues a single delete
            // for 5,8,9,12.
            var level = new List<int> { id };
            while (level.Count > 0)
            {
                ids.AddRange(level);
                var next = new List<int>();
                foreach (DataRow row in _db.QueryTable("select AutoID from Pub_UptownStruct where ParentID in (" + string.Join(",", level) + ")").Rows)
                {
                    int child = Convert.ToInt32(row["AutoID"]);
                    // Skipping ids already collected ends the loop even if ParentID links form a
                    // cycle.
                    if (!ids.Contains(child))
                        next.Add(child);
                }
                level = next;
            }
            return _db.Excute("delete from Pub_UptownStruct where AutoID in (" + string.Join(",", ids) + ")");
        }
    }
}
