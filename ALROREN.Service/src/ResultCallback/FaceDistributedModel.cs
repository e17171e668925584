/*
 * Serializable model of a device's face-data download progress. DisplayMessage combines the
 * counts, task status and Message into one readable line.
 */
using System;
using System.Collections.Generic;

namespace ALROREN.Service.ResultCallback
{
	[Serializable]
    public class FaceDistributedModel
	{
		public string ControllerNo
		{
			get;
			set;
		}

		public bool IsCompleted
		{
			get;
			set;
		}

		public int Total
		{
			get;
			set;
		}

		public int DoneCount
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}

        public string DoloadStr
        {
            get;
            set;
        }

        public string DisplayMessage
        {
            get
            {
                // With Total of 0 or less, only the device and Message are shown; otherwise the
                // text depends on FaceTaskStatus.
                if (Total > 0)
                {
                    var status = string.Empty;
                    if (this.FaceTaskStatus == FaceTaskStatus.Prepare)
                    {
                        status = "准备";
                    }
                    else if (FaceTaskStatus == FaceTaskStatus.Doing)
                    {
                        status = "进行中";
                    }
                    else if (FaceTaskStatus == FaceTaskStatus.Success)
                    {
                        status = "完成";
                    }
                    else if (FaceTaskStatus == FaceTaskStatus.Failure)
                    {
                        // Failure reports the remainder as failed: Total 10 and DoneCount 7 give 7
                        // succeeded and 3 failed.
                        return String.Format("设备{0}，{3}人脸数据：{1}条下载成功，{2}条下载失败!",ControllerNo, DoneCount, Total-DoneCount, DoloadStr);
                    }

                    // Prepare, Doing and Success share this progress format, for example 7/10. Any
                    // other status leaves the status text empty.
                    return String.Format("设备{0}，{4}人脸数据：{1}/{2}，状态：{3}。",  ControllerNo, DoneCount, Total, status,DoloadStr);
                }
                else
                {
                    return String.Format("设备{0}，{1}", ControllerNo, Message);
                }
            }
        }

        public FaceTaskStatus FaceTaskStatus
        {
            get;
            set;
        }

        public List<string> DownloadFailureMsg
        {
            get;
            set;
        }
	}
}
