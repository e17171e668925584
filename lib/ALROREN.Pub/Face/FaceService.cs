/*
 * Stores face enrolments in Pub_FaceEnroll with per-module grants in Pub_FaceGrant, validates
 * Base64 face photos, reads face devices from Pub_VideoCtrl and requests a snapshot from a device
 * over HTTP. Adding and updating share one column list, one parameter builder and SaveGrants: the
 * photo is checked first, the enrolment row is written, then grants are replaced for each module
 * present in the model. DeleteFace removes grants and the enrolment by UUID; UnregisterFace and
 * ClearFace delete only enrolment rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Face
{
    /// <summary>
    /// 人脸服务 (created by name through ParkFactory/PubFactory.GetService or AcssFactory.GetFaceService)
    /// </summary>
    public class FaceService : IFaceService
    {
        private const string Columns = "UUID,UserNo,UserName,MobileNo,IDCard,Gender,Status,CardID,CardType,CertificationType,FaceImgData,FaceFeature,RegisterTime,Remark,IsBlack";

        /// <summary>
        /// 人脸图片的最大字节数
        /// </summary>
        private const int MaxPhotoBytes = 2 * 1024 * 1024;

        private readonly DbContext _db;

        public FaceService(DbContext db)
        {
            _db = db;
        }

        public FaceEnrollModel GetFaceEnrollById(string uuid)
        {
            return GetOne("UUID", uuid);
        }

        public FaceEnrollModel GetFaceEnroll(string userNo)
        {
            return GetOne("UserNo", userNo);
        }

        private FaceEnrollModel GetOne(string column, string value)
        {
            // column is only UUID or UserNo from the two callers; top 1 with no order by returns
            // an arbitrary row when several match.
            dynamic row = _db.Query(string.Format("select top 1 {0} from Pub_FaceEnroll where {1}=@Value", Columns, column),
                new[] { new SqlParameter("@Value", (object)value ?? DBNull.Value) }).FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            // NULL Gender, Status and CertificationType become 0, NULL CardType stays null, NULL
            // RegisterTime becomes DateTime.MinValue and NULL IsBlack reads as false.
            return new FaceEnrollModel
            {
                UUID = row.UUID,
                UserNo = row.UserNo,
                UserName = row.UserName,
                MobileNo = row.MobileNo,
                IDCard = row.IDCard,
                Gender = row.Gender == null ? (short)0 : Convert.ToInt16(row.Gender),
                Status = row.Status == null ? (short)0 : Convert.ToInt16(row.Status),
                CardID = row.CardID,
                CardType = row.CardType == null ? (short?)null : Convert.ToInt16(row.CardType),
                CertificationType = row.CertificationType == null ? (short)0 : Convert.ToInt16(row.CertificationType),
                FaceImgData = row.FaceImgData,
                FaceFeature = row.FaceFeature,
                RegisterTime = row.RegisterTime == null ? DateTime.MinValue : (DateTime)row.RegisterTime,
                Remark = row.Remark,
                IsBlack = row.IsBlack != null && Convert.ToBoolean(row.IsBlack)
            };
        }

        public bool IsBlack(string uuid)
        {
            return _db.GetSingle<bool>("select IsBlack from Pub_FaceEnroll where UUID=@UUID", new SqlParameter("@UUID", uuid));
        }

        public bool UnregisterFace(string uuid)
        {
            return _db.Excute("delete from Pub_FaceEnroll where UUID=@UUID", new SqlParameter("@UUID", uuid)) > 0;
        }

        public bool AddFace(FaceEnrollModel model, out string faceDesc)
        {
            // Checked before anything else, so an invalid photo writes nothing and leaves
            // model.UUID as it was.
            if (!ValidateFacePhoto(model.FaceImgData))
            {
                faceDesc = "人脸图片无效: 须为 JPEG、PNG 或 BMP 图片的 Base64 编码，不超过 2MB";
                return false;
            }
            if (string.IsNullOrEmpty(model.UUID))
            {
                // A new GUID as 32 hex digits without hyphens, written back so the grant rows and
                // the caller see the same key.
                model.UUID = Guid.NewGuid().ToString("N");
            }
            _db.Excute("insert into Pub_FaceEnroll(" + Columns + ") values(@" + Columns.Replace(",", ",@") + ")", Parameters(model));
            SaveGrants(model);
            faceDesc = "人脸登记成功";
            return true;
        }

        public bool UpdateFace(FaceEnrollModel model, ref string uuid)
        {
            if (!ValidateFacePhoto(model.FaceImgData))
            {
                return false;
            }
            // The ref argument overrides the model's UUID and is never written back.
            model.UUID = uuid;
            var set = new StringBuilder();
            // The SET list skips UUID and UserNo, which select the row in the WHERE clause, and
            // IsBlack, which this update leaves alone; it starts
            // "UserName=@UserName,MobileNo=@MobileNo".
            foreach (string column in Columns.Split(','))
            {
                if (column == "UUID" || column == "UserNo" || column == "IsBlack")
                    continue;
                set.Append(set.Length == 0 ? "" : ",").Append(column).Append("=@").Append(column);
            }
            // No affected row, meaning no enrolment with this UUID for this UserNo, returns false
            // before any grant is touched.
            if (_db.Excute("update Pub_FaceEnroll set " + set + " where UUID=@UUID and UserNo=@UserNo", Parameters(model)) == 0)
            {
                return false;
            }
            SaveGrants(model);
            return true;
        }

        public bool DeleteFace(string uuid)
        {
            // Grants are deleted first and not counted; the result says only whether an enrolment
            // row was removed.
            _db.Excute("delete from Pub_FaceGrant where UUID=@UUID", new SqlParameter("@UUID", uuid));
            return _db.Excute("delete from Pub_FaceEnroll where UUID=@UUID", new SqlParameter("@UUID", uuid)) > 0;
        }

        private static SqlParameter P(string name, object value)
        {
            // null becomes DBNull so SQL NULL is sent; empty nullable properties such as Gender or
            // ExpiryTime box to null and take this path.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static SqlParameter[] Parameters(FaceEnrollModel m)
        {
            return new[]
            {
                P("@UUID", m.UUID), P("@UserNo", m.UserNo), P("@UserName", m.UserName), P("@MobileNo", m.MobileNo), P("@IDCard", m.IDCard),
                P("@Gender", m.Gender), P("@Status", m.Status), P("@CardID", m.CardID), P("@CardType", m.CardType),
                P("@CertificationType", m.CertificationType), P("@FaceImgData", m.FaceImgData), P("@FaceFeature", m.FaceFeature),
                P("@RegisterTime", m.RegisterTime), P("@Remark", m.Remark), P("@IsBlack", m.IsBlack)
            };
        }

        /// <summary>
        /// 写入人脸的门禁、通道闸机、梯控授权 (同一模块的旧授权被替换)
        /// </summary>
        private void SaveGrants(FaceEnrollModel model)
        {
            // Order is Access, Gate, Elev; a null grant leaves that module's rows untouched, a
            // present one deletes every row for this UUID and its ModuleType, then inserts one.
            // The module comes from grant.ModuleType, not from which property held it.
            foreach (PubFaceGrantModel grant in new[] { model.Access, model.Gate, model.Elev })
            {
                if (grant == null)
                    continue;
                _db.Excute("delete from Pub_FaceGrant where UUID=@UUID and ModuleType=@ModuleType",
                    P("@UUID", model.UUID), P("@ModuleType", grant.ModuleType));
                _db.Excute(@"insert into Pub_FaceGrant(UUID,ModuleType,AllGrant,StartTime,ExpiryTime,IsDeliverToFace,GrantStr,GrantID)
                    values(@UUID,@ModuleType,@AllGrant,@StartTime,@ExpiryTime,@IsDeliverToFace,@GrantStr,@GrantID)",
                    P("@UUID", model.UUID), P("@ModuleType", grant.ModuleType), P("@AllGrant", grant.AllGrant), P("@StartTime", grant.StartTime),
                    P("@ExpiryTime", grant.ExpiryTime), P("@IsDeliverToFace", grant.IsDeliverToFace), P("@GrantStr", grant.GrantStr),
                    P("@GrantID", grant.GrantID));
            }
        }

        public bool ClearFace(string userNo)
        {
            // True whatever was deleted, including when the user had no enrolment.
            _db.Excute("delete from Pub_FaceEnroll where UserNo=@UserNo", new SqlParameter("@UserNo", userNo));
            return true;
        }

        public IEnumerable<dynamic> GetFaceEnrollList(string sql)
        {
            return _db.Query(sql);
        }

        public bool ValidateFacePhoto(string photo)
        {
            if (string.IsNullOrWhiteSpace(photo))
            {
                return false;
            }
            // data:image/jpeg;base64,... 也可
            int comma = photo.IndexOf(',');
            // Strips a data-URI prefix, e.g. "data:image/png;base64,AAAA" leaves "AAAA"; plain
            // Base64 has no comma and passes through unchanged.
            if (photo.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && comma > 0)
            {
                photo = photo.Substring(comma + 1);
            }
            byte[] bytes;
            try
            {
                // Invalid Base64 ends in false rather than an exception.
                bytes = Convert.FromBase64String(photo.Trim());
            }
            catch (FormatException)
            {
                return false;
            }
            // Four bytes minimum because the PNG test reads bytes[3]; the 2 MB cap applies to
            // decoded bytes, not Base64 characters.
            if (bytes.Length < 4 || bytes.Length > MaxPhotoBytes)
            {
                return false;
            }
            // Only the leading bytes are compared with the signatures named jpeg, png and bmp; the
            // rest of the image is not parsed.
            bool jpeg = bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF;
            bool png = bytes[0] == 0x89 && bytes[1] == 0x50 && bytes[2] == 0x4E && bytes[3] == 0x47;
            bool bmp = bytes[0] == 0x42 && bytes[1] == 0x4D;
            return jpeg || png || bmp;
        }

        public VideoCtrlModel GetVideoCtrl(string controllerNo)
        {
            // First matching controller or null; a NULL PortNo becomes 0.
            dynamic row = _db.Query("select top 1 ControllerNo,Address,PortNo,DeviceID,Password,Vendor from Pub_VideoCtrl where ControllerNo=@ControllerNo",
                new[] { new SqlParameter("@ControllerNo", controllerNo) }).FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            return new VideoCtrlModel
            {
                ControllerNo = row.ControllerNo,
                Address = row.Address,
                PortNo = row.PortNo == null ? 0 : Convert.ToInt32(row.PortNo),
                DeviceID = row.DeviceID,
                Password = row.Password,
                Vendor = row.Vendor
            };
        }

        /// <summary>
        /// 人脸设备抓拍: HTTP POST http://IP:Port/snap，JSON {deviceId, password, overall}，
        /// 应答 {code, facePic(Base64)}，code 为 0 时成功
        /// </summary>
        public FaceSnapResponse Snap(FaceSnapRequest request)
        {
            string url = string.Format("http://{0}:{1}/snap", request.IP, request.Port);
            string body = JsonConvert.SerializeObject(new { deviceId = request.DeviceID, password = request.Password, overall = request.Overall });
            // Blocks on .Result with a five-second timeout, so a timeout or connection failure
            // surfaces as an exception, not as a response.
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                var reply = http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                // A non-success HTTP status throws; a device-level failure arrives in Code
                // instead.
                reply.EnsureSuccessStatusCode();
                JObject json = JObject.Parse(reply.Content.ReadAsStringAsync().Result);
                // A reply without code makes the int cast throw; a missing facePic becomes null.
                return new FaceSnapResponse
                {
                    Code = (int)json["code"],
                    FacePic = (string)json["facePic"]
                };
            }
        }
    }
}
