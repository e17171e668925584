/*
 * The base provider makes no external calls. GetScoreCard returns null, and validate, commit and
 * cancel all return true. The TelneVia subclass overrides getting and cancelling. GetScoreCard
 * sends plate, card and day/night time and amount values to TelneViaService.ProcParkingFee, then
 * maps the JSON reply into a ScoreDataModel. CancelScoreCard looks up the order, lists unused
 * score records for its card and workstation, and cancels each one remotely before deleting it
 * locally. Any reply whose shakeFlag is not "1" becomes an exception carrying resultMessage.
 * Validate and Commit are inherited, so they still return true.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;
using ALROREN.Pub.TelneVia;
using ALROREN.Pub;
using ALROREN.Center.Comm;
using ALROREN.AB.Recharge;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.ScoreCard
{
    public class ScoreCardProvider
    {
        /// <summary>
        /// Default is null, which means no score card data.
        /// </summary>
        public virtual ScoreDataModel GetScoreCard(ScoreCardGetParameter p)
        {
            return null;
        }
        public virtual bool ValidateScoreCard(ScoreDataModel p)
        {
            return true;
        }
        public virtual bool CommitScoreCard(ScoreDataModel p)
        {
            return true;
        }

        public virtual bool CancelScoreCard(string orderNo)
        {
            return true;
        }
    }

    public class ScoreCardProviderTelneVia : ScoreCardProvider
    {
        public override ScoreDataModel GetScoreCard(ScoreCardGetParameter p)
        {
            TelneViaService service = ObjectFactory.GetService<TelneViaService>();

            // Amounts are sent as text with two decimals; 12.5 becomes "12.50". ReadDbSet.PlazaId
            // is passed in two argument positions.
            string jsonRtn = service.ProcParkingFee("4", "01"
                    , p.LicensePlate
                    , ReadDbSet.PlazaId
                    , p.ScoreCardId
                    , p.ScoreCardType.ToString()
                    , ""
                    , ReadDbSet.PlazaId
                    , p.DayPayTime, p.NightPayTime, p.DayPaySum.ToString("F2"), p.NightPaySum.ToString("F2"));

            JObject jo = JObject.Parse(jsonRtn);
            // Any shakeFlag other than "1" aborts, and the remote resultMessage becomes the
            // exception text.
            if (jo["shakeFlag"].ToString() != "1")
            {
                throw new Exception(jo["resultMessage"].ToString());
            }

            // Card, score card, workstation and operator fields are copied from the request. The
            // order number, pay number and amounts come from the reply, so the result holds the
            // values the remote side returned.
            return new ScoreDataModel()
            {
                CardID = p.CardId,
                CardNo = p.CardNo,
                ScoreCardId = p.ScoreCardId,
                WorkStationNo = p.WorkStationNo,
                OperId = p.OperId,
                OrderNo = jo["glideNo"].ToString(),
                CompanyNo = jo["companyNo"].ToString(),
                InputStr = jo["inputStr"].ToString(),
                OrderTime = jo["orderTime"].ToString(),
                PayNo = jo["payNo"].ToString(),
                DayPaySum = Convert.ToDecimal(jo["dayPaySum"].ToString()),
                NightPaySum = Convert.ToDecimal(jo["nightPaySum"].ToString()),
                DayPayTime = Convert.ToInt32(jo["dayPayTime"].ToString()),
                NightPayTime = Convert.ToInt32(jo["nightPayTime"].ToString())
            };
        }

        public override bool CancelScoreCard(string orderNo)
        {
            ParkFactory factory = new ParkFactory();
            IScoreCardService service = factory.GetService<IScoreCardService>();
            ALROREN.Park.Order.IOrderService ps = factory.GetService<ALROREN.Park.Order.IOrderService>();
            PubFactory pfactory = new PubFactory();
            TelneViaService service1 = ObjectFactory.GetService<TelneViaService>();

            // Only the order's card, workstation and plate are used below.
            OrderModel order = ps.GetOrder(orderNo);
            // A missing order is treated as nothing to cancel: it logs a warning and reports
            // success.
            if (order == null)
            {
                tordenia.os.Util.Logger.GetRoot().Warn(string.Format("{0}订单不存在", orderNo));
                return true;
            }

            List<ScoreDataModel> list = service.GetUnusedScoreData(order.CardID, order.WorkStationNo);
            // No unused records also counts as success, with no remote call.
            if (list == null || list.Count == 0)
            {
                return true;
            }

            // Each record is cancelled remotely before its local row is deleted. If a reply fails,
            // the exception stops the loop, so earlier records stay deleted while the failing one
            // and later ones remain.
            foreach (var item in list)
            {
                string jsonRtn = service1.CancelParkingFee("5", item.PayNo
                    , order.LicensePlate
                    , ReadDbSet.PlazaId
                    , item.ScoreCardId
                    , item.OrderNo
                    , ReadDbSet.PlazaId
                    );

                JObject jo = JObject.Parse(jsonRtn);
                if (jo["shakeFlag"].ToString() != "1")
                {
                    throw new Exception(jo["resultMessage"].ToString());
                }

                service.DeleteScoreData(item.AutoId);
            }

            return true;
        }
    }
}
