/*
 * Turns one exit record, passed as a dictionary read through dynamic member access, into a JSON
 * object with five fields for the base handler to use. Null values become empty strings, and the
 * exit photo is mapped through CarUtil.
 */
using System.Collections.Generic;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    ///我们定制的车辆进出信息
    /// </summary>
    public class ParkOutInfoHandler : DefaultHandler
    {
        public ParkOutInfoHandler(ServiceItemElement config)
            : base(config)
        {

        }

        protected override Newtonsoft.Json.Linq.JObject ConvertTo(object item)
        {
            // Items that are not string-keyed dictionaries give null instead of a JSON object.
            var dict = item as IDictionary<string, object>;
            if (dict == null)
                return null;

            dynamic record = item;
            var o = new JObject();

            // Each null field is written as "" so the output always has all five keys.
            if (record.numno != null)
                o["numno"] = record.numno;
            else
                o["numno"] = "";

            if (record.carno != null)
                o["carno"] = record.carno;
            else
                o["carno"] = "";

            if (record.entertime != null)
                o["entertime"] = record.entertime;
            else
                o["entertime"] = "";

            if (record.exittime != null)
                o["exittime"] = record.exittime;
            else
                o["exittime"] = "";

            // Only the exit photo is transformed; its stored value is passed to
            // GetCarPostionImgUrl and the result is stored instead.
            if (record.photoout != null)
                o["photoout"] = ALROREN.Park.Car.CarUtil.GetCarPostionImgUrl(record.photoout);
            else
                o["photoout"] = "";
            return o;
        }
    }
}
