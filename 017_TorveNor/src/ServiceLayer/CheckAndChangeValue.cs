/*
 * Converts values passed between client and server. A value implementing ICheckAndChangeValue
 * converts itself, and an array is rebuilt from its converted elements. Both directions follow the
 * same steps and differ only in which conversion method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
    public class CheckAndChangeValue
    {
        public static object ChangeToClientValue(object value)
        {
            // Arrays are rebuilt element by element, and elements that do not implement the
            // interface are left out of the new array.
            if (value is ICheckAndChangeValue)
            {
                return ((ICheckAndChangeValue)value).ConvertToClientValue();
            }
            else if (value is Array)
            {
                List<object> newList = new List<object>();

                foreach (object obj in (value as Array))
                {
                    if (obj is ICheckAndChangeValue)
                    {
                        newList.Add(((ICheckAndChangeValue)obj).ConvertToClientValue());
                    }
                }

                // The new array's element type comes from the first converted value, so converted
                // strings give a string array. When no element converts, the original array falls
                // through and is returned as it is.
                if (newList.Count > 0)
                {
                    Array newArray = Array.CreateInstance(newList[0].GetType(), newList.Count);
                    Array.Copy(newList.ToArray(), newArray, newArray.Length);
                    return newArray;
                }
            }

            return value;
        }

        internal static object ChangeToServerValue(object obj)
        {
            if (obj is ICheckAndChangeValue)
            {
                return ((ICheckAndChangeValue)obj).ConvertToServerValue();
            }
            else if (obj is Array)
            {
                List<object> newList = new List<object>();

                foreach (object arrayObj in (obj as Array))
                {
                    if (arrayObj is ICheckAndChangeValue)
                    {
                        newList.Add(((ICheckAndChangeValue)arrayObj).ConvertToServerValue());
                    }
                }

                if (newList.Count > 0)
                {
                    Array newArray = Array.CreateInstance(newList[0].GetType(), newList.Count);
                    Array.Copy(newList.ToArray(), newArray, newArray.Length);
                    return newArray;
                }
            }

            // Values that are neither convertible nor arrays come back unchanged.
            return obj;
        }
    }
}
