/*
 * Serves log files to a client in pieces. A first request with row index 0 collects one day's
 * files from an allowed directory and zips them into the UploadTemp folder under the application
 * base. It then returns the first chunk of that zip. Later requests name the zip and ask for
 * further chunks by index. GetFileContent reads each chunk as raw bytes and sends it as a hex
 * string along with the chunk index, the total chunk count and a FileExists code. The zip is
 * deleted only when index Total-1 is read, so the client must request up to that index.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取系统日志
    /// </summary>
    public class PubSystemLogGetHandler : HandlerBase
    {
        /// <summary>
        /// 管理基础信息业务处理类
        /// </summary>
        /// <param name="config"></param>
        public PubSystemLogGetHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 重写业务处理方法
        /// </summary>
        /// <param name="req">请求JSON数据包</param>
        /// <returns>响应JSON数据包</returns>
		public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            res.Data = new JObject();                    

            ReqJsonPacketBase rj = req as ReqJsonPacketBase;

            string logType = null;
            string workstationNo = null;
            string logDirectory = null;
            string logDate = null;            
            string fileName = null;
            int rowIndex = 0;
            // Default chunk size in bytes; a pagesize of 0 makes GetFileContent return the whole
            // file as one chunk.
            int pageSize = 100000;

            if (rj.Data["LogType"] != null && rj.Data["LogType"].ToString() != "")
            {
                logType = rj.Data["LogType"].ToString();
            }
            if (rj.Data["WorkstationNo"] != null && rj.Data["WorkstationNo"].ToString() != "")
            {
                workstationNo = rj.Data["WorkstationNo"].ToString();
            }
            if (rj.Data["LogDirectory"] != null && rj.Data["LogDirectory"].ToString() != "")
            {
                logDirectory = rj.Data["LogDirectory"].ToString();
            }
            if (rj.Data["LogDate"] != null && rj.Data["LogDate"].ToString() != "")
            {
                logDate = rj.Data["LogDate"].ToString();
            }
            if (rj.Data["FileName"] != null && rj.Data["FileName"].ToString() != "")
            {
                fileName = rj.Data["FileName"].ToString();
            }
            // A value that is present but empty keeps the default; an unparsable one rejects the
            // request.
            if (rj.QueryFormat != null && rj.QueryFormat["rowindex"].ToString() != "" && !int.TryParse(rj.QueryFormat["rowindex"].ToString(), out rowIndex))
            {
                throw new Exception("日志块索引无效");
            }
            if (rj.QueryFormat != null && rj.QueryFormat["pagesize"].ToString() != "" && !int.TryParse(rj.QueryFormat["pagesize"].ToString(), out pageSize))
            {
                throw new Exception("日志块大小无效");
            }

            // Zips built on the first request and the files read back by later requests both live
            // in this one folder.
            string tempPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\UploadTemp";

            // These checks run before the try block, so their exceptions leave Handle instead of
            // becoming a 500 response.
            if (rowIndex > 0)
            {
                #region 读取文件

                if (string.IsNullOrEmpty(fileName))
                {
                    throw new Exception("日志文件名为空");
                }

                #endregion
            }
            else
            {
                #region 获取日志文件

                if (string.IsNullOrEmpty(logType))
                {
                    throw new Exception("日志类型为空");
                }
                if (string.IsNullOrEmpty(logDirectory))
                {
                    throw new Exception("日志目录为空");
                }
                if (string.IsNullOrEmpty(logDate))
                {
                    throw new Exception("日志日期为空");
                }
                DateTime logDateTime;
                // The parsed value is unused; the check only ensures logDate has the exact
                // yyyy-MM-dd form that GetLogFile compares as a string.
                if (!DateTime.TryParseExact(logDate, "yyyy-MM-dd", new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out logDateTime))
                {
                    throw new Exception("日志日期的格式错误");
                }

                #endregion
            }

            try
            {
                if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);

                if (rowIndex > 0)
                {
                    //从文件中读取
                    fileName = string.Format(@"{0}\{1}", tempPath, Path.GetFileName(fileName));
                    // fileName was rebuilt from only its last segment, so any directory part the
                    // client sends is dropped and only a file directly in UploadTemp is opened.
                    if (!File.Exists(fileName))
                    {
                        res.Data["FileExists"] = "2";
                        throw new Exception("文件不存在");
                    }
                    // GetFileContent fills res.Total, which the next check uses; a 250000-byte zip
                    // with pagesize 100000 gives Total 3, so reading index 2 deletes it.
                    GetFileContent(fileName, rowIndex, pageSize, res);
                    if(rowIndex == res.Total-1)
                    {
                        //读取到最后一包，删除文件
                        File.Delete(fileName);
                    }
                }
                else
                {
                    //搜索日志文件并压缩为zip文件
                    // Only a folder that pub/workstation/get lists is read: the service's own log folder or a
                    // workstation's mapped directory.
                    bool listed = logDirectory == Path.Combine(Directory.GetCurrentDirectory(), "log");
                    using (DbContext db = new DbContext(Conn))
                    {
                        // The count query runs only when the path is not the service's own log
                        // folder, whose test is an exact string match.
                        listed = listed || db.GetSingle<int>("select count(*) from Park_WorkStation where MappedDirectory = @dir", new SqlParameter("@dir", logDirectory)) > 0;
                    }
                    if (!listed || !Directory.Exists(logDirectory))
                    {
                        res.Data["FileExists"] = "1";
                        throw new Exception("无法在基础数据服务中找到目录");
                    }
                    // A null workstationNo concatenates as empty, so logType A gives A__ followed
                    // by a yyyyMMddHHmmss stamp.
                    string zipName = tempPath + @"\" + logType + "_" + workstationNo + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                    string[] fileList = GetLogFile(logDirectory, logDate);
                    // The boolean result is ignored; an empty file list or a failed zip both
                    // surface as the missing file checked next.
                    ZipLogFile(fileList, zipName);
                    if (File.Exists(zipName))
                    {
                        GetFileContent(zipName, 0, pageSize, res);
                    }
                    else
                    {
                        res.Data["FileExists"] = "2";
                        throw new Exception("请求的日志不存在");
                    }
                }

                res.Code = 200;
                res.Status = true;
            }
            catch (Exception ex)
            {
                // Any FileExists code set before the throw stays in res.Data next to the message.
                Logger.GetRoot().Error("获取系统日志时出现错误：", ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Returns files, not subdirectories, directly inside path whose creation or last-write
        /// local date formats to logDate; a missing directory yields an empty array.
        /// </summary>
        private string[] GetLogFile(string path, string logDate)
        {
            List<string> list = new List<string>();
            if (Directory.Exists(path))
            {
                string[] files = Directory.GetFileSystemEntries(path); 
                foreach (string file in files)
	            {
                    if (Directory.Exists(file))
                    {
                        continue;
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(file);
                        if (!(fi.CreationTime.Date.ToString("yyyy-MM-dd") == logDate ||
                            fi.LastWriteTime.Date.ToString("yyyy-MM-dd") == logDate))
                        {
                            continue;
                        }
                        list.Add(file);
                    }
	            }
            }
        
            return list.ToArray();
        }

        private bool ZipLogFile(string[] logfileList, string zipFileName)
        {
            // Returns false without creating a zip when no files match, and turns any exception
            // from ZipHelper into false.
            if (logfileList.Length == 0) return false;

            ZipHelper z = new ZipHelper();
            try
            {
                return z.ZipManyFilesOrDictorys(logfileList, zipFileName);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes chunk pageIndex of pagesize bytes into ret as a hex string, with the chunk count
        /// in ret.Total.
        /// </summary>
        private void GetFileContent(string fileName, int pageIndex, int pagesize, ResJsonPacket ret)
        {
            FileStream fs = new FileStream(fileName, FileMode.Open);
            try
            {
                string buf = "";
                int len = pagesize;
                string[] fileNames = fileName.Split(new char[] { '/', '\\' });

                // Trims the last chunk: with length 250000 and pagesize 100000, index 2 gives len
                // 250000 - 200000 = 50000.
                if (pageIndex * pagesize + pagesize > fs.Length) { len = (int)fs.Length - pageIndex * pagesize; }
                // Pagesize 0 means one chunk holding the whole file; resetting it here keeps the
                // seek and the Total division below off zero.
                if (pagesize == 0) { pagesize = (int)fs.Length; len = pagesize; }

                byte[] buffer = new byte[len];
                if (pageIndex > 0)
                    fs.Seek(pageIndex * pagesize, SeekOrigin.Begin);

                fs.Read(buffer, 0, len);

                // Each byte becomes two hex digits once the dashes are removed, so the text is
                // twice the chunk length.
                buf = BitConverter.ToString(buffer).Replace("-", "");

                ret.Data["PageData"] = buf;
                ret.Data["FileName"] = fileNames[fileNames.Length - 1];
                ret.Data["FileExists"] = "0";
                ret.RowIndex = pageIndex;
                // Total is the ceiling of length over pagesize: 250000 / 100000 is 2 with a
                // remainder, so 3.
                if (fs.Length % pagesize > 0) ret.Total = (int)fs.Length / pagesize + 1;
                else ret.Total = (int)fs.Length / pagesize;
            }
            finally
            {
                // Closing in finally releases the file before Handle may delete it.
                fs.Close();
            }
        }
    }
}
