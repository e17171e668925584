/*
 * Builds the response for a park-parameter query: the base class supplies the result rows, and
 * this handler copies a row's fields as strings into one JSON object, adds a card-month limit from
 * a system-info service, then appends two application settings. Any failure becomes a 500
 * response.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkParamsGetHandler : SqlHandlerBase
    {
        public ParkParamsGetHandler(ServiceItemElement config) : base(config){ }

        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            ResJsonPacket res = new ResJsonPacket();
            try
            {
                res.Status = true;
                res.Code = 200;

                var data = new JObject();
                // Data is attached before it is filled, so if a later step throws, the error
                // response still carries whatever keys were already written.
                res.Data = data;
                if (list.Count() > 0)
                {
                    // Every row writes the same keys, so with several rows only the last row's
                    // values remain; with no rows, only the two settings are returned.
                    foreach (dynamic item in list)
                    {
                        data["FreeLeaveMinutes"] = item.FreeLeaveMinutes.ToString();
                        data["FreeMinutes"] = item.FreeMinutes.ToString();
                        data["HourCharged"] = item.HourCharged.ToString();
                        data["InvoiceOnlyForCurrentMonth"] = item.InvoiceOnlyForCurrentMonth.ToString();
                        data["EinvoiceExpirationData"] = item.EinvoiceExpirationData.ToString();

                        var x = new ALROREN.Pub.PubFactory();
                        var service = x.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService>();
                        data["MCardExtensionMaxMonths"] = service.GetMaxMCardChargeMonths();
                        data["RestrictDaysToMCardExpiration"] = item.RestrictDaysToMCardExpiration.ToString();
                        data["MaxEInvoinceOpenAmount"] = item.MaxEInvoinceOpenAmount.ToString();
                        data["MaxOrderQtyInEveryEInvoince"] = item.MaxOrderQtyInEveryEInvoince.ToString();
                        data["MCarChargeWithoutTempFee"] = item.MCarChargeWithoutTempFee.ToString();
                    }
                }
                // These two settings are added whether or not any rows came back.
                data["ParkPriceRule"] = ConfigurationManager.AppSettings["ParkPriceRule"];
                data["BusinessHours"] = ConfigurationManager.AppSettings["BusinessHours"];
            }
            catch (Exception e)
            {
                // Any exception ends here, whether from a row field or from the service call.
                res.Code = 500;
                res.Status = false;
                res.Message = e.Message;
            }
            return res;
        }
    }
}
