/*
 * Defines the toll-device entity, a plain property bag with one private field per property. It
 * inherits EntityBase, so its GetList and GetInfo can fill it from query results by matching
 * column names to these property names.
 */
using System;

namespace ALROREN.Park.Entity
{
    /// <summary>
    /// Passing its own type to EntityBase gives static helpers that return Park_TollDevice
    /// instances.
    /// </summary>
    public class Park_TollDevice:EntityBase<Park_TollDevice>
    {
        #region Model
        /// <summary>
        /// A parameterless constructor is required by the new() constraint on EntityBase.
        /// </summary>
        public Park_TollDevice()
		{}
		#region Model
		private int _tolldevid;
		private int _deviceid;
		private string _devicename;
		private string _workstationno;
		private int _commtype;
		private string _channel;
		private int _address;
		private int _businessid;
		private int _siteid;
		private string _remark;
		private int _coperid;
		private DateTime _cdatetime;
		private int _lmoperid;
		private DateTime _lmdatetime;
		/// <summary>
		/// Property names must match column names exactly for the reflection-based fill to set
		/// them.
		/// </summary>
		public virtual int TollDevID
		{
			set{ _tolldevid=value;}
			get{return _tolldevid;}
		}
		public virtual int DeviceID
		{
			set{ _deviceid=value;}
			get{return _deviceid;}
		}
		public virtual string DeviceName
		{
			set{ _devicename=value;}
			get{return _devicename;}
		}
		public virtual string WorkStationNo
		{
			set{ _workstationno=value;}
			get{return _workstationno;}
		}
		public virtual int CommType
		{
			set{ _commtype=value;}
			get{return _commtype;}
		}
		public virtual string Channel
		{
			set{ _channel=value;}
			get{return _channel;}
		}
		public virtual int Address
		{
			set{ _address=value;}
			get{return _address;}
		}
		public virtual int BusinessID
		{
			set{ _businessid=value;}
			get{return _businessid;}
		}
		public virtual int SiteID
		{
			set{ _siteid=value;}
			get{return _siteid;}
		}
		public virtual string Remark
		{
			set{ _remark=value;}
			get{return _remark;}
		}
		public virtual int COperID
		{
			set{ _coperid=value;}
			get{return _coperid;}
		}
		public virtual DateTime CDateTime
		{
			set{ _cdatetime=value;}
			get{return _cdatetime;}
		}
		public virtual int LMOperID
		{
			set{ _lmoperid=value;}
			get{return _lmoperid;}
		}
		public virtual DateTime LMDateTime
		{
			set{ _lmdatetime=value;}
			get{return _lmdatetime;}
		}
		#endregion Model
        #endregion  
    }
}
