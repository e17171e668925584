/*
 * Supplies the option lists for the configuration screen's combo boxes and exposes several
 * settings of _config as properties that notify on change. Each option list is built on first read
 * into its backing field, and that same list is returned on every later read. Every entry is an
 * anonymous object with a string Value and a display Name. The setting properties read and write
 * straight through to _config. They raise PropertyChanged under their own name only when the new
 * value differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.ComponentModel;
using Newtonsoft.Json;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        #region 组合框数据源
        public IEnumerable<Object> SystemTypes
        {
            get
            {
                // The list is built only while the field is null, so every read after the first
                // returns the same instance and any binding sees the same entries.
                if (_modes == null)
                {
                    _modes = new List<Object>();
                    _modes.Add(new {Value = "1", Name = "CS一卡通"});
                    _modes.Add(new { Value = "2", Name = "BS一卡通" });
                }
                return _modes;
            }
        }

        public IEnumerable<Object> PartnerCodes
        {
            get
            {
                if (_partnerCodes == null)
                {
                    _partnerCodes = new List<Object>();
                    // The first entry has an empty Value and Name, giving a blank choice ahead of
                    // the named partner code.
                    _partnerCodes.Add(new { Value = "", Name = "" });
                    _partnerCodes.Add(new { Value = "Aibee", Name = "Aibee" });
                }
                return _partnerCodes;
            }
        }

        public IEnumerable<Object> ParkLocationTypes
        {
            get
            {
                if (_parkLocationTypes == null)
                {
                    _parkLocationTypes = new List<Object>();
                    // Values are the strings "0" and "1", not numbers, so code that matches them
                    // against a setting must compare strings.
                    _parkLocationTypes.Add(new { Value = "0", Name = "车位" });
                    _parkLocationTypes.Add(new { Value = "1", Name = "车位分组" });
                }
                return _parkLocationTypes;
            }
        }

        public IEnumerable<Object> ParkGateOpenProtocols
        {
            get
            {
                if (_parkGateOpenProtocols == null)
                {
                    _parkGateOpenProtocols = new List<Object>();
                    // Entries are added in display order, and their Value strings run "0", "1" in
                    // that order.
                    _parkGateOpenProtocols.Add(new { Value = "0", Name = "协议1" });
                    _parkGateOpenProtocols.Add(new { Value = "1", Name = "协议2-增加操作员ID" });
                }
                return _parkGateOpenProtocols;
            }
        }

        public IEnumerable<Object> DownloadPictureTypesOnRegisterGuest
        {
            get
            {
                if (_downloadPictureTypesOnRegisterGuest == null)
                {
                    _downloadPictureTypesOnRegisterGuest = new List<Object>();
                    _downloadPictureTypesOnRegisterGuest.Add(new { Value = "0", Name = "身份证照片" });
                    _downloadPictureTypesOnRegisterGuest.Add(new { Value = "1", Name = "人脸照片" });
                }
                return _downloadPictureTypesOnRegisterGuest;
            }
        }

        public IEnumerable<Object> WorkModes
        {
            get
            {
                if (_workModes == null)
                {
                    _workModes = new List<Object>();
                    _workModes.Add(new { Value = "0", Name = "正常" });
                    _workModes.Add(new { Value = "1", Name = "调试" });
                }
                return _workModes;
            }
        }
        #endregion 组合框数据源

        /// <summary>
        /// 一卡系统类型
        /// </summary>
        public String SystemType
        {
            get { return _config.SystemType; }
            set
            {
                // String inequality compares by content, so assigning the text already stored
                // changes nothing and raises no event, which keeps two-way bindings from looping.
                if (value != _config.SystemType)
                {
                    _config.SystemType = value;
                    // The name passed must match the property name exactly, or views bound to
                    // SystemType are not refreshed.
                    OnPropertyChanged("SystemType");
                }
            }
        }

        /// <summary>
        /// 工作模式
        /// </summary>
        public String WorkMode
        {
            get { return _config.WorkMode; }
            set
            {
                // Same rule as SystemType: only a real change is written to _config and announced
                // as "WorkMode".
                if (value != _config.WorkMode)
                {
                    _config.WorkMode = value;
                    OnPropertyChanged("WorkMode");
                }
            }
        }

        /// <summary>
        /// 一卡通地址根地址
        /// </summary>
        public String SystemBaseAddress
        {
            get { return _config.SystemBaseAddress; }
            set
            {
                // The value is stored exactly as given, with no trimming, unlike
                // MidevelReginAddress below.
                if (value != _config.SystemBaseAddress)
                {
                    _config.SystemBaseAddress = value;
                    OnPropertyChanged("SystemBaseAddress");
                }
            }
        }

        #region 海信小区社区
        public string MidevelReginAddress
        {
            get { return _config.MidevelReginAddress; }
            set
            {
                // The check uses the untrimmed value. For example, setting " abc " while "abc" is
                // stored still writes "abc" and raises PropertyChanged. A null value throws at
                // Trim.
                if (value != _config.MidevelReginAddress)
                {
                    _config.MidevelReginAddress = value.Trim();
                    OnPropertyChanged("MidevelReginAddress");
                }
            }
        }
        #endregion 海信小区社区
    }
}
