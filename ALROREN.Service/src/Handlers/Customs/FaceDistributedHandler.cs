/*
 * Validates a face distribution request and forwards its user identifiers to the shake web
 * service. Handle requires uuId, userNo and a top-level moduleType and takes an optional action.
 * When an elev object is present, it checks that object's elevator grant fields into a
 * FaceEnrollModel and throws on any invalid value. The remote FaceDistributed call receives uuid,
 * userNo, the top-level moduleType and action, and the response reports 200 only if that call
 * returns without throwing.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.ShakeWebService;
using ALROREN.Park;
using ALROREN.Pub.Face;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class FaceDistributedHandler : HandlerBase
    {
        public FaceDistributedHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            var parkFactory = new ParkFactory();
            IFaceService pubFaceService = parkFactory.GetService<IFaceService>();
            string userNo = "";
            string uuid = "";
            string consumerUuid = "";
            // Default action used when the request omits action or sends it empty.
            string action = "人脸下发";
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            if (req.Data["uuId"] == null || req.Data["uuId"].ToString() == "")
            {
                throw new Exception("用户注册号为空");
            }
            else
            {
                uuid = req.Data["uuId"].ToString();
            }
            if (req.Data["userNo"] == null || req.Data["userNo"].ToString() == "")
            {
                throw new Exception("用户编号为空");
            }
            else
            {
                userNo = req.Data["userNo"].ToString();
            }
            if (req.Data["moduleType"] == null || req.Data["moduleType"].ToString() == "")
            {
                throw new Exception("模组类型为空");
            }
            else
            {
                // The top-level moduleType is held as consumerUuid and passed as the third
                // argument of the remote call, separate from the elev moduleType parsed below.
                consumerUuid = req.Data["moduleType"].ToString();
            }
            if (req.Data["action"] != null && req.Data["action"].ToString() != "")
            {
                action = req.Data["action"].ToString();
            }
            FaceEnrollModel faceEnroll = new FaceEnrollModel();
            // The cast means elev must be a JSON object when present; when it is absent, all grant
            // checks are skipped.
            JObject data = (JObject)req.Data["elev"];
            if (data != null)
            {
                faceEnroll.Elev = new PubFaceGrantModel();
                //是否全部权限
                var allGrant = true;
                // allGrant must be the text true or false, in any letter case; a missing, blank or
                // other value throws.
                if (data["allGrant"] == null || string.IsNullOrWhiteSpace(data["allGrant"].ToString()) || !bool.TryParse(data["allGrant"].ToString(), out allGrant))
                {
                    throw new Exception("是否有所有的权限的梯控授权参数参数为空或者无效值,值需bool类型");
                }
                faceEnroll.Elev.AllGrant = allGrant;
                //开始日期
                DateTime startTime;
                if (data["startTime"] == null || string.IsNullOrWhiteSpace(data["startTime"].ToString()) || !DateTime.TryParse(data["startTime"].ToString(), out startTime))
                {
                    throw new Exception("启用日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                faceEnroll.Elev.StartTime = startTime;
                //截止日期
                DateTime expiryTime;
                if (data["expiryTime"] == null || string.IsNullOrWhiteSpace(data["expiryTime"].ToString()) || !DateTime.TryParse(data["expiryTime"].ToString(), out expiryTime))
                {
                    throw new Exception("截止日期的梯控授权参数参数为空或者无效值,时间格式为yyyy-MM-dd HH:mm:ss");
                }
                // An expiry at or before the first second of the Unix epoch is stored as null
                // rather than as a date; later values are kept as given.
                faceEnroll.Elev.ExpiryTime = expiryTime <= new DateTime(1970, 01, 01, 0, 0, 1) ? null : (DateTime?)expiryTime;
                //梯控类型
                var moduleType = 171;
                if (data["moduleType"] == null || string.IsNullOrWhiteSpace(data["moduleType"].ToString()) ||
                    !int.TryParse(data["moduleType"].ToString(), out moduleType))
                {
                    throw new Exception("授权模块标识的梯控授权参数参数为空或者无效值");
                }
                if (data["isDeliverToFace"] != null && data["isDeliverToFace"].ToString() != "")
                {
                    faceEnroll.Elev.IsDeliverToFace = data["isDeliverToFace"].ToString();
                }
                faceEnroll.Elev.ModuleType = moduleType.ToString();
                //梯控授权ID
                var grantId = 0;
                // grantStr is optional; when it is absent or blank, GrantStr stays unset and
                // GrantID is 0.
                if (data["grantStr"] != null && !string.IsNullOrWhiteSpace(data["grantStr"].ToString()))
                {
                    faceEnroll.Elev.GrantStr = data["grantStr"].ToString();
                    // For a comma list, only the first entry becomes GrantID while GrantStr keeps
                    // the whole text: "12,15" gives 12, and ",15" throws because its first entry
                    // is empty.
                    if (faceEnroll.Elev.GrantStr.Contains(","))
                    {
                        string[] elevIds = faceEnroll.Elev.GrantStr.Split(',');
                        if (!int.TryParse(elevIds[0], out grantId))
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                    }
                    else
                    {
                        if (!int.TryParse(data["grantStr"].ToString(), out grantId))
                            throw new Exception("梯控授权参数的ID值为空或者无效值");
                    }
                }
                faceEnroll.Elev.GrantID = grantId;
            }
            // Validation errors above throw out of Handle; only the remote call's errors are
            // caught and turned into a response.
            ResJsonPacket ret = new ResJsonPacket();
            // Starts as failure, so an exception from the remote call leaves code 500 with the
            // exception message.
            ret.Code = 500;
            ret.Status = false;
            try
            {
                ShakeSoapClient webService = WSProxyFactory.GetShakeWebService();
                var resKey = webService.FaceDistributed(uuid, userNo, consumerUuid, action);
                ret.Code = 200;
                ret.Status = true;

            }
            catch (Exception ex)
            {
                ret.Message = ex.Message;
                Logger.GetRoot().Error("人脸下发时出现错误：", ex);
            }

            return ret;


        }
    }

}
