/*
 * Fills plain entity objects from ADO.NET data by matching column names to public property names
 * through reflection. GetList builds one T per DataTable row, and GetInfo builds one T from the
 * reader's current row. Both hand every column to SetPropertyInfo, which first assigns the value
 * directly. If that assignment throws, it retries with the value converted to the property's type.
 */
namespace ALROREN.Park.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>
    /// 实体对象基类
    /// </summary>
    public class EntityBase<T> where T : new()
    {
        /// <summary>
        /// 转换成列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static IList<T> GetList(DataTable dt)
        {
            // Returns an empty list when the table has no rows. Columns that match no property are
            // skipped.
            IList<T> list = new List<T>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                T temp = new T();
                foreach (DataColumn dc in dt.Columns)
                {
                    EntityBase<T>.SetPropertyInfo(ref temp, dc.ColumnName, dt.Rows[i][dc.ColumnName]);
                }
                list.Add(temp);
            }
            return list;
        }

        /// <summary>
        /// 对属性赋值
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="key"></param>
        /// <param name="keyvalue"></param>
        /// <returns></returns>
        public static void SetPropertyInfo(ref T temp, string key, object keyvalue)
        {
            // A database null leaves the property at the default set by T's constructor.
            if (keyvalue == DBNull.Value)
            {
                return;
            }
            PropertyInfo setpropety = null;
            try
            {
                // GetProperty matches case-sensitively, so a column named "deviceid" will not fill
                // DeviceID.
                setpropety = (typeof(T)).GetProperty(key);
                if (setpropety != null)
                {
                    // This throws when the boxed value's type differs from the property type, for
                    // example a long value for an int property, and that sends control to the
                    // conversion in the catch block.
                    setpropety.SetValue(temp, keyvalue, null);
                }
            }
            catch
            {
                // decimal, ushort and short are converted explicitly; any other type is converted
                // to the property's type (or its underlying type when nullable).
                if (setpropety != null)
                {
                    if (setpropety.PropertyType == typeof(decimal))
                    {
                        setpropety.SetValue(temp, Convert.ToDecimal(keyvalue), null);
                    }
                    else if (setpropety.PropertyType == typeof(ushort))
                    {
                        setpropety.SetValue(temp, Convert.ToUInt16(keyvalue), null);
                    }
                    else if (setpropety.PropertyType == typeof(short))
                    {
                        setpropety.SetValue(temp, Convert.ToInt16(keyvalue), null);
                    }
                    else
                    {
                        // For a nullable property the underlying type is the target. For example,
                        // an int? property given 7L gets the value 7. If this conversion fails,
                        // the exception leaves the method.
                        Type targetType = Nullable.GetUnderlyingType(setpropety.PropertyType) ?? setpropety.PropertyType;
                        setpropety.SetValue(temp, Convert.ChangeType(keyvalue, targetType), null);
                    }
                }
            }    
        }

        /// <summary>
        /// Reads only the row the reader is positioned on and never calls Read itself, so the
        /// caller must advance the reader first.
        /// </summary>
        public static T GetInfo(IDataReader dr)
        {
            T info = new T();
            for (int i = 0; i < dr.FieldCount; i++)
            {
                EntityBase<T>.SetPropertyInfo(ref info, dr.GetName(i), dr[i]);
            }
            return info;

        }
    }
}
