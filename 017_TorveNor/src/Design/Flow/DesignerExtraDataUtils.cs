/*
 * Helpers for the name/value pairs a designer keeps as extra data: pushing a pair array into a
 * designer, reading and upserting single items by name, and resolving the Design Pattern a
 * designer refers to. GetDeclaredInterface reads the pattern id and the serialized pattern bytes
 * from the designer's extra data. It prefers the cached entity with that id and falls back to
 * rebuilding the pattern from the bytes and storing it.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    internal static class DesignerExtraDataUtils
    {
        internal static void SetExtraData(this IDesignerExtraData designerWithExtraData, DataPair[] extraData)
        {
            foreach (var dp in extraData ?? new DataPair[0])
            {
                designerWithExtraData.SetExtraData(dp.Name, dp.OutputValue);
            }
        }

        internal static object GetExtraData(DataPair[] extraDesignerData, string name)
        {
            // Null comes back in three cases: a null array, no pair with that name, or a matching
            // pair whose value is null.
            if (extraDesignerData == null)
                return null;
            var setProperty = extraDesignerData.FirstOrDefault(dp => dp.Name == name);
            if (setProperty == null)
                return null;
            return setProperty.OutputValue;
        }

        /// <summary>
        /// Upserts by name. An existing pair is changed in place and the same array is returned. A
        /// new name gives a new, longer array, so callers must keep the return value. Example:
        /// [A=1] with B=2 returns [A=1, B=2].
        /// </summary>
        internal static DataPair[] SetExtraDataItem(DataPair[] extraDesignerData, string name, object value)
        {
            if (extraDesignerData == null)
            {
                extraDesignerData = new[] { new DataPair(name, value) };
            }
            else
            {
                var setProperty = extraDesignerData.FirstOrDefault(d => d.Name == name);
                if (setProperty != null)
                    setProperty.OutputValue = value;
                else
                {
                    extraDesignerData = extraDesignerData.Concat(new[] { new DataPair(name, value) }).ToArray();
                }
            }

            return extraDesignerData;
        }
        internal static DeclaredInterface GetDeclaredInterface(this IDesignerExtraData extraDataProvider)
        {
            return GetByIdOrData(extraDataProvider.GetExtraData(DeclaredInterface.INTERFACE_ID_NAME) as string, extraDataProvider.GetExtraData(DeclaredInterface.INTERFACE_DATA) as byte[]);
        }

        private static DeclaredInterface GetByIdOrData(string id, byte[] data)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            var dec = EntityCache<DeclaredInterface>.GetCache().GetById(id);

            if (dec != null ) 
                return dec;
            if (data == null)
                return null;

            dec = WritableHelper.Read<DeclaredInterface>(data);

            dec.Store();
            
            return dec;
        }
    }
}
