/*
 * Exposes parts of the morning and afternoon check times, held in the shared _config object, as
 * bindable string properties. Each getter returns the stored string directly. Each setter trims
 * the incoming text, and only when the trimmed text differs from the stored value does it store it
 * and raise OnPropertyChanged with the property's name.
 */
using System;
using System.ComponentModel;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    /// <summary>
    /// 配置视图模型
    /// </summary>
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region 上午正点检查结束时间（分钟）

        /// <summary>
        /// 上午正点检查结束时间分钟部分
        /// </summary>
        public string AmCheckEndMininterval        		
        {
            get
            {
                return _config.AmCheckEndMininterval;
            }
            set
            {
                // The comparison uses the trimmed value, so entering " 30 " when "30" is already
                // stored changes nothing and raises no notification. A null value throws here
                // because Trim is called on it.
                if (value.Trim() != _config.AmCheckEndMininterval)
                {
                    _config.AmCheckEndMininterval = value.Trim();
                    // The name string must match the property name exactly, or bound controls will
                    // not refresh.
                    OnPropertyChanged("AmCheckEndMininterval");
                }
            }
        }

        #endregion

        #region 开始下午正点检测时间（小时）和时间间隔（分）

        /// <summary>
        /// 下午开始检查正点时间小时部分（24小时制）
        /// </summary>
        public string PmCheckStartHourinterval        
        {
            get
            {
                return _config.PmCheckStartHourinterval;
            }
            set
            {
                // This setter follows the same trim-and-compare rule, so edits that only add
                // whitespace never reach _config.
                if (value.Trim() != _config.PmCheckStartHourinterval)
                {
                    _config.PmCheckStartHourinterval = value.Trim();
                    OnPropertyChanged("PmCheckStartHourinterval");
                }
            }
        }

        /// <summary>
        /// 下午开始检查正点时间分钟部分
        /// </summary>
        public string PmCheckStartMininterval        		
        {
            get
            {
                return _config.PmCheckStartMininterval;
            }
            set
            {
                if (value.Trim() != _config.PmCheckStartMininterval)
                {
                    _config.PmCheckStartMininterval = value.Trim();
                    OnPropertyChanged("PmCheckStartMininterval");
                }
            }
        }

        #endregion

        #region 结束下午正点检查时间（小时）

        /// <summary>
        /// 下午正点检查结束时间的小时部分（24小时）
        /// </summary>
        public string PmCheckEndHourinterval        		
        {
            get
            {
                return _config.PmCheckEndHourinterval;
            }
            set
            {
                if (value.Trim() != _config.PmCheckEndHourinterval)
                {
                    // Only leading and trailing whitespace is removed; otherwise the text is
                    // stored as typed.
                    _config.PmCheckEndHourinterval = value.Trim();
                    OnPropertyChanged("PmCheckEndHourinterval");
                }
            }
        }

        #endregion
    }
}
