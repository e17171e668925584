// Stand-in for the center's SOAP web services: the answer to each operation of the contracts in
// lib/ALROREN.Center (ParkService, ShakeSoap, IFileWebServices, NotifyDataService, ReportDataService,
// IoWebServiceSoap). Every answer is a well-formed success carrying what the caller reads, except
// the payment operations, which answer "not paid" until a test marks the order paid (POST /test/paid).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace CenterStandIn
{
    public static class Operations
    {
        /// <summary>A real 1x1 PNG, the picture the file service hands out.</summary>
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        public static IEnumerable<XElement> Answer(SoapCall call)
        {
            string op = call.Operation;
            switch (op)
            {
                // ParkService (车安通云平台)
                case "HeartBeat2":
                case "UploadOutData2":
                case "UploadAbnormalOutData":
                case "UploadParkLotInfo":
                case "UploadOutdoorDetectionDev":
                case "UpdateBerthMap":
                case "RequestIntercom":
                case "NoticeUnlockCar":
                case "AddVisitorOrder":
                case "SubmitParkChargeInfo":
                case "UnifiedPayNoPswRefund":
                // NotifyDataService, ReportDataService
                case "NotifyParkGateState":
                case "NotifyGateStatus":
                case "NotifyGateFault":
                case "NotifyParkGateFault":
                case "NotifyParkLicensePlateFault":
                case "NotifyAcssDoorStatus":
                case "NotifyAcssDoorFault":
                case "PushParkingDeleteInfos":
                    return Result(op, ResResult(0, "成功"));
                case "UploadInData4":
                    // the cloud answers its view of the car in ErrMsg (JSON): no password-free payment here
                    return Result(op, ResResult(0, new JsonObject
                    {
                        ["cardInId"] = call.Text("cardInId"),
                        ["payNoPsw"] = "0",
                        ["payNoPswStatus"] = "0"
                    }.ToJsonString(Program.JsonOptions)));
                case "GetDynamicInQrcode":
                    return Qrcode(op, "/qr/in", call, "areaId", "deviceId");
                case "GetDynamicOutQrcode":
                    return Qrcode(op, "/qr/out", call, "areaId", "deviceId");
                case "GetParkPayQrcode":
                    return Qrcode(op, "/qr/parkpay", call, "areaId");
                case "GetSelfFindCarQrcode":
                    return Qrcode(op, "/qr/findcar", call, "areaId", "deviceId");
                case "GetBusinessFixedQrcode":
                    return Qrcode(op, "/qr/business", call, "areaId", "businessCode", "tollDevId", "discountId");
                case "GetUnifiedReceivablesQrcode":
                    {
                        XElement order = call.Argument("order");
                        string url = Url("/qr/receivables", "areaId", Child(order, "AreaID"), "orderNo", Child(order, "OrderNo"));
                        return Result(op, ResResult(0, url, CopyAs(order, "Data")));
                    }
                case "WxMicroPay":
                case "AlipayMicroPay":
                case "UnifiedPayNoPsw":
                    return Result(op, Pay(call.Argument("order")));
                case "OpenEInvoice":
                    return Result(op, EInvoice(call.Argument("invoice")));

                // ShakeSoap (一卡通中心)
                case "Add":
                case "Update":
                    return Result(op, "true");
                case "DeleteFaceData":
                case "LogoutFaceData":
                case "ToBlack":
                case "ToWhile":
                    return new XElement[0];
                case "FaceDistributed":
                    return Result(op, Json("1", call.Text("uuId"), "人脸下发成功"));
                case "GetDoorBluetooth":
                    return Result(op, Program.DoorBluetooth.ToJsonString(Program.JsonOptions));
                case "GetDynamicQRCode":
                    {
                        DateTime expiry = DateTime.Now.AddMinutes(1);
                        var data = new JsonObject
                        {
                            ["qrcode"] = Url("/qr/card", "cardNo", call.Text("cardNo"), "t", expiry.ToString("yyyyMMddHHmmss")),
                            ["validTime"] = "60",
                            ["qrcodeExpiryDate"] = expiry.ToString("yyyy-MM-dd HH:mm:ss")
                        };
                        return Result(op, Json("1", data.ToJsonString(Program.JsonOptions), "成功"));
                    }
                case "GetDynamicQRCodeByDev":
                    return Result(op, Json("1", Url("/qr/door", "dev", call.Text("devDoorNo"),
                        "t", DateTime.Now.ToString("yyyyMMddHHmmss")), "成功"));
                case "GetStaticQRCodeByCardID":
                    return Result(op, Json("1", Url("/qr/card", "cardId", call.Text("cardId")), "成功"));
                case "RegisterGuest2":
                case "RegisterGuest3":
                    {
                        string orderNo = "G" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        return Result(op, Json("1", Url("/qr/guest", "orderNo", orderNo), orderNo));
                    }

                // IFileWebServices (文件服务)
                case "Load":
                    return new XElement[0];
                case "GetImg":
                case "GetImgUrl":
                    return Result(op, Images(call.Argument("req")));
                case "GetSnap":
                    return Result(op,
                        Soap.E("ResStatus", 1), Soap.E("ResStatusDesc", "成功"),
                        Soap.E("ImgPath", Url("/snap", "parkLotNo", call.Text("parkLotNo"))));
                case "UpdateLed":
                case "SetBookingLed":
                case "SetLedRemain":
                case "SetParkingLightStatus":
                    return Result(op, Soap.E("ResStatus", 1), Soap.E("ResStatusDesc", "成功"));

                // IoWebServiceSoap (商场系统): the JSON answer goes back in the ref argument strResult
                case "queryBillInfo":
                    {
                        JsonObject req = JsonNode.Parse(call.Text("strRequestParam") ?? "{}").AsObject();
                        JsonObject bill = Bills.Find((string)req["sktno"], (string)req["jlbh"]);
                        return RefResult(op, "true", bill.ToJsonString(Program.JsonOptions));
                    }
                case "queryCarNoInfo":
                    {
                        JsonObject req = JsonNode.Parse(call.Text("strRequestParam") ?? "{}").AsObject();
                        return RefResult(op, "true", Bills.FindByCar((string)req["CarNo"]).ToJsonString(Program.JsonOptions));
                    }
                case "SetUseInfo":
                    return RefResult(op, "true", new JsonObject { ["ReStatus"] = "11", ["ReMsg"] = "成功" }.ToJsonString(Program.JsonOptions));
            }
            throw new NotSupportedException("operation not known to the stand-in: " + op);
        }

        private static IEnumerable<XElement> Result(string op, params object[] content)
        {
            return new[] { Soap.E(op + "Result", content) };
        }

        private static IEnumerable<XElement> RefResult(string op, string result, string strResult)
        {
            return new[] { Soap.E(op + "Result", result), Soap.E("strResult", strResult) };
        }

        private static object[] ResResult(int errCode, string errMsg, XElement data = null)
        {
            return new object[] { Soap.E("ErrCode", errCode), Soap.E("ErrMsg", errMsg), data };
        }

        /// <summary>The Shake service's JSON text answer: {"Result":..,"Data":..,"Desc":..}.</summary>
        private static string Json(string result, string data, string desc)
        {
            return new JsonObject { ["Result"] = result, ["Data"] = data, ["Desc"] = desc }.ToJsonString(Program.JsonOptions);
        }

        private static IEnumerable<XElement> Qrcode(string op, string path, SoapCall call, params string[] args)
        {
            var pairs = new List<string>();
            foreach (string a in args)
            {
                pairs.Add(a);
                pairs.Add(call.Text(a));
            }
            // On success the QR-code content travels in ErrMsg, as the callers read it.
            return Result(op, ResResult(0, Url(path, pairs.ToArray())));
        }

        private static string Url(string path, params string[] pairs)
        {
            var query = new List<string>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                query.Add(pairs[i] + "=" + Uri.EscapeDataString(pairs[i + 1] ?? ""));
            }
            return Program.BaseUrl + path + (query.Count > 0 ? "?" + string.Join("&", query) : "");
        }

        private static string Child(XElement e, string name)
        {
            XElement c = e == null ? null : e.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            return c == null ? null : c.Value;
        }

        /// <summary>A copy of a received element under another name (in the service namespace), typed
        /// with xsi:type so that it reads back into ResResult.Data (declared object).</summary>
        private static XElement CopyAs(XElement e, string name, string xsiType = "OrderModel")
        {
            var copy = new XElement(Soap.Service + name, new XAttribute(Soap.Xsi + "type", xsiType));
            if (e != null)
            {
                copy.Add(e.Elements());
            }
            return copy;
        }

        private static void SetChild(XElement e, string name, string value)
        {
            XElement c = e.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            if (c == null)
            {
                e.Add(Soap.E(name, value));
            }
            else
            {
                c.RemoveAttributes();
                c.Value = value;
            }
        }

        /// <summary>A payment: "not paid" (ErrCode 1) until the order is marked paid, then the order back as paid.</summary>
        private static object[] Pay(XElement order)
        {
            string orderNo = Child(order, "OrderNo");
            if (string.IsNullOrEmpty(orderNo))
            {
                return ResResult(1, "订单号为空");
            }
            XElement data = CopyAs(order, "Data");
            if (!Payments.IsPaid(orderNo))
            {
                return ResResult(1, "订单未支付，等待用户付款", data);
            }
            SetChild(data, "Status", "Paid");
            SetChild(data, "TradeNo", Payments.TradeNo(orderNo));
            SetChild(data, "TradeTime", Payments.PaidTime(orderNo).ToString("yyyy-MM-ddTHH:mm:ss"));
            return ResResult(0, "支付成功", data);
        }

        /// <summary>The invoice asked for, issued (Status 1) with a code and a number.</summary>
        private static object[] EInvoice(XElement invoice)
        {
            XElement data = CopyAs(invoice, "Data", "EInvoiceModel");
            string stamp = DateTime.Now.ToString("MMddHHmmss");
            SetChild(data, "EInvoiceCode", "044001900111");
            SetChild(data, "EInvoiceNumber", stamp.Substring(2));
            SetChild(data, "Status", "1");
            return ResResult(0, "开票成功", data);
        }

        private static object[] Images(XElement req)
        {
            var list = new XElement(Soap.Service + "ImgPathDataLst");
            if (req != null)
            {
                foreach (XElement item in req.Descendants().Where(d => d.Name.LocalName == "ImgPath"))
                {
                    list.Add(Soap.E("ResImgPathData", new object[]
                    {
                        Soap.E("ImgPath", item.Value),
                        Soap.E("ImgPathData", Convert.ToBase64String(Png)),
                        Soap.E("ImgPathUrl", Url("/img", "path", item.Value))
                    }));
                }
            }
            return new object[] { Soap.E("ResStatus", 1), Soap.E("ResStatusDesc", "成功"), list };
        }
    }
}
