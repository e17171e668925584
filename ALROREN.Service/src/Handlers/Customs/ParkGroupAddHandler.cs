/*
 * Creates a parking user group from request fields. It checks the name, type, berth count, monthly
 * charge cap and remark, and refuses a name that already exists. It then inserts the group through
 * the card service from PubFactory and looks the new group's ID up by name to return it.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Charge;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using ALROREN.Center.Comm;
using ALROREN.Pub;
using ALROREN.Pub.Card;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 新增组（团体卡/集体卡/复合卡）处理器
    /// </summary>
    public class ParkGroupAddHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public ParkGroupAddHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            //实例化返回对象
            var ret = new ResJsonPacket();

            // berth has no default because berthNumber is mandatory. The cap and the remark
            // default to 0 and empty when they are omitted.
            int berth;
            int maxChargeOfMonth=0;  //团体卡月最高扣费限额
            string remark ="";       //备注

            /*
             *      参数效验处理
             */
            //效验组名称参数
            string groupName = "";
            if (req.Data["name"] != null && req.Data["name"].ToString() != "")
                groupName = req.Data["name"].ToString();
            else
                return new ResJsonPacket(false, 500, "组名称不能为空");

            //效验组类型参数
            string groupType = "1";    //1:团体(默认为团体)
            // An absent or empty groupType keeps "1". Any given value other than "1", "2" or "3"
            // is rejected.
            if (req.Data["groupType"] != null && req.Data["groupType"].ToString() != "")
            {
                groupType = req.Data["groupType"].ToString();
                //2:集体,3:复合
                if (groupType != "1" && groupType != "2" && groupType != "3")
                    return new ResJsonPacket(false, 500, "组类型（1:团体,2:集体,3:复合）无效");
            }

            //效验团体车位数参数
            if(req.Data["berthNumber"]==null ||!int.TryParse(req.Data["berthNumber"].ToString(),out berth)){
                // berthNumber must be present and parse as an int. For example, "12" passes, while
                // "" or "12.5" returns 500.
                return new ResJsonPacket(false, 500, "团体车位数输入参数无效");
            }

            //效验团体卡月最高扣费限额参数
            if (req.Data["maxMonthCharge"] != null && req.Data["maxMonthCharge"].ToString() != "")
            {
                // The cap is optional, but when it is given it must be a whole number, so a value
                // such as "300.5" is rejected.
                if (!int.TryParse(req.Data["maxMonthCharge"].ToString(), out maxChargeOfMonth))
                {
                    return new ResJsonPacket(false, 500, "团体卡月最高扣费限额参数输入无效");
                }
            }

            //效验备注参数
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
                remark = req.Data["remark"].ToString();

            // Any exception, including the duplicate-name one thrown below, becomes Code 500 with
            // its message.
            try
            {
                var factory = new PubFactory();
                var cardSvc = factory.GetService<ICardService>();

                //实例化对象
                var model = new ParkUserGroupMModel();

                //判断是否重复创建
                if (cardSvc.ExistsGroupName(groupName))
                    throw new Exception("已存在相同的组名称，请重新输入");

                //组名称
                model.GroupName = groupName;
                //组类型
                model.GroupTypeId = int.Parse(groupType);
                //团体车位数
                model.GroupBerth = berth;
                //备注
                model.Remark = remark;
                //月最高扣费限额
                model.MaxChargeOfMonth = maxChargeOfMonth;

                //新建组并返回是否新建成功
                int result = cardSvc.AddUserGroupM(model);
                // Success needs both a positive insert result and a non-negative ID from the name
                // lookup. Otherwise ret is returned without Code, Status or Data being set here.
                if (result > 0)
                {
                    // The ID is found by name, which relies on the duplicate check above to keep
                    // group names unique.
                    var groupId = cardSvc.GetGroupId(groupName);        //根据新增的组名称查询主表组ID
                    if (groupId >= 0)
                    {
                        /*返回组ID到前端*/
                        ret.Data = new JObject();
                        ret.Data["id"] = groupId;
                        ret.Code = 200;//标识200的OK状态码
                        ret.Status = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            return ret;
        }
    }
}
