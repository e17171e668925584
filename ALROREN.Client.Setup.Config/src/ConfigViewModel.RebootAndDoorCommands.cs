/*
 * Exposes the reboot and access-door settings for data binding. Each string property reads and
 * writes the shared _config object and calls OnPropertyChanged only when the value actually
 * changes. Two lazily built lists supply the choices for the door command settings.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ALROREN.Client.Setup.Config.ViewModels
{
	public partial class ConfigViewModel : INotifyPropertyChanged
	{
		public string AutoRebootTime
		{
			get
			{
				return this._config.AutoRebootTime;
			}
			set
			{
				// Comparing first means that assigning the current value again leaves _config
				// untouched and raises no notification.
				if (value != this._config.AutoRebootTime)
				{
					this._config.AutoRebootTime = value;
					this.OnPropertyChanged("AutoRebootTime");
				}
			}
		}

		public string AutoRebootNoticeMobile
		{
			get
			{
				return this._config.AutoRebootNoticeMobile;
			}
			set
			{
				if (value != this._config.AutoRebootNoticeMobile)
				{
					this._config.AutoRebootNoticeMobile = value;
					this.OnPropertyChanged("AutoRebootNoticeMobile");
				}
			}
		}

		public IEnumerable<object> AcssDoorCtrlCmds
		{
			get
			{
				// The list is built on first read and cached in the field, so later reads return
				// the same list instance.
				if (this._acssDoorCtrlCmds == null)
				{
					this._acssDoorCtrlCmds = new List<object>();
					// Key and Value hold the same string, so whichever one a consumer displays or
					// stores gives the same text.
					this._acssDoorCtrlCmds.Add(new
					{
						Key = "0x2200",
						Value = "0x2200"
					});
					this._acssDoorCtrlCmds.Add(new
					{
						Key = "0x55AA",
						Value = "0x55AA"
					});
				}
				return this._acssDoorCtrlCmds;
			}
		}

		public string AcssDoorCtrlCmd
		{
			get
			{
				return this._config.AcssDoorCtrlCmd;
			}
			set
			{
				if (value != this._config.AcssDoorCtrlCmd)
				{
					this._config.AcssDoorCtrlCmd = value;
					this.OnPropertyChanged("AcssDoorCtrlCmd");
				}
			}
		}

		public IEnumerable<object> AcssDoorOpenCmds
		{
			get
			{
				if (this._acssDoorOpenCmds == null)
				{
					// This uses the same lazy caching as AcssDoorCtrlCmds, with its own two
					// entries.
					this._acssDoorOpenCmds = new List<object>();
					this._acssDoorOpenCmds.Add(new
					{
						Key = "0x2201",
						Value = "0x2201"
					});
					this._acssDoorOpenCmds.Add(new
					{
						Key = "0xAA55",
						Value = "0xAA55"
					});
				}
				return this._acssDoorOpenCmds;
			}
		}

		public string AcssDoorOpenCmd
		{
			get
			{
				return this._config.AcssDoorOpenCmd;
			}
			set
			{
				if (value != this._config.AcssDoorOpenCmd)
				{
					this._config.AcssDoorOpenCmd = value;
					this.OnPropertyChanged("AcssDoorOpenCmd");
				}
			}
		}
	}
}
