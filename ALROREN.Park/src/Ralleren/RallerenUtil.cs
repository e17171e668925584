/*
 * Sends form-encoded POST requests to RalleRen endpoints and turns their JSON replies into result
 * objects. Each method works in two stages: first the request is built and sent, then the response
 * is read, single quotes are rewritten as double quotes and the text is deserialized. Errors in
 * either stage are logged. The QR code query reports them through a failed result object, while
 * the token methods return null. Both token methods read the serial and secret from Config on
 * every call.
 */
using tordenia.os.Util;
using System;
using System.Net;

namespace ALROREN.Park.Ralleren
{
    /// <summary>
    /// Calls the RalleRen HTTP endpoints for tokens and dynamic QR codes. Endpoint addresses and
    /// credentials come from Config.
    /// </summary>
    public class RallerenUtil
    {
        /// <summary>
        /// 查询动态二维码
        /// </summary>
        /// <param name="model">请求数据实体</param>
        /// <returns></returns>
        public static RallerenQueryDynamicQrcode GetQueryDynamicQrcode(RallerenQueryDynamicQrcodeRequset model)
        {
            // Declared before the first try so the second stage can read the response that the
            // first stage obtained.
            System.Net.HttpWebResponse response = null;
            RallerenQueryDynamicQrcode qrcode;

            try
            {
                string execPath = Config.Get("RalleRen.QueryDynamicQrcode.Address");
                // Values go into the form body as they are, joined as key=value pairs separated by
                // &.
                string execData = string.Format("token={0}&laneId={1}&type={2}",
                    model.token, model.laneId, model.type);
                Logger.GetRoot().Info(string.Format("CMPark招商查询动态二维码，URL；{0} ----- data：{1}", execPath, execData));

                response = HttpHelper.CreatePostHttpResponse(execPath, //请求地址
                  execData,//请求数据
                  10000, //请求超时时间
                  "application/x-www-form-urlencoded",
                  null, null, null, null);
            }
            catch (System.Net.WebException ex)
            {
                Logger.GetRoot().Error("无法查询动态二维码", ex);
                // A failure is reported as a RallerenQueryDynamicQrcode built with false and a
                // message, so a failed request here does not yield null.
                return new RallerenQueryDynamicQrcode(false, "无法查询动态二维码"+ ex.Message);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("无法查询动态二维码", ex);
                return new RallerenQueryDynamicQrcode(false, "无法查询动态二维码"+ ex.Message);
            }
            try
            {
                string execResult = HttpHelper.GetResponseString(response);
                Logger.GetRoot().Debug("查询动态二维码返回数据：\r\n"+ execResult);
                // Swapping every single quote for a double quote lets the deserializer accept
                // single-quoted replies, but it also changes any apostrophe inside a value.
                execResult = execResult.Replace("'", "\"");
                Logger.GetRoot().Debug("查询动态二维码返回数据（单引号转双引号）：\r\n" + execResult);

                qrcode = ObjectFactory.JsonDeserialize<RallerenQueryDynamicQrcode>(execResult);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("无法查询动态二维码", ex);
                return new RallerenQueryDynamicQrcode(false, "无法查询动态二维码"+ ex.Message);
            }
            return qrcode;
        }
        /// <summary>
        /// Fetches a new token from the configured address using the server serial and secret, and
        /// returns null on any failure, including an empty or whitespace-only reply.
        /// </summary>
        public static RallerenToken GetToken()
        {
            RallerenToken token = new RallerenToken();
            try
            {
                string execAddress = tordenia.os.Util.Config.Get("ralleren.token.get");
                string execData = string.Format("serial={0}&secret={1}", Config.Get("ralleren.server.serial"), Config.Get("ralleren.server.secret"));
                // The logged line carries the serial but not the secret.
                Logger.GetRoot().Info(string.Format("招商CMPark获取token的请求:{0}\r\nserial={1}", execAddress, Config.Get("ralleren.server.serial")));

                HttpWebResponse response = null;
                try
                {
                    response = HttpHelper.CreatePostHttpResponse(execAddress, //请求地址
                        execData,//请求数据
                        10000, //请求超时时间
                        "application/x-www-form-urlencoded",
                        null, null, null, null);
                }
                catch (System.Net.WebException ex)
                {
                    Logger.GetRoot().Error("无法获取token", ex);
                    return null;
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("无法获取token", ex);
                    return null;
                }
                try
                {
                    string execResult = HttpHelper.GetResponseString(response);
                    if (!string.IsNullOrWhiteSpace(execResult))
                    {
                        Logger.GetRoot().Info("获取token返回数据：\r\n"+ execResult);
                        execResult = execResult.Replace("'", "\"");
                        Logger.GetRoot().Debug("获取token返回数据（单引号转双引号）：\r\n" + execResult);

                        token = ObjectFactory.JsonDeserialize<RallerenToken>(execResult);
                    }
                    else
                    {
                        // Thrown so that an empty reply reaches the catch below and ends in null,
                        // like other read failures.
                        throw new Exception("返回的数据为空！");
                    }

                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("无法获取token", ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers errors outside the two inner stages, such as reading
                // Config while building the request data.
                Logger.GetRoot().Error("获取token时出现错误", ex);
                return null;
            }
            return token;
        }

        /// <summary>
        /// Renews the given token with the serial and secret and returns null on any failure.
        /// Unlike GetToken it passes 50000 as the timeout argument instead of 10000 and has no
        /// empty-reply check, so an empty body goes straight to the deserializer.
        /// </summary>
        public static RallerenToken RefreshToken(string token)
        {
            RallerenToken t = new RallerenToken();
            try
            {
                string execAddress = Config.Get("ralleren.token.refresh");
                string execData = string.Format("token={0}&serial={1}&secret={2}",
                    token, Config.Get("ralleren.server.serial"), Config.Get("ralleren.server.secret"));
                Logger.GetRoot().Info(string.Format("招商CMPark刷新token的请求:{0}\r\nserial={1}", execAddress, Config.Get("ralleren.server.serial")));

                HttpWebResponse response = null;
                try
                {
                    response = HttpHelper.CreatePostHttpResponse(execAddress, //请求地址
                        execData,//请求数据
                        50000, //请求超时时间
                        "application/x-www-form-urlencoded",
                        null, null, null, null);
                }
                catch (System.Net.WebException ex)
                {
                    Logger.GetRoot().Error("无法刷新token", ex);
                    return null;
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("无法刷新token", ex);
                    return null;
                }
                try
                {
                    string execResult = HttpHelper.GetResponseString(response);
                    Logger.GetRoot().Debug("刷新token返回数据：\r\n" + execResult);
                    execResult = execResult.Replace("'", "\"");
                    Logger.GetRoot().Debug("刷新token返回数据（单引号转双引号）：\r\n" + execResult);

                    t = ObjectFactory.JsonDeserialize<RallerenToken>(execResult);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("无法刷新token", ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error("刷新token时出现错误", ex);
                return null;
            }
            return t;
        }

    }
}
