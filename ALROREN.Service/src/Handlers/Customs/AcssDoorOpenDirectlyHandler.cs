/*
 * Opens the first door in the given list, unless the device reported a plate that the car service
 * says is not currently in the park. An empty list raises an exception. A successful open returns
 * a 200 packet whose data holds flag 1 and an empty memo.
 */
using ALROREN.Acss;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 直接开门处理器
    /// </summary>
    public class AcssDoorOpenDirectlyHandler : AcssDoorOpenHandler
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AcssDoorOpenDirectlyHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="list">门列表</param>
        /// <returns>返回的Json对象</returns>
        protected override JsonPacket HandleCore(System.Collections.Generic.IEnumerable<object> list, JToken queryFormat = null)
        {
            if (list.Count() == 0) throw new Exception("门不存在");
            // Only the first entry is used, and any further doors in the list are ignored.
            dynamic item = list.First();
            /*如果设备支持返回识别出的车牌信息，则需要先查询对应的车牌是否在场内，如果确认在场内，则允许开门*/
            string plateNo = item.PlateNo;
            // A missing or empty plate skips the in-park check, so the handler goes straight to
            // opening the door.
            if (!string.IsNullOrEmpty(plateNo))
            {
                ParkFactory factory = new ParkFactory();
                var carService = factory.GetService<ICarService>();
                if (!carService.HasInPark(plateNo))
                {
                    return new ResJsonPacket(false, 700, "车牌不在场内，不允许开门");
                }
            }
            DoOpenDoor(item);
            ResJsonPacket resJson = new ResJsonPacket();
            resJson.Status = true;
            resJson.Code = 200;
            JObject jdata = new JObject();
            jdata["flag"] = 1;
            jdata["memo"] = string.Empty;
            resJson.Data = jdata;
            return resJson;
        }
    }
}
