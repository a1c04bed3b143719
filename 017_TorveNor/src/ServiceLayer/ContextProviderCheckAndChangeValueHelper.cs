/*
 * Converts values between server and client form. A value implementing
 * IContextProviderCheckAndChangeValue converts itself, an array is rebuilt from its converted
 * items, and anything else passes through unchanged. The two methods mirror each other and differ
 * only in which conversion they call.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer
{
    public class ContextProviderCheckAndChangeValueHelper
    {
        public static object ChangeToClientValue(object value)
        {
            if (value is IContextProviderCheckAndChangeValue)
                return (value as IContextProviderCheckAndChangeValue).ConvertToClientValue();
            else if (value is Array)
            {
                // Only items implementing the interface go into the new array, whose element type
                // is taken from the first converted item; for example, three items of which two
                // convert give a two-element array. If none convert, the original array is
                // returned as is.
                List<object> objectList = new List<object>();
                foreach (var item in (value as Array))
                {
                    if (item is IContextProviderCheckAndChangeValue)
                        objectList.Add((item as IContextProviderCheckAndChangeValue).ConvertToClientValue());
                }
                if (objectList.Count > 0)
                {
                    Array arrayResult = Array.CreateInstance(objectList[0].GetType(), objectList.Count);
                    Array.Copy(objectList.ToArray(), arrayResult, arrayResult.Length);
                    return arrayResult;
                }
            }
            return value;
        }

        /// <summary>
        /// Same steps as ChangeToClientValue, using ConvertToServerValue on the value or on each
        /// array item.
        /// </summary>
        internal static object ChangeToServerValue(object obj)
        {
            if (obj is IContextProviderCheckAndChangeValue)
                return (obj as IContextProviderCheckAndChangeValue).ConvertToServerValue();
            else if (obj is Array)
            {
                List<object> objectList = new List<object>();
                foreach (var item in (obj as Array))
                {
                    if (item is IContextProviderCheckAndChangeValue)
                        objectList.Add((item as IContextProviderCheckAndChangeValue).ConvertToServerValue());
                }
                if (objectList.Count > 0)
                {
                    Array arrayResult = Array.CreateInstance(objectList[0].GetType(), objectList.Count);
                    Array.Copy(objectList.ToArray(), arrayResult, arrayResult.Length);
                    return arrayResult;
                }
            }
            return obj;
        }
    }
}
