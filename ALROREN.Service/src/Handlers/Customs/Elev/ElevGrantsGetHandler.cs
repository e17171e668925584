/*
 * Converts one item into a GrantMModel JSON object. The object holds the item's GrantID, GrantName
 * and Remark, plus the detail list that IGrantService returns for that GrantID.
 */
using ALROREN.Elev;
using ALROREN.Elev.Grant;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs.Elev
{
    public class ElevGrantsGetHandler : DefaultHandler
    {
        public ElevGrantsGetHandler(ServiceItemElement config)
            : base(config)
        {}

        protected override JObject ConvertTo(object item)
        {
            GrantMModel g = new GrantMModel();
            // Members are bound at runtime through dynamic, so an item lacking one of these
            // properties throws during conversion.
            g.GrantID = ((dynamic)item).GrantID;
            g.GrantName = ((dynamic)item).GrantName;
            g.Remark = ((dynamic)item).Remark;
            ElevFactory f = new ElevFactory();
            IGrantService gf = f.GetService<IGrantService>();
            g.Grants = gf.GetGrantDList(g.GrantID);

            return g.ToJson();
        }
    }
}
