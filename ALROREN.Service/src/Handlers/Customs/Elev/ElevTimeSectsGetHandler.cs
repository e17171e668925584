/*
 * Converts one data item into JSON for the elevator time-section query. GroupID, GroupName and
 * Remark are copied from the item through dynamic binding, so a missing member fails at runtime.
 * The group's time-section list is then fetched from the time-section service and attached before
 * serialising.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Elev;
using ALROREN.Elev.TimeSect;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs.Elev
{
    /// <summary>
    /// 获取时间段信息
    /// </summary>
    public class ElevTimeSectsGetHandler : DefaultHandler
    {
        public ElevTimeSectsGetHandler(ServiceItemElement config)
            : base(config)
        {
        }

        protected override JObject ConvertTo(object item)
        {
            dynamic data = item;
            TimeSectMModel model = new TimeSectMModel();
            model.GroupID = data.GroupID;
            model.GroupName = data.GroupName;
            model.Remark = data.Remark;

            // A new factory and service are created on each call, so every converted item triggers
            // its own lookup by GroupID.
            ElevFactory elevFactory = new ElevFactory();
            ITimeSectService timeSectService = elevFactory.GetService<ITimeSectService>();
            model.TimeSects = timeSectService.GetTimeSectDList(model.GroupID);

            return model.ToJson();
        }
    }
}
